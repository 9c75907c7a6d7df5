/*
 * Drives the shop, ally, status, gacha, rebirth and treasure screens as the player would, and
 * checks the labels, the saved values and what survives a quit and Boot on the same save.
 * ProgressTest supplies the shared pieces: coins as text for comparing with labels and COIN, gems,
 * the number of TREASURE-tagged chests, Draw to get new allies and SetGold to set the coins. Both
 * helpers act only through the start's commands, so they also fail on any error those print.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// What the progress tests share: allies drawn through the gacha, and the player's coins and gems.
public abstract class ProgressTest : GameTest
{
	protected string Gold => Get<DataManager>().GetGold().ToString();
	protected int Dia => Get<DataManager>().GetDia();
	protected static int Chests => GameObject.FindGameObjectsWithTag("TREASURE").Length;

	/// <summary>Draws n allies with the gacha (10 gems each, given first) and returns the new allies' numbers.</summary>
	protected int[] Draw(int n)
	{
		// Gives 10 gems per draw and waits 0.6 s after each. Only numbers new since the call are
		// returned, so a draw that adds a count to an owned ally returns nothing for it.
		var before = Get<CharactorManager>().GetPlayerList().Select(p => p.GetNo()).ToList();
		Run("call PlayManager.UpdateDia " + 10 * n);
		for (int i = 0; i < n; i++)
		{
			Run("call PlayManager.OnGachaStart");
			Run("wait 0.6");
		}
		return Get<CharactorManager>().GetPlayerList().Select(p => p.GetNo()).Except(before).ToArray();
	}

	/// <summary>
	/// UpdateGold takes a difference: from 1000 coins, SetGold(417) sends -583.
	/// </summary>
	protected void SetGold(long gold) => Run("call PlayManager.UpdateGold " + (gold - (long)Get<DataManager>().GetGold()));
}

public class ProgressTests : ProgressTest
{
	[Fact]
	public void Skill_shop_buys_1_10_and_100_levels_and_unlocks_skills_at_the_tap_level()
	{
		// Level 1 costs 21, leaving 999979. Ten more levels reach 12 and unlock skill 1 (GET), and
		// 100 more reach 112, past skill 4's unlock at 100 but not skill 5's at 150.
		SetGold(1000000);
		Run("call PlayManager.OnTab 0");
		Assert.Equal("21", Shown("text_levelup", "skill0"));
		Run("call ScriptSkill#1.OnLevelUp 1");
		Assert.Equal("2", Shown("text_level", "skill0"));
		Assert.Equal("999979", Gold);
		Assert.Equal("夢想封印Lv.10で解放", Shown("text_unlock", "skill1"));
		Run("call ScriptSkill#1.OnLevelUp 10");
		Assert.Equal("12", Shown("text_level", "skill0"));
		Assert.DoesNotContain("skill1/image_unlock", Run("show skill1"));
		Assert.Equal("GET", Shown("text_skill_get", "skill1"));
		Run("call ScriptSkill#1.OnLevelUp 100");
		Assert.Equal("112", Shown("text_level", "skill0"));
		Assert.DoesNotContain("image_unlock", Run("show skill4"));
		Assert.Equal("夢想封印Lv.150で解放", Shown("text_unlock", "skill5"));
		Run("call ScriptSkill#2.OnLevelUp 1");
		Assert.Equal("LvUP", Shown("text_skill_get", "skill1"));
		// Skill 1 at level 1 shows its 10060 attack as 100.60; the coins label shows 501304 in
		// units of ten thousand.
		Assert.Equal("100.60倍", Shown("text_atk", "skill1"));
		Assert.Equal("50万1304", Shown("text_gold"));
		Assert.Equal("501304", Get<DataBaseManager>().GetString("COIN"));
	}

	[Fact]
	public void A_used_skill_strikes_and_its_cooldown_is_saved_across_a_reboot()
	{
		SetGold(100000);
		Run("call ScriptSkill#1.OnLevelUp 10");
		Run("call ScriptSkill#2.OnLevelUp 1");
		// The timer reads 00:01 at first; the strike clears floor 1 within 3 s, then a five-minute
		// cooldown starts and is saved.
		Run("call ScriptSkillButton#1.OnSkill");
		Assert.Equal("00:01", Shown("text_time", "skill_button1"));
		Run("wait 1");
		Assert.Equal("1", Shown("text_floor"));
		Run("wait 2");
		Assert.Equal("2", Shown("text_floor"));
		Assert.StartsWith("04:5", Shown("text_time", "skill_button1"));
		Assert.True(DateTime.Parse(Get<DataBaseManager>().GetCoolTime(1)) > DateTime.Now.AddSeconds(290));
		Run("quit");
		Boot(Save);
		// A set with no value prints the current one: the unlocked skill's button is shown, while
		// the locked second one is scaled to 0.
		Assert.Equal("(1.0, 1.0, 0.0)", Run("set ScriptSkillButton#1.button_skill.transform.localScale").Trim());
		Assert.Equal("(0.0, 0.0, 0.0)", Run("set ScriptSkillButton#2.button_skill.transform.localScale").Trim());
		Assert.Matches("^0(4:5|5:00)", Shown("text_time", "skill_button1"));
		// While the restored cooldown runs OnSkill strikes nothing and the floor stays 2; after
		// SkillReset it starts again.
		Run("call ScriptSkillButton#1.OnSkill");
		Run("wait 3");
		Assert.Equal("2", Shown("text_floor"));
		Run("call ScriptSkillButton#1.SkillReset");
		Run("call ScriptSkillButton#1.OnSkill");
		Assert.Equal("00:01", Shown("text_time", "skill_button1"));
	}

	[Fact]
	public void Ally_rows_level_up_by_1_10_100_and_all_together_and_keep_their_levels()
	{
		Draw(2);
		SetGold(100000);
		Run("call PlayManager.OnTab 1");
		// The row's level goes 1, 2, 12, 112 at a first price of 10. The all-allies level-up then
		// takes it to 132 and the second ally to 82, leaving 1344.
		int no = int.Parse(Run("call ScriptChara#1.GetNo"));
		Assert.Equal("10", Shown("text_levelup", "ScriptChara#1"));
		Run("call ScriptChara#1.OnLevelUp 1");
		Assert.Equal("2", Shown("text_level", "ScriptChara#1"));
		Run("call ScriptChara#1.OnLevelUp 10");
		Run("call ScriptChara#1.OnLevelUp 100");
		Assert.Equal("112", Shown("text_level", "ScriptChara#1"));
		Assert.Equal("50562", Get<DataBaseManager>().GetString("COIN"));
		Run("call PlayManager.OnCharaAllLevelUp ButtonAllLevelUp");
		Assert.Equal("132", Shown("text_level", "ScriptChara#1"));
		Assert.Equal("82", Shown("text_level", "ScriptChara#2"));
		Assert.Equal("1344", Get<DataBaseManager>().GetString("COIN"));
		Run("quit");
		Boot(Save);
		Assert.Equal(132, Get<CharactorManager>().GetPlayerData(no).GetLevel());
	}

	[Fact]
	public void Status_panel_saves_its_toggles_buys_an_ability_slot_and_count_with_gems()
	{
		int no = Draw(1)[0];
		// The ability slot and the extra count cost 15 of the 20 gems. After the reboot the
		// toggles read favorite 1 and target 0, the count is 2, and the ability keeps its kind and
		// rarity.
		Run("call PlayManager.UpdateDia 20");
		Run("call PlayManager.Status " + no);
		Assert.Equal("No." + no, Shown("text_no", "Status(Clone)"));
		Run("call ScriptStatus.OnFavorite");
		Run("call ScriptStatus.OnTarget");
		Run("call ScriptStatus.OnAbility 1");
		Run("call ScriptStatus.OnCount");
		Assert.Equal("5", Shown("text_dia"));
		Assert.Equal("+1%", Shown("text_count", "Status(Clone)"));
		var ability = Get<CharactorManager>().GetPlayerData(no).GetAbilityData(1);
		Assert.Equal(ability.GetName(), Shown("text_name", "ability_list0"));
		Run("quit");
		Boot(Save);
		var ally = Get<CharactorManager>().GetPlayerData(no);
		Assert.Equal((1, 0, 2), (ally.GetFavorite(), ally.GetTarget(), ally.GetCount()));
		Assert.Equal((ability.GetKind(), ability.GetRare()), (ally.GetAbilityData(1).GetKind(), ally.GetAbilityData(1).GetRare()));
		Assert.Equal(5, Dia);
	}

	[Fact]
	public void Gacha_brings_a_new_ally_for_10_gems_and_saves_it()
	{
		Run("call PlayManager.UpdateDia 15");
		Run("call PlayManager.OnTab 2");
		// Substring(3) drops the "No." prefix. A second draw with only 5 gems changes nothing, and
		// 0.5 s after GachaClose the gacha object is gone.
		Assert.Equal("0/110", Shown("text_gacha_count"));
		Run("call PlayManager.OnGachaStart");
		Assert.Equal("NEW!", Shown("text_new", "Gacha(Clone)"));
		int no = int.Parse(Shown("text_no", "Gacha(Clone)").Substring(3));
		Assert.Equal("1/110", Shown("text_gacha_count"));
		Assert.Equal("5", Shown("text_dia"));
		Run("wait 0.6");
		Run("call PlayManager.OnGachaStart");
		Assert.Equal(5, Dia);
		Run("call PlayManager.GachaClose");
		Run("wait 0.5");
		Assert.Null(UnityEngine.Object.FindObjectOfType<ScriptGacha>());
		Run("quit");
		Boot(Save);
		Assert.NotNull(Get<CharactorManager>().GetPlayerData(no));
		Assert.Equal(5, Dia);
	}

	[Fact]
	public void Rebirth_past_floor_500_resets_floor_allies_and_skills_and_gives_gems()
	{
		int no = Draw(1)[0];
		SetGold(100000);
		Run("call ScriptSkill#1.OnLevelUp 10");
		Run("call ScriptChara#1.OnLevelUp 10");
		// Floor 1 + 600 = 601, worth 32 gems. 18 s covers the rebirth, after which floor, skill
		// and ally level are back to 1 while the ally itself is kept.
		Get<DataManager>().AddFloor(600);
		Run("call PlayManager.OnTab 3");
		Assert.Equal("転生Lv.0", Shown("text_tensei"));
		Run("call PlayManager.OnTenseiReady");
		Run("wait 0.1");
		Assert.Equal("× 32", Shown("text_dia", "Tensei(Clone)"));
		Run("call ScriptTensei.OnOk");
		Run("wait 18");
		Assert.Equal("1", Shown("text_floor"));
		Assert.Equal("32", Shown("text_dia"));
		Assert.Equal((1, 1, 32), (Get<DataBaseManager>().GetInt("TENSEI"), Get<DataBaseManager>().GetInt("FLOOR"), Get<DataBaseManager>().GetInt("DIA")));
		Assert.Equal((1, 1), (Get<SkillManager>().GetLevel(0), Get<CharactorManager>().GetPlayerData(no).GetLevel()));
		Run("call PlayManager.OnTab 3");
		Assert.Equal("転生Lv.1", Shown("text_tensei"));
	}

	[Fact]
	public void Treasure_chest_comes_after_30_s_pays_out_when_tapped_and_the_next_waits_30_s_after_it()
	{
		Run("wait 29.8");
		Assert.Equal(0, Chests);
		Run("wait 0.4");
		Assert.Equal(1, Chests);
		// Treasure type 0 pays 80 to 120 coins. The loop waits up to 10 s for the chest to leave,
		// and the next chest comes 30 s after that.
		Run("set ScriptTreasure.treasure_type 0");
		Run("call ScriptTreasure.OnTap");
		for (int i = 0; i < 100 && Chests > 0; i++) Run("wait 0.1");
		Run("wait 29.8");
		Assert.Equal(0, Chests);
		Assert.InRange(int.Parse(Shown("text_gold")), 80, 120);
		Run("wait 0.4");
		Assert.Equal(1, Chests);
	}
}
