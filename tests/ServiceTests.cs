// Job tests for the services around play: video bonus, friend, login, ranking, take-over, options, help, review,
// share, sound, interstitial and the debug handlers (DESIGN.md section 7, jobs 13 to 25).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public abstract class ServiceTest : GameTest
{
	// A ranking entry as another device would have posted it.
	protected static void PostScore(string name, int floor, int cheat = 0, string atk = "100")
	{
		var post = new NCMB.NCMBObject("Ranking");
		post["Name"] = name; post["Floor"] = floor; post["Tensei"] = 0; post["Chara"] = 1; post["Other"] = 0;
		// A Cheat value of 1 marks an entry that the ranking leaves out.
		post["Atk"] = atk; post["Cheat"] = cheat;
		post.Save();
	}

	protected static List<NCMB.NCMBObject> Stored(string className)
	{
		List<NCMB.NCMBObject> found = null;
		// The list is read right after FindAsync returns, so the callback must have run by then,
		// or null comes back.
		new NCMB.NCMBQuery<NCMB.NCMBObject>(className).FindAsync((list, e) => found = list);
		return found;
	}

	protected static int Db(string field) => Get<DataBaseManager>().GetInt(field);

	/// <summary>
	/// Counts active objects that carry a T, which the tests read as the number of open instances
	/// of that script.
	/// </summary>
	protected static int Open<T>() where T : Component => Active(g => g.GetComponent<T>() != null).Length;
}

public class ServiceTests : ServiceTest
{
	[Fact]
	public void Video_bonus_from_a_treasure_grants_the_offered_gems_once()
	{
		Run("wait 31");
		// Treasure type 2 opens the video offer, whose amount text starts with ×.
		Run("set ScriptTreasure.treasure_type 2");
		Run("call ScriptTreasure.OnTap");
		Assert.StartsWith("× ", Shown("text_movie_gold", "ScriptMovie"));
		// The offer (coins or gems) is drawn at open; fix it to 10 gems.
		Run("set ScriptMovie.type 2");
		Run("set ScriptMovie.count 10");
		// Accepting plays the rewarded video. 10 s later the window is gone and the 10 gems are
		// both shown and saved.
		Assert.Contains("rewarded video played", Run("call ScriptMovie.OnMovieOk"));
		Run("wait 10");
		Assert.Equal(0, Open<ScriptMovie>());
		Assert.Equal("10", Shown("text_dia"));
		Assert.Equal(10, Db("DIA"));
	}

	[Fact]
	public void A_friend_from_the_ranking_joins_and_attacks()
	{
		// Two entries go in under the same name, and the reboot makes the new boot start with both
		// posted.
		PostScore("Marisa", 40, atk: "1000000");
		PostScore("Marisa", 30, atk: "1000000");
		Run("quit");
		Boot(Save);
		Run("wait 31");
		// A count of 9 with Init gives this treasure the friend bonus.
		Run("set ScriptTreasure.count 9");
		Run("call ScriptTreasure.Init");
		Assert.Equal("フレンド\\n<size=40>参戦!!</size>", Shown("text_bonus", "ScriptTreasure"));
		Run("call ScriptTreasure.OnTap");
		Run("wait 0.5");
		Assert.Equal("Marisa", Shown("text_name", "ScriptFriend"));
		// The friend player is active 4.5 s after the tap and gone 11 s later, and its 1000000
		// attack carries play past floor 1.
		Run("wait 4");
		Assert.Equal(1, Open<ScriptFriendPlayer>());
		Run("wait 11");
		Assert.Equal(0, Open<ScriptFriendPlayer>());
		Assert.True(Get<DataManager>().GetFloor() > 1);
	}

	[Fact]
	public void First_login_gives_day_one_gems_and_a_later_boot_pays_the_offline_coins()
	{
		// A new save opens the login window on day one with 10 gems, and accepting adds them to
		// the shown and saved gems.
		Run("wait 0.1");
		Assert.Equal("ログインボーナス\\n1日目だぜ！", Shown("text_title", "ScriptLogin"));
		Assert.Equal("× 10", Shown("text_gold", "ScriptLogin"));
		Run("call ScriptLogin.OnLoginOk");
		Run("wait 8");
		Assert.Equal("10", Shown("text_dia"));
		Assert.Equal(10, Db("DIA"));

		Run("quit");
		// The last save time is moved back 5.5 minutes after quitting. The next boot offers 5, the
		// whole minutes, and pays 5 times GetGetGold.
		Get<DataBaseManager>().SetData("LASTTIME", DateTime.Now.AddMinutes(-5.5));
		Boot(Save);
		Run("wait 0.1");
		Assert.Equal("× 5", Shown("text_gold", "ScriptLogin"));
		Run("call ScriptLogin.OnLoginOk");
		Run("wait 6");
		Assert.Equal((5 * Get<DataManager>().GetGetGold()).ToString(), Shown("text_gold", "Canvas"));
	}

