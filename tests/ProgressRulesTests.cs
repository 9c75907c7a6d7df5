/*
 * Checks the numeric rules of progress, mostly by calling the managers directly: level-up prices,
 * the all-allies level-up, skill unlock levels and attack values, gacha repeats under a fixed
 * seed, rebirth gems, ability slot totals and rolls, and chest timing. Allies and coins are set up
 * through ProgressTest's Draw and SetGold, which go through the start's commands. Each test runs
 * on a new save booted with seed 1; the gacha test re-seeds to repeat one roll.
 */
using System.Linq;
using Xunit;
using static AbilityManager;

public class ProgressRulesTests : ProgressTest
{
	[Fact]
	public void Level_up_prices_and_no_purchase_without_the_whole_price()
	{
		var charas = Get<CharactorManager>();
		// Prices are read straight off both managers, so any change to either formula fails here
		// with the exact numbers.
		Assert.Equal(new[] { 10, 74, 27, 851, 39156 }, new[] { charas.GetLevelUpGold(1), charas.GetLevelUpGold(10),
			charas.GetLevelUpGold(1, 2), charas.GetLevelUpGold(100), charas.GetLevelUpGold(1, 100) }.Select(g => (int)g));
		var shop = Get<SkillManager>().script_skill_list[0];
		Assert.Equal(new[] { 20, 21, 50, 4622, 17321227 }, new[] { shop.GetLevelUpGold(0, 0), shop.GetLevelUpGold(0, 1),
			shop.GetLevelUpGold(1, 0), shop.GetLevelUpGold(7, 10), shop.GetLevelUpGold(3, 100, 100) }.Select(g => (int)g));

		Draw(1);
		// 417 coins buy neither ten skill levels nor ten ally levels, and nothing is taken; at
		// 418, ten ally levels from 1 to 11 cost exactly all of it.
		SetGold(417);
		Run("call ScriptSkill#1.OnLevelUp 10");
		Run("call ScriptChara#1.OnLevelUp 10");
		Assert.Equal((1, 1, "417"), (Get<SkillManager>().GetLevel(0), charas.GetPlayerList()[0].GetLevel(), Gold));
		SetGold(418);
		Run("call ScriptChara#1.OnLevelUp 10");
		Assert.Equal((11, "0"), (charas.GetPlayerList()[0].GetLevel(), Gold));
	}

	[Fact]
	public void All_level_up_splits_coins_evenly_over_the_target_allies_and_saves_the_rest()
	{
		// The first call, with no allies yet, must run without error. OnTarget then switches the
		// third ally out of the targets and the first is raised to 10, so 1001 coins lift only the
		// first two, to 15 and 12, and leave 61, also saved as COIN.
		Run("call PlayManager.OnCharaAllLevelUp ButtonAllLevelUp");
		Run("wait 0.3");
		int[] no = Draw(3);
		var charas = Get<CharactorManager>();
		charas.GetPlayerData(no[0]).AddLevel(9);
		Run("call PlayManager.Status " + no[2]);
		Run("call ScriptStatus.OnTarget");
		SetGold(1001);
		Run("call PlayManager.OnCharaAllLevelUp ButtonAllLevelUp");
		Assert.Equal(new[] { 15, 12, 1 }, no.Select(n => charas.GetPlayerData(n).GetLevel()));
		Assert.Equal(("61", "61"), (Gold, Get<DataBaseManager>().GetString("COIN")));
	}

	[Fact]
	public void Skill_values_at_chosen_levels_and_the_tap_level_that_unlocks_each_skill()
	{
		var skills = Get<SkillManager>();
		int[] unlock = { 10, 30, 50, 100, 150, 200, 250 };
		for (int s = 1; s <= 7; s++)
		{
			Assert.Equal(unlock[s - 1], skills.GetUnlock(s));
			// AddLevel takes a difference, so this puts the tap skill one level below the unlock;
			// the lock image stays until one more level and Unlock().
			skills.AddLevel(0, unlock[s - 1] - 1 - skills.GetLevel(0));
			skills.Unlock();
			Assert.True(skills.script_skill_list[s].image_unlock.gameObject.activeSelf);
			skills.AddLevel(0, 1);
			skills.Unlock();
			Assert.False(skills.script_skill_list[s].image_unlock.gameObject.activeSelf);
		}

		// Rows are (skill, level, attack); skills 1 and 7 give 0 at level 0. The loop above left
		// skill 0 at 250, so the first row also sets a lower level through a negative AddLevel.
		var table = new (int skill, int level, int atk)[] { (0, 1, 1), (0, 10, 10), (0, 100, 118), (1, 0, 0), (1, 1, 10060),
			(1, 10, 10600), (2, 1, 503), (3, 1, 5030), (4, 1, 1014), (4, 2, 1028), (4, 1500, 7752), (5, 1, 509), (5, 1500, 4737),
			(6, 1, 5030), (7, 0, 0), (7, 1, 10060) };
		foreach (var (skill, level, atk) in table)
		{
			skills.AddLevel(skill, level - skills.GetLevel(skill));
			Assert.Equal((skill, level, atk), (skill, level, (int)skills.GetAtk(skill)));
		}
	}

