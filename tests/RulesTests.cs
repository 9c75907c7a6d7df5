// The rules the play jobs rest on: number formats, random draws, enemy HP, card bonuses, the button lock,
// the object pool, the seed, the stage per floor and the state changes that wait on frames.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using PrefabsCache;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RulesTests : GameTest
{
	[Fact]
	public void Numbers_show_in_four_digit_units_up_to_infinity_past_the_last_unit()
	{
		var text = new GameObject("t").AddComponent<Text>();
		var tmp = new GameObject("m").AddComponent<TextMeshProUGUI>();
		var common = Get<CommonManager>();
		BigInteger e(int n) => BigInteger.Pow(10, n);
		string Text(BigInteger v, string before = "", string after = "") { text.SetText(v, before, after); return text.text; }
		string Gold(BigInteger v) { text.SetTextGold(v); return text.text; }
		string Tmp(BigInteger v, string before = "") { tmp.SetText(v, 40, before); return tmp.text; }

		Assert.Equal("9999", Text(9999));
		Assert.Equal("-12345", Text(-12345));
		Assert.Equal("a1.00万b", Text(10000, "a", "b"));
		// 123456 / 10000 = 12.3456 is shown as 12.34, so the extra decimals are cut off, not
		// rounded.
		Assert.Equal("12.34万", Text(123456));
		// 10^383 is 1000 of the last unit, so that unit is 10^380. 10^384 has no unit left and
		// shows as ∞, still wrapped by the before and after strings.
		Assert.Equal("1000.00説", Text(e(383)));
		Assert.Equal("a∞b", Text(e(384), "a", "b"));

		// SetTextGold writes each four-digit group with its unit and pads inner groups with zeros,
		// as in 1万0000.
		Assert.Equal("9999", Gold(9999));
		Assert.Equal("1万0000", Gold(10000));
		Assert.Equal("1億2345万6789", Gold(123456789));
		// For 10^24 the two lowest groups are left out, so only five groups are written here.
		Assert.Equal("1杼0000垓0000京0000兆0000億", Gold(e(24)));
		Assert.Equal("∞", Gold(e(384)));

		// The TextMeshPro variant writes the decimals and the unit at size 30 when given 40. 12345
		// keeps one decimal, 123456 keeps none, and the before string is dropped on ∞.
		Assert.Equal("x9999", Tmp(9999, "x"));
		Assert.Equal("x1.<size=30>2</size><size=30>万</size>", Tmp(12345, "x"));
		Assert.Equal("12<size=30>万</size>", Tmp(123456));
		Assert.Equal(40, tmp.fontSize);
		Assert.Equal("∞", Tmp(e(384), "x"));

		// CommonManager.GetText runs out of units sooner: 10^311 is 1000 of its last unit and
		// 10^312 is already ∞.
		Assert.Equal("9999", common.GetText(9999));
		Assert.Equal("12.34万", common.GetText(123456));
		Assert.Equal("1000.00演", common.GetText(e(311)));
		Assert.Equal("∞", common.GetText(e(312)));
	}

	[Fact]
	public void Random_draws_skip_the_excluded_value_cover_the_rest_and_keep_the_odds_edges()
	{
		var common = Get<CommonManager>();
		// 500 draws over at most five values make a missed value practically impossible, so the
		// set shows the whole reachable range with both ends included.
		ISet<int> Draws(int start, int end, int not) =>
			new SortedSet<int>(Enumerable.Range(0, 500).Select(_ => common.GetRandomRange(start, end, not)));

		// An excluded value inside 1 to 5 never comes up, while one outside the range leaves all
		// five values.
		Assert.Equal(new[] { 1, 2, 4, 5 }, Draws(1, 5, 3));
		Assert.Equal(new[] { 2, 3, 4, 5 }, Draws(1, 5, 1));
		Assert.Equal(new[] { 1, 2, 3, 4 }, Draws(1, 5, 5));
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Draws(1, 5, -1));
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Draws(1, 5, 6));

		// GetRandom(a, b) acts as a chance of a in b: 0 in 10 never hits, 10 in 10 and 1 in 1
		// always do, and 1 in 2 gives both outcomes over 500 tries.
		var odds = Enumerable.Range(0, 500).Select(_ => (never: common.GetRandom(0, 10), always: common.GetRandom(10, 10),
			one: common.GetRandom(1, 1), half: common.GetRandom(1, 2))).ToList();
		Assert.DoesNotContain(odds, o => o.never || !o.always || !o.one);
		Assert.Contains(odds, o => o.half);
		Assert.Contains(odds, o => !o.half);
	}

	[Fact]
	public void Enemy_hp_grows_with_the_floor_ten_times_on_bosses_and_fifty_times_every_hundred()
	{
		var enemy = Get<EnemyManager>();
		// Floor 10 is ten times 124 and floor 110 is ten times 1276. Floor 100 is fifty times 1144
		// and floor 200 is fifty times 3049.
		var hp = new Dictionary<int, int> { { 1, 30 }, { 2, 40 }, { 11, 134 }, { 10, 1240 }, { 110, 12760 }, { 100, 57200 }, { 200, 152450 } };
		foreach (var floor in hp.Keys)
		{
			// SetData sets up an enemy at full health, so current and max HP agree.
			enemy.SetData(floor);
			Assert.Equal(hp[floor], (int)enemy.GetHp());
			Assert.Equal(enemy.GetHp(), enemy.GetMaxHp());
		}
	}

	[Fact]
	public void Card_bonus_grows_per_rarity_and_copy_sums_over_owned_cards_and_raises_the_coins()
	{
		var card = Object.Instantiate(Resources.Load<ScriptOther>("Prefab/Other"));
		var sprite = Resources.Load<Sprite>("Image/Boss/1/boss_1_a");
		// SetData starts a card at one copy and Add(2) takes it to three, raising rarity 1 from 5
		// to 7 and rarity 6 from 100 to 120. Rarities 0 and 7 give nothing and have no letter.
		int[] one = { 0, 5, 8, 10, 20, 50, 100, 0 }, three = { 0, 7, 10, 12, 24, 60, 120, 0 };
		for (int rare = 0; rare <= 7; rare++)
		{
			// The same card is reused, so SetData must reset the copy count to one on each pass.
			card.SetData("x", sprite, 1, rare);
			Assert.Equal(one[rare], card.GetPercent());
			card.Add(2);
			Assert.Equal(three[rare], card.GetPercent());
			Assert.Equal(" EDCBAS "[rare].ToString().Trim(), card.GetRareString());
		}

		var enemy = Get<EnemyManager>();
		// An unknown name returns null. The duplicate boss_1_a counts once in GetCardCount and
		// twice in GetCardAllCount.
		Assert.Null(enemy.AddEnemy("nobody"));
		enemy.AddEnemy("boss_1_a");
		enemy.AddEnemy("boss_1_a");
		enemy.AddEnemy("boss_2_b");
		enemy.AddEnemy("boss_6_c");
		Assert.Equal(3, enemy.GetCardCount());
		Assert.Equal(4, enemy.GetCardAllCount());
		// The bonus adds up per owned card, copies included: 6 + 8 + 100 = 114.
		Assert.Equal(6 + 8 + 100, enemy.GetCardPercent());

		var data = Get<DataManager>();
		data.AddFloor(119);
		Assert.Equal(30, (int)data.GetDefaultGold());
		// Base gold adds the 114 percent card bonus to the default with integer division: 30 +
		// 3420 / 100 = 64.
		Assert.Equal(30 + 30 * 114 / 100, (int)data.GetBaseGold());
		Assert.Equal(data.GetBaseGold(), data.GetGetGold());
	}

	[Fact]
	public void A_button_lock_holds_for_its_time_in_frames_then_lets_go()
	{
		var common = Get<CommonManager>();
		// IsButton returns false when free and starts a lock of the given time. While locked it
		// returns true and ignores a new time, so the 0.5 s asked at 0.1 s does not stretch the
		// 0.2 s lock.
		Assert.False(common.IsButton(0.2f));
		Assert.True(common.IsButton());
		Run("wait 0.1");
		Assert.True(common.IsButton(0.5f));
		Run("wait 0.15");
		Assert.False(common.IsButton());
		// A call with no time does not lock again.
		Assert.False(common.IsButton());
	}

	[Fact]
	public void The_pool_grows_when_empty_reuses_a_freed_copy_and_frees_one_after_its_time()
	{
		var parent = new GameObject("pool").transform;
		// CreateInstance fills the pool ahead under the given parent, so the first three copies
		// come from there.
		Prefab.Firework_02.CreateInstance(3, parent);
		for (int i = 0; i < 3; i++) Assert.Same(parent, Prefab.Firework_02.GetInstance().transform.parent);

		var prefab = Prefab.God_ray_03;
		// With nothing pooled, each GetInstance makes a new active copy.
		var a = prefab.GetInstance();
		var b = prefab.GetInstance();
		Assert.NotSame(a, b);
		Assert.True(a.activeSelf && b.activeSelf);
		// FreeInstance deactivates the copy and hands it to the next GetInstance.
		Prefab.FreeInstance(a);
		Assert.False(a.activeSelf);
		Assert.Same(a, prefab.GetInstance());

		// With a delay the copy stays active until the time runs out: still on at 0.3 s and off at
		// 0.6 s.
		Prefab.FreeInstance(b, 0.5f);
		Run("wait 0.3");
		Assert.True(b.activeSelf);
		Run("wait 0.3");
		Assert.False(b.activeSelf);
		Assert.Same(b, prefab.GetInstance());
	}

	[Fact]
	public void A_new_save_holds_what_a_reset_writes()
	{
		// The save path points to an empty folder only while this database opens, which gives an
		// untouched new save to compare against. It is restored before the managers are used.
		string game = Engine.PersistentDataPath;
		Engine.PersistentDataPath = Path.Combine(Root, "fresh");
		var seed = new SqliteDatabase("clicker.db");
		Engine.PersistentDataPath = game;
		var data = Get<DataManager>();
		object[] Values() => new object[] { data.GetFloor(), data.GetBestFloor(), data.GetTensei(), data.GetGold(), data.GetDia(),
			data.GetTotalEnemy(), data.GetTotalDia(), data.GetTutorial(), data.GetReview(), data.GetName(), data.GetNcmbId(),
			data.GetEffectAttack(), data.GetEffectCoin(), data.GetEffectHeal(), data.GetEffectDamage() };
		var booted = Values();

		// Reset followed by Init must bring back the values loaded at boot.
		Get<DataBaseManager>().Reset();
		data.Init();
		Assert.Equal(booted, Values());
		var save = new SqliteDatabase("clicker.db");
		foreach (var table in new[] { "Main", "Charactor", "Ability", "Enemy", "Skill" })
		{
			var expected = seed.ExecuteQuery("select * from " + table).Rows;
			var actual = save.ExecuteQuery("select * from " + table).Rows;
			Assert.Equal(expected.Count, actual.Count);
			// Columns are sorted by name so column order does not matter, while rows are compared
			// by position.
			for (int i = 0; i < expected.Count; i++)
				Assert.Equal(expected[i].OrderBy(c => c.Key), actual[i].OrderBy(c => c.Key));
		}
	}

	[Fact]
	public void Each_hundred_floors_is_one_stage_and_the_stages_cycle()
	{
		var stage = Get<StageManager>();
		int stages = Resources.LoadAll<Sprite>("Image/Stage").Length;
		// Floor 0 shares the sprite of floor 1. Floors 1 to 100 share one sprite and 101 to 200
		// the next, and the list repeats every 100 × sprite count floors.
		Assert.Same(stage.GetSprite(1), stage.GetSprite(0));
		Assert.Same(stage.GetSprite(1), stage.GetSprite(100));
		Assert.NotSame(stage.GetSprite(100), stage.GetSprite(101));
		Assert.Same(stage.GetSprite(101), stage.GetSprite(200));
		Assert.Same(stage.GetSprite(1), stage.GetSprite(1 + 100 * stages));
		Assert.Same(stage.GetSprite(101), stage.GetSprite(101 + 100 * stages));
	}

	[Fact]
	public void After_a_kill_hits_wait_until_the_next_enemy_has_spawned_for_frames()
	{
		var play = Get<PlayManager>();
		var enemy = Get<EnemyManager>();
		Run("wait 0.3");
		// At 1 HP, the next hit that lands kills the enemy.
		Run("set EnemyManager.hp 1");
		Run("call PlayManager.OnTap");
		Assert.Equal(PlayManager.eGameType.GAME_READY, play.game_type);
		Run("wait 0.1");
		Run("call PlayManager.OnTap");
		// The floor text stays at 1 until the next enemy spawns 0.15 s later, and play is then
		// back in GAME_READY.
		Assert.True(enemy.GetHp() <= 0);
		Assert.Equal("1", Shown("text_floor"));
		Run("wait 0.15");
		Assert.Equal("2", Shown("text_floor"));
		Assert.Equal(PlayManager.eGameType.GAME_READY, play.game_type);
		// A tap while ready leaves the floor 2 enemy at 40 HP, which matches the HP table. Only
		// after 0.2 s, in GAME_PLAY, does a tap land.
		Run("call PlayManager.OnTap");
		Assert.Equal(40, (int)enemy.GetHp());
		Run("wait 0.2");
		Assert.Equal(PlayManager.eGameType.GAME_PLAY, play.game_type);
		Run("call PlayManager.OnTap");
		Assert.True(enemy.GetHp() < 40);
	}
}