	[Fact]
	public void Ranking_stores_the_score_and_lists_names_by_floor_with_the_own_rank()
	{
		PostScore("Reimu", 30);
		PostScore("Marisa", 50);
		Get<DataManager>().SetName("Sanae");
		Run("set DataManager.best_floor 40");
		Run("call PlayManager.OnRanking");
		Run("wait 0.5");
		string shown = Run("show ScriptRanking");
		// Names are read from the show output lines under content_all, after the ': ' separator.
		var names = shown.Split('\n').Where(l => l.Contains("/content_all/") && l.Contains("/text_name: "))
			.Select(l => l.Substring(l.IndexOf(": ") + 2).Trim()).ToArray();
		// The list reads Marisa 50, Sanae 40, Reimu 30. The own entry is shown with rank 2 and
		// stored with floor 40.
		Assert.Equal(new[] { "Marisa", "Sanae", "Reimu" }, names);
		Assert.Contains("content_self/RankingDetail(Clone)/text_rank: 2<size=25>位</size>", shown);
		var own = Stored("Ranking").Single(o => o.ObjectId == Get<DataBaseManager>().GetString("NCMB_ID"));
		Assert.Equal(40L, own["Floor"]);
	}

	[Fact]
	public void A_take_over_code_moves_the_progress_to_another_save_and_is_used_up()
	{
		Get<DataManager>().SetName("Alice");
		Get<DataBaseManager>().SetData("BEST_FLOOR", 77);
		Run("call PlayManager.OnOption");
		Run("wait 0.1");
		Run("call ScriptOption.OnTakeOver");
		Run("wait 0.1");
		Run("call ScriptTakeOver.OnA");
		Run("wait 0.5");
		Run("call ScriptTakeOverA.OnOutput");
		// The code and password are read off the output window. On the other save the code arrives
		// by OnPaste and the password is typed in.
		string code = Shown("text_output_code", "ScriptTakeOverA"), psw = Shown("text_output_code_psw", "ScriptTakeOverA");
		Run("call ScriptTakeOverA.OnCopy");
		Run("quit");

		Boot(Path.Combine(Root, "other"));
		Run("call PlayManager.OnOption");
		Run("wait 0.1");
		Run("call ScriptOption.OnTakeOver");
		Run("wait 0.1");
		Run("call ScriptTakeOver.OnB");
		Run("wait 0.5");
		Run("call ScriptTakeOverB.OnPaste");
		Run("set ScriptTakeOverB.input_field_output_code_psw.text " + psw);
		Run("call ScriptTakeOverB.OnInput");
		// Entering the code asks the app to quit. After the reboot the name and best floor have
		// moved over, and the code's backend entry is marked used.
		Assert.True(Engine.QuitRequested);
		Boot(Path.Combine(Root, "other"));
		Assert.Equal("Alice", Get<DataManager>().GetName());
		Assert.Equal(77, Get<DataManager>().GetBestFloor());
		Assert.Equal(1L, Stored("TakeOver").Single(o => o.ObjectId == code)["USE"]);
	}

	[Fact]
	public void Options_save_volumes_effects_and_name_show_stats_and_open_links()
	{
		Run("call PlayManager.OnOption");
		Run("wait 0.1");
		Run("set ScriptOption.slider_se.value 3");
		// The slider level is saved at once and shown at ten percent per step.
		Run("call ScriptOption.OnSliderChange slider_se");
		Assert.Equal("30%", Shown("text_se", "ScriptOption"));
		Assert.Equal(3, Db("SE"));
		// Toggling the attack effect saves 0 and hides its check image.
		Run("call ScriptOption.OnEffectChange image_check_attack");
		Assert.Equal(0, Db("EFFECTATTACK"));
		Assert.Equal("False", Run("set ScriptOption.image_check_attack.gameObject.activeSelf").Trim());
		Run("call PlayManager.OnRanking");
		Run("wait 0.1");
		Run("set ScriptOption.input_field_name.text Sanae");
		// The new name goes to the save and to the only ranking entry, which OnRanking posted
		// before.
		Run("call ScriptOption.OnName");
		Assert.Equal("Sanae", Get<DataBaseManager>().GetString("NAME"));
		Assert.Equal("Sanae", Stored("Ranking").Single()["Name"]);
		// A fresh save shows a best floor of 1 and one day of play.
		Assert.Equal("1F", Shown("text_best_floor", "ScriptOption"));
		Assert.Equal("1日", Shown("text_play_date", "ScriptOption"));
		// The follow button opens its link.
		Assert.Contains("OpenURL: https://twitter.com/intent/follow", Run("call ScriptOption.OnFollow"));
		Run("call ScriptOption.OnClose");
		Run("wait 0.5");
		Assert.Equal(0, Open<ScriptOption>());
	}

