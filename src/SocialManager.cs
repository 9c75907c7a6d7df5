/*
 * Opens outside pages and a prefilled support mail, and shares a screenshot with generated text
 * through SocialConnector. Twitter frees every object tagged Twitter and starts a coroutine. The
 * coroutine waits, builds the text for the chosen type and takes a screenshot. It waits again so
 * the file can be written, then shares the text, link and file path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SocialManager : SingletonMonoBehaviour<SocialManager>
{
    /// <summary>
    /// Used as the mail subject, the header of every shared text and one of the hashtag candidates.
    /// </summary>
    const string TITLE = "東方幻想クリッカー";
    const string URL_DEV_IOS = "https://link.example/dev-ios";
    const string URL_DEV_ANDROID = "https://link.example/dev-android";
    const string URL_HP = "http://studio.example/";
    const string URL = "https://link.example/app";
    const string URL_IOS = "https://link.example/app-ios";
    const string URL_ANDROID = "https://link.example/app-android";
    const string URL_FOLLOW = "https://twitter.com/intent/follow?screen_name=studio_account";
    const string URL_PRIVACY = "http://studio.example/privacy_policy/";
    const string MAIIL_ADDRESS = "support@mail.example";               //送信先
    const string MAIL_ADRESS = "support@mail.example";
    const string NEW_LINE_STRING = "\n";                                //改行
    const string CAUTION_STATEMENT = "---------以下、端末情報---------\n";

    /// <summary>
    /// Select the message in TwitterCoroutine; any other value, including the default -1, shares
    /// only the title header.
    /// </summary>
    public const int TYPE_TWITTER_NORMAL = 0;
    public const int TYPE_TWITTER_AD = 1;
    public const int TYPE_TWITTER_CHARA = 2;
    public const int TYPE_TWITTER_STATUS = 3;
    public const int TYPE_TWITTER_CARD = 4;
    public const int TYPE_TWITTER_RANKING = 5;

    void Awake()
    {
        if (this != SingletonMonoBehaviour<SocialManager>.Instance)
        {
            Destroy(this);
            return;
        }

        DontDestroyOnLoad(this.gameObject);
    }
    


    public void Privacy()
    {
        Application.OpenURL(URL_PRIVACY);
    }
    
    /// <summary>
    /// Records the review in DataManager before opening the store page.
    /// </summary>
    public void Review()
    {
        DataManager.Instance.SetReview();
        Application.OpenURL(URL_ANDROID);
    }

    //開発者twitterへ
    public void Developer()
    {
        Application.OpenURL(URL_DEV_ANDROID);
    }

    //ホームページ
    public void HP()
    {
        Application.OpenURL(URL_HP);
    }

    public void BGMTwitter()
    {
        Application.OpenURL("https://twitter.com/intent/follow?screen_name=bgm_account");
    }

    public void Follow()
    {
        Application.OpenURL(URL_FOLLOW);
    }

    public void OpenMailer()
    {
        var subject = TITLE;
        var devInfo = SystemInfo.deviceModel;
        // Body starts with two blank lines and a divider, followed by the device model and OS.
        var caution = NEW_LINE_STRING + NEW_LINE_STRING + CAUTION_STATEMENT;
        caution += "Device: " + devInfo + NEW_LINE_STRING;
        caution += "OS: " + SystemInfo.operatingSystem + NEW_LINE_STRING;

        // Escaping both parts lets newlines, spaces and Japanese text survive inside the mailto
        // URI.
        caution = System.Uri.EscapeDataString(caution);
        subject = System.Uri.EscapeDataString(subject);

        Application.OpenURL("mailto:" + MAIIL_ADDRESS + "?subject=" + subject + "&body=" + caution);
    }

    public void Twitter(int type = -1,int val = 0,string str = "")
    {
        // The tagged objects go back to the prefab cache before the coroutine captures the screen,
        // so they are gone from the shot.
        GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("Twitter");
        foreach (GameObject g in gameObjects)
        {
            PrefabsCache.Prefab.FreeInstance(g);
        }

        StartCoroutine(TwitterCoroutine(type, val, str));
    }

    IEnumerator TwitterCoroutine(int type, int val, string str)
    {
        // A short wait gives the freed objects time to leave the frame before the capture.
        yield return new WaitForSeconds(0.1f);

        string text = "";
        string url = "";
        string file_path = "";

        // Link plus a fixed hashtag and one random keyword hashtag, shared separately from the
        // text.
        url = "\n\n【Android/iOS】https://link.example/app\n#東方 " + getKeyWord();

        text += "【" + TITLE + "】\n";
        switch (type)
        {
            case TYPE_TWITTER_NORMAL:

                // The opening names either the party size or the formatted damage per second; the
                // party size is used whenever the damage value is 0. When str is not empty it is
                // shown as the enemy being fought at the current floor. The AD case below differs
                // only in its last exclamation mark.
                if (PlayManager.Instance.real_dps_twitter == 0 || CommonManager.Instance.GetRandom(1,2) == true)
                {
                    text += CharactorManager.Instance.GetPlayerList().Count + "体の仲間と共に、";
                }
                else
                {
                    text += CommonManager.Instance.GetText(PlayManager.Instance.real_dps_twitter) + "の秒間ダメージで、";
                }

                if(str != "")
                    text += DataManager.Instance.GetFloor() + "Fの「" + str + "」と交戦中！";
                else
                    text += DataManager.Instance.GetFloor() + "F爆進中！";

                text += "\n指１本で遊べる放置系弾幕RPG！";
                break;
            case TYPE_TWITTER_AD:
                if (PlayManager.Instance.real_dps_twitter == 0 || CommonManager.Instance.GetRandom(1, 2) == true)
                {
                    text += CharactorManager.Instance.GetPlayerList().Count + "体の仲間と共に、";
                }
                else
                {
                    text += CommonManager.Instance.GetText(PlayManager.Instance.real_dps_twitter) + "の秒間ダメージで、";
                }

                if (str != "")
                    text += DataManager.Instance.GetFloor() + "Fの「" + str + "」と交戦中！";
                else
                    text += DataManager.Instance.GetFloor() + "F爆進中！";

                text += "\n指１本で遊べる放置系弾幕RPG！！";
                break;
            case TYPE_TWITTER_CHARA:

                text += "「" + CharactorManager.Instance.GetName(val) + "」ゲット！";
                break;
            case TYPE_TWITTER_STATUS:
                text += "「" + CharactorManager.Instance.GetName(val) + "」育成中！";
                break;
            case TYPE_TWITTER_CARD:
                text += "「" + str + "」カードGET！";
                break;
            case TYPE_TWITTER_RANKING:
                text += DataManager.Instance.GetBestFloor() + "F到達！";

                // The rank is mentioned only when it is above 0.
                if (RankingManager.Instance.GetRank() > 0)
                    text += "現在" + RankingManager.Instance.GetRank() + "位！";
                break;
        }

        // On mobile the file is written to persistentDataPath, which is the path built below. The
        // 0.5 second wait gives it time to be written before sharing.
        ScreenCapture.CaptureScreenshot("ss.png");
        yield return new WaitForSeconds(0.5f);
        file_path = Application.persistentDataPath + "/ss.png";

        SocialConnector.SocialConnector.Share(text, url, file_path);
    }

    string getKeyWord()
    {
        string[] keyWord = { "アプリ", "スマホ", TITLE, "幻クリ","ゲーム", "game", "games", "tap", "タップ", "放置", "放置ゲーム","育成", "クリッカー", "弾幕", "RPG", "ハクスラ", "Android", "iPhone", "Androidゲーム", "スマホゲーム", "二次創作", "東方二次創作", "東方project" , "東方プロジェクト" , "東方ゲーム" , "無料" , "無料ゲーム" , "無料アプリ" , "フリーゲーム" ,  "カジュアルゲーム", "暇つぶし", "暇潰し", "ひまつぶし" };

        // The upper bound of the int overload of Random.Range is excluded, so any keyword can be
        // picked and the index stays in range.
        int i = Random.Range(0, keyWord.Length);
        string Tag = "#" + keyWord[i];

        return Tag;
    }
}