	[Fact]
	public void Gacha_never_repeats_an_owned_ally_below_10_allies_and_adds_count_from_10_on()
	{
		// Seed 5 fixes the first roll, kept as first; eight other allies plus first make nine
		// owned, loaded by the reboot. Re-seeding repeats that roll: with nine owned the draw must
		// still bring a tenth, new ally, and with ten it adds a count to first, shown as +1%.
		UnityEngine.Random.InitState(5);
		int first = Get<CommonManager>().GetRandomRange(1, 110);
		var owned = Enumerable.Range(1, 110).Where(n => n != first).Take(8).Append(first);
		foreach (int n in owned) Get<DataBaseManager>().AddChara(n);
		Boot(Save);
		var charas = Get<CharactorManager>();
		Run("call PlayManager.UpdateDia 20");

		UnityEngine.Random.InitState(5);
		Run("call PlayManager.OnGachaStart");
		Assert.Equal(10, charas.GetPlayerList().Count);
		Assert.Equal(1, charas.GetPlayerData(first).GetCount());

		Run("wait 0.6");
		UnityEngine.Random.InitState(5);
		Run("call PlayManager.OnGachaStart");
		Assert.Equal((10, 2), (charas.GetPlayerList().Count, charas.GetPlayerData(first).GetCount()));
		Run("wait 0.3");
		Assert.Equal("+1%", Shown("text_new", "Gacha(Clone)"));
	}

	[Fact]
	public void Rebirth_gems_for_the_floor_reached()
	{
		// Each pair sets the floor through a difference; floors 501 and 520 both pay 25 gems.
		foreach (var (floor, gems) in new[] { (501, 25), (520, 25), (551, 28), (601, 32), (1000, 58) })
		{
			Get<DataManager>().AddFloor(floor - Get<DataManager>().GetFloor());
			Run("call PlayManager.OnTenseiReady");
			Run("wait 0.3");
			Assert.Equal("× " + gems, Shown("text_dia", "Tensei(Clone)"));
		}
	}

	[Fact]
	public void Ability_slots_sum_by_kind_and_are_inserted_once_then_updated()
	{
		var total = new AbilityTotalData();
		// Arguments are ally 7, slot, kind, rarity and value: attack 20 + 30 = 50 and rarity 2 + 3
		// + 1 = 6. Re-adding slots 2 and 3 replaces them (attack 20, speed 0, rarity 2 + 4 + 5 =
		// 11), with one saved row per slot.
		total.AddData(7, 1, (int)AbilityKind.ATTACK_UP, 2, 20);
		total.AddData(7, 2, (int)AbilityKind.ATTACK_UP, 3, 30);
		total.AddData(7, 3, (int)AbilityKind.SPEED_UP, 1, 20);
		Assert.Equal((50, 20, 0, 0, 6), (total.GetAtk(), total.GetSpeed(), total.GetCriScale(), total.GetCriPercent(), total.GetRare()));
		total.AddData(7, 2, (int)AbilityKind.CRITICAL_UP, 4, 4);
		total.AddData(7, 3, (int)AbilityKind.CRITICAL_RATE_UP, 5, 10);
		Assert.Equal((20, 0, 4, 10, 11), (total.GetAtk(), total.GetSpeed(), total.GetCriScale(), total.GetCriPercent(), total.GetRare()));
		var saved = Get<DataBaseManager>().GetAbilityList(7).Select(a => (a.GetNo(), a.GetKind(), a.GetRare(), a.GetValue()));
		Assert.Equal(new[] { (1, 0, 2, 20), (2, 2, 4, 4), (3, 3, 5, 10) }, saved);
	}

	[Fact]
	public void A_new_ability_rolls_its_rarity_from_the_slot_up_never_below_the_current_one()
	{
		// Value per rarity for kinds 0 to 3. Rolled rarities run from max(slot, current) to 5, so
		// slot 2 holding rarity 4 rolls only 4 and 5; 200 rolls should show every rarity and all
		// four kinds.
		int[] rate = { 10, 20, 1, 2 };
		foreach (var (slot, current) in new[] { (1, 0), (3, 0), (2, 4) })
		{
			var now = current == 0 ? null : new AbilityData(slot, 0, current, current * 10);
			var rolls = Enumerable.Range(0, 200).Select(_ => Get<AbilityManager>().GetData(slot, now)).ToList();
			Assert.All(rolls, a => Assert.Equal(a.GetRare() * rate[a.GetKind()], a.GetValue()));
			Assert.All(rolls, a => Assert.Equal(slot, a.GetNo()));
			Assert.Equal(Enumerable.Range(System.Math.Max(slot, current), 6 - System.Math.Max(slot, current)),
				rolls.Select(a => a.GetRare()).Distinct().OrderBy(r => r));
			Assert.Equal(4, rolls.Select(a => a.GetKind()).Distinct().Count());
		}
	}

	[Fact]
	public void A_chest_left_untapped_flies_off_after_40_s_and_the_next_comes_30_s_later()
	{
		// The chest is there by 30.2 s, stays through 69.8 s and is gone at 70.2 s; the next comes
		// between 99.8 and 100.2 s.
		Run("wait 30.2");
		Assert.Equal(1, Chests);
		Run("wait 39.6");
		Assert.Equal(1, Chests);
		Run("wait 0.4");
		Assert.Equal(0, Chests);
		Run("wait 29.6");
		Assert.Equal(0, Chests);
		Run("wait 0.4");
		Assert.Equal(1, Chests);
	}
}
