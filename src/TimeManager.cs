using System;
using System.Globalization;
using UnityEngine;
using PrefabsCache;

/// <summary>
/// Time-driven events: the daily login and offline coins at start, the treasure chest, autosave
/// and the wait between interstitial ads.
/// </summary>
public class TimeManager : SingletonMonoBehaviour<TimeManager>
{
	private const float TREASURE_TIME = 30f;	// 宝箱の出現間隔
	private const float SAVE_TIME = 10f;		// オートセーブ間隔
	private const float AD_TIME = 180f;			// 広告の間隔
	private const int LAST_TIME_MAX = 100;		// 放置コインの上限

	private int login_date;		// 今日のログイン日数(新しい日でなければ0)
	private int last_time;		// 放置コイン(1分で1枚)
	private bool is_treasure;
	private float treasure_rest = TREASURE_TIME;
	private float save_rest = SAVE_TIME;
	private float ad_rest = AD_TIME;

	void Awake()
	{
		//シーン遷移で破棄対象としない。シングルトンの複数持ちを防ぐ
		if (this != SingletonMonoBehaviour<TimeManager>.Instance)
		{
			Destroy(this);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		DataBaseManager db = SingletonMonoBehaviour<DataBaseManager>.Instance;
		DateTime now = DateTime.Now;

		//ログイン日数(日付が変わっていたら1日加算)
		int today = int.Parse(now.ToString("yyyyMMdd"));
		if (db.GetInt("LOGINDATE") != today)
		{
			login_date = SingletonMonoBehaviour<DataManager>.Instance.GetLoginCount() + 1;
			SingletonMonoBehaviour<DataManager>.Instance.SetLoginCount(login_date);
			db.SetData("LOGINDATE", today);
		}

		//放置コイン(前回保存からの経過分数)
		DateTime last = DateTime.ParseExact(db.GetString("LASTTIME"), "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
		last_time = (int)Math.Max(0, Math.Min(LAST_TIME_MAX, (now - last).TotalMinutes));

		Instantiate(Resources.Load<ScriptLogin>("Prefab/Login")).SetData(ScriptLogin.LOGIN_DAY);
	}

	void Update()
	{
		//宝箱(前の宝箱が消えてから)
		if (!is_treasure)
		{
			treasure_rest -= Time.deltaTime;
			if (treasure_rest <= 0f)
			{
				is_treasure = true;
				Prefab.Treasure.GetInstance().GetComponent<ScriptTreasure>().Init();
			}
		}

		//オートセーブ
		save_rest -= Time.deltaTime;
		if (save_rest <= 0f)
		{
			save_rest += SAVE_TIME;
			SingletonMonoBehaviour<DataBaseManager>.Instance.SetSet();
		}

		ad_rest -= Time.deltaTime;
	}

	// Saves when the app goes to the background; not on quit, so a data take-over (which quits)
	// is not overwritten.
	void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			SingletonMonoBehaviour<DataBaseManager>.Instance.SetSet();
		}
	}

	//宝箱が消えた
	public void SetTreasure()
	{
		is_treasure = false;
		treasure_rest = TREASURE_TIME;
	}

	//インタースティシャル広告(前回から180秒経っていれば)
	public void ShowAd()
	{
		if (ad_rest <= 0f)
		{
			SingletonMonoBehaviour<AdfuriManager>.Instance.ShowInterstitial();
			ResetAd();
		}
	}

	public void ResetAd()
	{
		ad_rest = AD_TIME;
	}

	public bool IsTutorial()
	{
		return SingletonMonoBehaviour<DataManager>.Instance.GetTutorial() != 0;
	}

	public int GetLoginDate()
	{
		return login_date;
	}

	public int GetLastTime()
	{
		return last_time;
	}
}
