// Rule tests behind the service jobs: login gems and counting, offline coins, the take-over SQL, the ranking's
// anti-cheat rules, order and own rank, and the saved volumes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ServiceRulesTests : ServiceTest
{
	[Fact]
	public void Login_gems_follow_the_day_number()
	{
		// The table fits a rule where the largest matching multiple picks the gems: 500 for
		// multiples of 500, 100 for 100, 50 for 50, 30 for 10, 20 for 5 and 10 otherwise. Day 1000
		// gives 500, not 100.
		var gems = new Dictionary<int, int>
		{
			{ 1, 10 }, { 4, 10 }, { 5, 20 }, { 15, 20 }, { 10, 30 }, { 20, 30 }, { 50, 50 }, { 150, 50 }, { 250, 50 },
			{ 100, 100 }, { 200, 100 }, { 500, 500 }, { 1000, 500 },
		};
		foreach (var day in gems)
		{
			Run("set TimeManager.login_date " + day.Key);
			var login = UnityEngine.Object.Instantiate(Resources.Load<ScriptLogin>("Prefab/Login"));
			login.SetData(ScriptLogin.LOGIN_DAY);
			// The day is prefixed on both sides so a failing assert names the day.
			Assert.Equal(day.Key + ":× " + day.Value, day.Key + ":" + login.text_gold.text);
		}
	}

	[Fact]
	public void A_new_day_counts_one_login_and_offline_coins_are_one_a_minute_up_to_100()
	{
		var db = Get<DataBaseManager>();
		var time = Get<TimeManager>();
		int today = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
		Run("wait 0.1");
		Assert.Equal(1, time.GetLoginDate());
		// LOGINDATE holds the date as the number yyyyMMdd.
		Assert.Equal(today, db.GetInt("LOGINDATE"));
		// (login date stored, seconds since the last save) -> (login day counted, offline coins)
		var cases = new[]
		{
			(today, 50, 0, 0), (today, 90, 0, 1), (today, 150, 0, 2), (20240101, 5970, 2, 99), (20240101, 9000, 3, 100),
			(today, 600000, 0, 100), (today, -600, 0, 0),
		};
		// Offline coins are the whole minutes since the last save, capped at 100: 5970 s is 99.5
		// minutes, giving 99, and 9000 s is 150 minutes, giving 100. A save time in the future
		// gives 0. Only an older stored date counts a login day, moving the count from the boot's
		// 1 to 2 and then 3.
		foreach (var (date, seconds, day, coins) in cases)
		{
			// The login day is cleared so the value read back comes from this Start alone.
			Run("set TimeManager.login_date 0");
			db.SetData("LOGINDATE", date);
			db.SetData("LASTTIME", DateTime.Now.AddSeconds(-seconds));
			Run("call TimeManager.Start");
			// The seconds ride along in the tuple so a failure names its case.
			Assert.Equal((seconds, day, coins), (seconds, time.GetLoginDate(), time.GetLastTime()));
			Assert.Equal(today, db.GetInt("LOGINDATE"));
		}
		Assert.Equal(3, db.GetInt("LOGINCOUNT"));
		Assert.Equal(3, Get<DataManager>().GetLoginCount());
	}

	[Fact]
	public void Take_over_sql_restores_every_table_on_another_save()
	{
		var db = Get<DataBaseManager>();
		// Quotes, an apostrophe, an empty enemy name and a 30-digit coin string check that the
		// statements carry text through unchanged.
		Get<DataManager>().SetName("Bo \"B\" O'Neil");
		db.SetData("COIN", "123456789012345678901234567890");
		db.SetData("BEST_FLOOR", 321);
		db.AddChara(5);
		db.SetChara(5, 40);
		db.AddAbility(5, 1, 2, 3, 60);
		db.AddEnemy("", 2);
		db.AddEnemy("A\"b'c", 3);
		db.SetSkill(3, 7);
		var sql = new List<string>();
		db.GetTakeOverSQL(sql);
		Run("quit");

		Boot(Path.Combine(Root, "other"));
		// Running the statements on the other save and reading the SQL back must give the same
		// statements. The reboot then loads the managers from the written tables.
		foreach (string statement in sql) Get<DataBaseManager>().ExecuteQuery(statement);
		var copied = new List<string>();
		Get<DataBaseManager>().GetTakeOverSQL(copied);
		Assert.Equal(sql, copied);
		Boot(Path.Combine(Root, "other"));
		Assert.Equal("Bo \"B\" O'Neil", Get<DataManager>().GetName());
		Assert.Equal("123456789012345678901234567890", Get<DataManager>().GetGold().ToString());
		Assert.Equal(321, Get<DataManager>().GetBestFloor());
		Assert.Equal(7, Get<DataBaseManager>().GetSkill(3));
	}

	[Fact]
	public void High_scores_that_break_the_time_rules_are_held_back()
	{
		// (best floor, rebirths, play time in seconds) -> posted
		var cases = new[]
		{
			(0, 0, 100000, false), (2000, 0, 0, true), (2001, 0, 60029, false), (2001, 0, 60030, true),
			(10, 2, 599, false), (10, 2, 600, true),
		};
		// The cases match a rule of at least 30 seconds per floor above floor 2000, since 2001 ×
		// 30 = 60030. Floor 0 is not posted, and with two rebirths floor 10 needs 600 s.
		foreach (var (floor, tensei, playtime, posted) in cases)
		{
			Run("set DataManager.best_floor " + floor);
			Run("set DataManager.tensei " + tensei);
			Run("set DataManager.play_time " + playtime);
			// Clearing the id makes a new post show up as a non-empty id.
			Get<DataManager>().SetNcmbId("");
			RankingManager.Instance.SaveHighScore();
			Assert.Equal((floor, tensei, playtime, posted), (floor, tensei, playtime, Get<DataManager>().GetNcmbId() != ""));
		}
		// Three cases post, and none of the stored scores carries a cheat flag.
		Assert.Equal(3, Stored("Ranking").Count);
		Assert.All(Stored("Ranking"), o => Assert.Equal(0L, o["Cheat"]));
	}

	[Fact]
	public void Ranking_lists_by_floor_without_flagged_scores_and_counts_the_own_rank()
	{
		PostScore("Reimu", 30);
		PostScore("Marisa", 50);
		// A flagged score is left out of the list even though it has the highest floor.
		PostScore("Cheater", 9999, cheat: 1);
		Get<DataManager>().SetName("Sanae");
		Run("set DataManager.best_floor 30");
		bool fetched = false;
		RankingManager.Instance.SaveHighScore(() => fetched = true);
		Assert.True(fetched);
		Assert.Equal(new[] { 50, 30, 30 }, RankingManager.Instance.GetRanking().Select(r => r.floor));
		// Own rank counts only scores strictly above: with one 50 ahead, the tie at 30 gives rank
		// 2.
		Assert.Equal(2, RankingManager.Instance.GetRank());

		// A second score updates the same entry; a flag set on the backend stays and keeps it out.
		string id = Get<DataManager>().GetNcmbId();
		Run("set DataManager.best_floor 60");
		RankingManager.Instance.SaveHighScore(() => { });
		Assert.Equal(new[] { "Sanae", "Marisa", "Reimu" }, RankingManager.Instance.GetRanking().Select(r => r.name));
		Assert.Equal(id, RankingManager.Instance.GetRanking()[0].objectid);
		Assert.Equal(1, RankingManager.Instance.GetRank());
		var flag = new NCMB.NCMBObject("Ranking") { ObjectId = id };
		flag["Cheat"] = 1;
		flag.Save();
		RankingManager.Instance.SaveHighScore(() => { });
		Assert.Equal(new[] { "Marisa", "Reimu" }, RankingManager.Instance.GetRanking().Select(r => r.name));
		// The count is three posts plus the one own entry, since later saves update that entry
		// rather than add a new one.
		Assert.Equal(4, Stored("Ranking").Count);
	}

	[Fact]
	public void Volumes_are_kept_per_channel_and_saved_only_when_asked()
	{
		var audio = Get<AudioManager>();
		// Passing false keeps the level in memory only, so the database keeps the starting 7. The
		// source volume is the level over ten, so 4 gives 0.4.
		audio.SetVolumeSE(2, false);
		audio.SetVolumeBGM(4, true);
		audio.SetVolumeVOICE(10, true);
		Assert.Equal((2, 4, 10), (audio.GetVolumeSE(), audio.GetVolumeBGM(), audio.GetVolumeVOICE()));
		Assert.Equal((7, 4, 10), (Db("SE"), Db("BGM"), Db("VOICE")));
		Assert.Equal("0.4", Run("set AudioManager.source_bgm.volume").Trim());
		Assert.Equal("1", Run("set AudioManager.source_voice.volume").Trim());
		Run("quit");
		// After the reboot, the unsaved SE level falls back to 7.
		Boot(Save);
		audio = Get<AudioManager>();
		Assert.Equal((7, 4, 10), (audio.GetVolumeSE(), audio.GetVolumeBGM(), audio.GetVolumeVOICE()));
	}
}
