// Stand-in for the ad network behind AdfuriManager: a rewarded video that is always ready, an interstitial that prints.
namespace Adfurikun
{
	// 動画リワード: 再生すると、すぐに視聴完了をゲームのコールバックへ伝える
	public class MovieReward
	{
		public System.Action<string, string> onFinishPlaying;
		private readonly string app_id;

		public MovieReward(string appId)
		{
			app_id = appId;
		}

		public bool IsPrepared()
		{
			return true;
		}

		public void Play()
		{
			System.Console.WriteLine("Ad: rewarded video played (" + app_id + ")");
			if (onFinishPlaying != null)
			{
				onFinishPlaying(app_id, "stub");
			}
		}
	}

	// インタースティシャル: 表示したことを出力する
	public class Interstitial
	{
		private readonly string app_id;

		public Interstitial(string appId)
		{
			app_id = appId;
		}

		public void Show()
		{
			System.Console.WriteLine("Ad: interstitial shown (" + app_id + ")");
		}
	}
}
