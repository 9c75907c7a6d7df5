using UnityEngine;

/// <summary>
/// Glue between the game and the ad network: the rewarded video (ScriptMovie, ScriptTreasure) and
/// the interstitial shown on tab close (TimeManager.ShowAd).
/// </summary>
public class AdfuriManager : SingletonMonoBehaviour<AdfuriManager>
{
	private const string APP_ID_REWARD = "movie_reward";
	private const string APP_ID_INTERSTITIAL = "interstitial";

	private Adfurikun.MovieReward reward;
	private Adfurikun.Interstitial interstitial;

	void Awake()
	{
		//シーン遷移で破棄対象としない。シングルトンの複数持ちを防ぐ
		if (this != SingletonMonoBehaviour<AdfuriManager>.Instance)
		{
			Destroy(this);
			return;
		}
		DontDestroyOnLoad(gameObject);

		reward = new Adfurikun.MovieReward(APP_ID_REWARD);
		interstitial = new Adfurikun.Interstitial(APP_ID_INTERSTITIAL);
	}

	//動画の準備ができているか
	public bool IsMovieReady()
	{
		return reward.IsPrepared();
	}

	//動画リワード(呼び出し側が onFinishPlaying を設定する)
	public Adfurikun.MovieReward GetAdhuriReward()
	{
		return reward;
	}

	//動画再生
	public void playMovieReward()
	{
		if (reward.IsPrepared())
		{
			reward.Play();
		}
	}

	//インタースティシャル表示
	public void ShowInterstitial()
	{
		interstitial.Show();
	}
}