	[Fact]
	public void Help_opens_once_shows_its_pages_and_closes()
	{
		// A second OnHelp before the window is up does not open another.
		Run("call PlayManager.OnHelp");
		Run("call PlayManager.OnHelp");
		Run("wait 0.1");
		Assert.Equal(1, Open<ScriptHelp>());
		Assert.Equal("True", Run("set ScriptHelp.scroll_rest.gameObject.activeSelf").Trim());
		Run("call ScriptHelp.OnClose");
		Run("wait 0.5");
		Assert.Equal(0, Open<ScriptHelp>());
		// Once closed, help opens again right away.
		Run("call PlayManager.OnHelp");
		Assert.Equal(1, Open<ScriptHelp>());
	}

	// Draws allies with the gacha, closing each, until the review prompt opens; false if it did not within n draws.
	bool DrawUntilReview(int n)
	{
		// 10 gems are added for each planned draw before the drawing starts.
		Run("call PlayManager.UpdateDia " + 10 * n);
		for (int i = 0; i < n; i++)
		{
			Run("call PlayManager.OnGachaStart");
			Run("wait 0.6");
			Run("call PlayManager.GachaClose");
			Run("wait 0.5");
			if (Open<ScriptReview>() > 0) return true;
		}
		return false;
	}

	[Fact]
	public void Review_prompt_asks_again_after_later_never_after_never_and_opens_the_store_on_accept()
	{
		// Button 1 closes the prompt and keeps REVIEW at 0, so it comes back within 20 draws.
		// Button 2 saves 1, and then 30 draws no longer bring it up.
		Assert.True(DrawUntilReview(20));
		Run("call ScriptReview.OnButton 1");
		Run("wait 0.5");
		Assert.Equal(0, Open<ScriptReview>());
		Assert.Equal(0, Db("REVIEW"));
		Assert.True(DrawUntilReview(20));
		Run("call ScriptReview.OnButton 2");
		Run("wait 0.5");
		Assert.False(DrawUntilReview(30));
		Assert.Equal(1, Db("REVIEW"));
		// OnReview still opens the prompt by hand, and button 0 opens the store link and closes
		// it.
		Run("call PlayManager.OnReview");
		Run("wait 0.1");
		Assert.Contains("OpenURL: https://link.example/app-android", Run("call ScriptReview.OnButton 0"));
		Run("wait 0.5");
		Assert.Equal(0, Open<ScriptReview>());
	}

	[Fact]
	public void Share_writes_a_screenshot_and_shares_the_progress_text()
	{
		Run("call PlayManager.OnTwitter");
		// The text printed during the wait holds the share. The screenshot goes to ss.png in the
		// save folder, and its path follows '| '.
		string shared = Run("wait 1");
		string shot = Path.Combine(Save, "ss.png");
		Assert.True(File.Exists(shot));
		Assert.Contains("1F爆進中！", shared);
		Assert.Contains("| " + shot, shared);
	}

	[Fact]
	public void Sound_plays_with_the_saved_volumes_after_a_reboot()
	{
		// The start volume 0.7 is the saved SE level of 7 over ten, and bgm_play is playing.
		Assert.Equal("0.7", Run("set AudioManager.source_se.volume").Trim());
		Assert.Equal("bgm_play", Run("set AudioManager.source_bgm.clip").Trim());
		Assert.Equal("True", Run("set AudioManager.source_bgm.isPlaying").Trim());
		// Passing true saves the level, so after the reboot it comes back as 0.3.
		Run("call AudioManager.SetVolumeSE 3 true");
		Assert.Equal(3, Db("SE"));
		Run("quit");
		Boot(Save);
		Assert.Equal(3, Get<AudioManager>().GetVolumeSE());
		Assert.Equal("0.3", Run("set AudioManager.source_se.volume").Trim());
	}

	[Fact]
	public void Closing_a_tab_shows_the_interstitial_once_after_180_seconds()
	{
		// Calls come in pairs and the second of each is checked for the ad. Before 180 s there is
		// none; after that the first checked call shows it and the next does not.
		Run("call PlayManager.OnTab 0");
		Assert.DoesNotContain("interstitial", Run("call PlayManager.OnTab 0"));
		Run("wait 180");
		Run("call PlayManager.OnTab 0");
		Assert.Contains("Ad: interstitial shown", Run("call PlayManager.OnTab 0"));
		Run("call PlayManager.OnTab 0");
		Assert.DoesNotContain("interstitial", Run("call PlayManager.OnTab 0"));
	}

	[Fact]
	public void Debug_handlers_do_nothing_after_start()
	{
		// With 100 gold added, the debug handlers leave gold, gems and the floor as they were.
		Get<DataManager>().AddGold(100);
		Run("call PlayManager.OnDebugGold");
		Run("call PlayManager.OnDebugDia");
		Run("call PlayManager.OnDebugFloor 10");
		Assert.Equal(100, (int)Get<DataManager>().GetGold());
		Assert.Equal(0, Get<DataManager>().GetDia());
		Assert.Equal("1", Shown("text_floor"));
	}
}
