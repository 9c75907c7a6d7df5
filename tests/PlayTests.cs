// Jobs 2-5, 23 and 26: the play screen driven as the player drives it, checked on screen and in the save.
using System;
using System.Globalization;
using System.Linq;
using PrefabsCache;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
	/// <summary>
	/// The save store singleton, read directly so the tests check what was written, not only what
	/// is shown.
	/// </summary>
	DataBaseManager Db => Get<DataBaseManager>();

	/// <summary>
	/// Setting 1 hp makes the next tap kill whatever its damage; callers then wait for the floor to
	/// change.
	/// </summary>
	void Kill()
	{
		Run("set EnemyManager.hp 1");
		Run("call PlayManager.OnTap");
	}

	[Fact]
	public void A_tap_hurts_the_enemy_its_coins_go_to_gold_and_a_kill_climbs_a_floor()
	{
		// A fresh save starts on floor 1 against 30 hp and one tap takes 1 to 3; its coin is
		// counted only after about 5 s.
		Assert.Equal("30", Shown("text_enemy_hp"));
		Run("call PlayManager.OnTap");
		Assert.InRange(int.Parse(Shown("text_enemy_hp")), 27, 29);
		Assert.Equal("0", Shown("text_gold", "Canvas"));
		Run("wait 5.5");
		Assert.Equal("1", Shown("text_gold", "Canvas"));

		Kill();
		Run("wait 0.5");
		// Floor 2's enemy has 40 hp; the gold label must equal the stored DataManager value.
		Assert.Equal("2", Shown("text_floor"));
		Assert.Equal("40", Shown("text_enemy_hp"));
		Run("wait 5.5");
		int gold = int.Parse(Shown("text_gold", "Canvas"));
		Assert.InRange(gold, 6, 11);
		Assert.Equal(gold, (int)Get<DataManager>().GetGold());
	}

	[Fact]
	public void An_ally_drawn_with_gems_attacks_the_enemy_by_itself()
	{
		// Ten gems pay for one draw; the ally's DPS shows at once and, with no taps, it wears the
		// enemy down within 10 s.
		Run("call DataManager.AddDia 10");
		Run("call PlayManager.OnGachaStart");
		Assert.Equal(0, Get<DataManager>().GetDia());
		Assert.NotEqual("全DPS：0", Shown("text_dps"));
		Assert.Equal("30", Shown("text_enemy_hp"));
		Run("wait 10");
		Assert.InRange(int.Parse(Shown("text_enemy_hp")), 1, 29);
	}

	[Fact]
	public void A_boss_floor_warns_names_the_boss_shoots_and_clears_to_the_next_floor_with_gems()
	{
		Run("call DataManager.AddDia 10");
		Run("call PlayManager.OnGachaStart");
		Run("call PlayManager.GachaClose");
		Run("set DataManager.floor 9");
		Kill();
		Run("wait 0.3");
		// Floor 9 plus a kill lands on boss floor 10: 1240 hp, rarity E, two warnings and no
		// bullets until the warning is over.
		Assert.Equal("10", Shown("text_floor"));
		Assert.StartsWith("WARNING", Shown("text_warning1"));
		Assert.StartsWith("WARNING", Shown("text_warning2"));
		Assert.StartsWith("boss_1_", Shown("text_enemy_name"));
		Assert.Equal("E", Shown("text_enemy_rare"));
		Assert.Equal("1240", Shown("text_enemy_hp"));
		Assert.Empty(Active(g => g.GetComponent<ScriptBullet>() != null));

		Run("wait 11.5");
		Assert.DoesNotContain("text_warning1", Run("show"));
		Assert.NotEmpty(Active(g => g.GetComponent<ScriptBullet>() != null));

		// A bullet that reaches the ally knocks it down (type 3); a touch on it heals it (type 1).
		for (int i = 0; i < 50 && Run("set ScriptPlayer.type").Trim() != "3"; i++) Run("wait 0.2");
		Assert.Equal("3", Run("set ScriptPlayer.type").Trim());
		TouchAt(Assert.Single(Active(g => g.GetComponent<ScriptPlayer>() != null)).transform.position);
		Assert.Equal("1", Run("set ScriptPlayer.type").Trim());

		Kill();
		// A boss kill changes floor more slowly than a plain one, still 10 after 1 s and 11 after
		// 2 s; its gems arrive 7 s later, equal in the label and the saved DIA.
		Run("wait 1");
		Assert.Equal("10", Shown("text_floor"));
		Run("wait 1");
		Assert.Equal("11", Shown("text_floor"));
		Assert.Equal(0, Get<DataManager>().GetDia());
		Run("wait 7");
		int dia = Get<DataManager>().GetDia();
		Assert.InRange(dia, 1, 3);
		Assert.Equal(dia.ToString(), Shown("text_dia"));
		Assert.Equal(dia, Db.GetInt("DIA"));
	}

	[Fact]
	public void A_boss_card_got_shows_in_the_collection_with_its_counts_and_zoom()
	{
		var enemy = Get<EnemyManager>();
		var card = enemy.GetBoss(0);
		// Boss card 0 goes to the got-card popup as if won; in the collection (tab 4) one card
		// counts +5%, the unowned boss_1_b shows ????, and the zoom panel stays shut until
		// OnOtherScale.
		Prefab.OtherGet.GetInstance().GetComponent<ScriptOtherGet>().SetData(card.GetSprite());
		Run("call PlayManager.OnTab 4");
		Run("wait 0.3");
		Assert.Equal("1/" + enemy.GetCardMax(), Shown("text_other_count"));
		Assert.Equal("1枚", Shown("text_other_all_count"));
		Assert.Equal("+5%", Shown("text_other_total"));
		Assert.Equal("boss_1_a", Shown("text_name", "boss_1_a"));
		Assert.Equal("1枚（+5%）", Shown("text_count", "boss_1_a"));
		Assert.Equal("????", Shown("text_name", "boss_1_b"));
		Assert.DoesNotContain("text_other_scale_name", Run("show"));

		Run("call ScriptOther#1.OnOtherScale");
		Assert.Equal("boss_1_a", Shown("text_other_scale_name"));
		Assert.Equal("E", Shown("text_other_scale_rare"));
	}

	[Fact]
	public void Every_ten_seconds_the_game_saves_coins_play_time_and_the_time_left()
	{
		// Saving runs on a 10 s beat: at 9 s PLAYTIME and COIN are still 0, at 11 s both are
		// written and LASTTIME holds the local time in that format.
		Run("call PlayManager.OnTap");
		Run("wait 9");
		Assert.Equal(0, Db.GetInt("PLAYTIME"));
		Assert.Equal("0", Db.GetString("COIN"));
		Run("wait 2");
		Assert.InRange(Db.GetInt("PLAYTIME"), 9, 10);
		Assert.Equal("1", Db.GetString("COIN"));
		var saved = DateTime.ParseExact(Db.GetString("LASTTIME"), "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
		Assert.InRange((DateTime.Now - saved).TotalSeconds, 0, 60);
	}

	[Fact]
	public void A_touch_shows_the_tap_effect_there_and_drags_the_tap_trigger_to_it()
	{
		Func<GameObject[]> hits = () => Active(g => g.name.StartsWith("_3D_Hit_03"));
		Assert.Empty(hits());
		// The screen point maps back as x = (270/1080 − 0.5) × 5.625 = −1.406 and y = (480/1920 −
		// 0.5) × 10 = −2.5; the hit effect and the tap trigger must both sit there, and the effect
		// is gone after 1.1 s.
		Run("touch 270 480 PlayManager.OnDrag");
		foreach (var at in new[] { Assert.Single(hits()).transform.position, Get<PlayManager>().trigger_tap.transform.position })
		{
			Assert.Equal(-1.406, at.x, 3);
			Assert.Equal(-2.5, at.y, 3);
		}
		Run("wait 1.1");
		Assert.Empty(hits());

		// A drag onto a landed coin collects it at once, long before its own 3 to 5 s timer.
		Run("call PlayManager.OnDragExit");
		Run("call PlayManager.OnTap");
		// 0.7 s lets the tapped coin land; exactly one coin is expected in the scene.
		Run("wait 0.7");
		TouchAt(Assert.Single(Active(g => g.GetComponent<ScriptCoin>() != null)).transform.position);
		Run("wait 0.5");
		Assert.Equal("1", Shown("text_gold", "Canvas"));
	}
}
