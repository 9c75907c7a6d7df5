/*
 * Offers a bonus that pays out after either a rewarded video or an SNS share. SetData picks a
 * random reward (spell refill, coins or diamonds) with its amount and slides the popup in.
 * OnMovieOk starts the video or the share, and GetReward pays the chosen reward, then slides the
 * popup out and frees it. is_open stops SetData from setting up again while the popup is shown,
 * and is cleared on confirm or close.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using PrefabsCache;

public class ScriptMovie : MonoBehaviour
{
    public const int MOVIE_SKILL = 0;
    public const int MOVIE_COIN = 1;
    public const int MOVIE_DIA = 2;
    public const int MOVIE_MAX = 3;
    /// <summary>
    /// True for video mode, false for share mode; taken from SetData's argument.
    /// </summary>
    private bool is_movie = true;

    private int type;
    /// <summary>
    /// Coin or diamond amount rolled in SetData and paid out by GetReward.
    /// </summary>
    private int count;
    public Image image_chara;
    public Text text_movie;
    public Text text_movie_gold;
    public Image image_movie;
    public Text text_title;
    public Text text_title2;
    public Text text_button;
    public GameObject group_movie;

    private bool is_open = false;

    public void SetData(bool movie)
    {
        // Calls made while the popup is already open are ignored.
        if (is_open)
        {
            return;
        }
        is_open = true;

        transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform, false);

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_open");

        // Spell refill (type 0) is in the draw range only when SkillManager.GetUse() is true;
        // otherwise the draw starts at MOVIE_COIN.
        if (SingletonMonoBehaviour<SkillManager>.Instance.GetUse())
        {
            type = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(0, MOVIE_MAX - 1);
        }
        else
        {
            type = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(MOVIE_COIN, MOVIE_MAX - 1);
        }

        is_movie = movie;

        if (is_movie)
        {
            image_chara.sprite = SingletonMonoBehaviour<CommonManager>.Instance.GetSprite("Image/tohosd_16", "tohosd_16_11");
            text_title.text = "短い動画<size=40>を</size>視聴<size=40>して</size>\nボーナスGET！！";
            text_title2.gameObject.SetActive(true);
            text_button.text = "視聴";
            // In video mode, this instance's onFinishedPlaying is hooked to the reward ad's finish
            // callback.
            SingletonMonoBehaviour<AdfuriManager>.Instance.GetAdhuriReward().onFinishPlaying = onFinishedPlaying;
        }
        else
        {
            image_chara.sprite = SingletonMonoBehaviour<CommonManager>.Instance.GetSprite("Image/tohosd_16", "tohosd_16_10");
            text_title.text = "SNSシェアして\nボーナスGET！！";
            text_title2.gameObject.SetActive(false);
            text_button.text = "シェア";
        }

        switch (type)
        {
            case MOVIE_SKILL:
                text_movie.text = "スペル全回復";
                group_movie.gameObject.SetActive(false);
                break;
            case MOVIE_COIN:
                count = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(1500, 2000);
                group_movie.gameObject.SetActive(true);
                group_movie.transform.SetLocalPosX(-20);
                text_movie.text = "";
                text_movie_gold.text = "× " + count.ToString();
                image_movie.sprite = Resources.Load<Sprite>("Image/icon_Coin");
                break;
            case MOVIE_DIA:
                count = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(8, 15);
                group_movie.gameObject.SetActive(true);
                group_movie.transform.SetLocalPosX(0);
                text_movie.text = "";
                text_movie_gold.text = "× " + count.ToString();
                image_movie.sprite = Resources.Load<Sprite>("Image/icon_Gem");
                break;
        }
        // Starts off screen at y 1920 and slides down to 0 in 0.2 s.
        transform.localPosition = new Vector2(0, 1920);
        transform.DOLocalMoveY(0, 0.2f);
    }

    // Start is called before the first frame update
    void Start()
    {
        image_chara.transform.DoRotateLoop(2, 2);
    }

    /// <summary>
    /// Called when the reward video finishes: grants the reward and calls TimeManager.ResetAd. Its
    /// two arguments are not used.
    /// </summary>
    void onFinishedPlaying(string appId, string adnetworkKey)
    {
        GetReward();
        SingletonMonoBehaviour<TimeManager>.Instance.ResetAd();
    }

    public void OnMovieOk()
    {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_ok");
        if (is_movie)
        {
            // The finish callback is assigned again right before playing, so the finish reaches
            // this instance even if the callback was reassigned after SetData.
            SingletonMonoBehaviour<AdfuriManager>.Instance.GetAdhuriReward().onFinishPlaying = onFinishedPlaying;
            SingletonMonoBehaviour<AdfuriManager>.Instance.playMovieReward();
        }
        else if (is_open)
        {
            // In share mode, and only while open, the popup slides out and the share is sent. On
            // every tenth floor it carries the enemy name: floor 20 sends the name, floor 23 sends
            // an empty string.
            transform.DOLocalMoveY(1920, 0.2f).OnComplete(() =>
            {
                SingletonMonoBehaviour<SocialManager>.Instance.Twitter(1, 0, SingletonMonoBehaviour<DataManager>.Instance.GetFloor() % 10 == 0 ? SingletonMonoBehaviour<PlayManager>.Instance.text_enemy_name.text : "");   
            }).SetEase(Ease.InBack);

            // The reward is paid 0.6 s after the press, whatever becomes of the share.
            DOVirtual.DelayedCall(0.6f, () =>
            {
                GetReward();
            });
        }
        // Clearing is_open makes a second press in share mode do nothing, and lets SetData open
        // the popup again.
        is_open = false;
    }

    private void GetReward()
    {
        // Each kind pays its reward and then slides out and is freed. A type outside 0..2 pays
        // nothing and leaves the popup where it is.
        switch (type)
        {
            case MOVIE_SKILL:
                SingletonMonoBehaviour<SkillManager>.Instance.SkillButtonReset();
                transform.DOLocalMoveY(1920, 0.2f).OnComplete(() => 
                {
                    gameObject.FreeInstance();
                }).SetEase(Ease.InBack);
                break;
            case MOVIE_COIN:
                SingletonMonoBehaviour<PlayManager>.Instance.CoinDrop(count);
                transform.DOLocalMoveY(1920, 0.2f).OnComplete(() => 
                {
                    gameObject.FreeInstance();
                }).SetEase(Ease.InBack);
                break;
            case MOVIE_DIA:
                SingletonMonoBehaviour<PlayManager>.Instance.DiaDrop(count);
                transform.DOLocalMoveY(1920, 0.2f).OnComplete(() => 
                {
                    gameObject.FreeInstance();
                }).SetEase(Ease.InBack);
                break;
        }
    }

    public void OnMovieClose()
    {
        transform.DOLocalMoveY(1920, 0.2f).OnComplete(() =>
        {
            gameObject.FreeInstance();
        }).SetEase(Ease.InBack);
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_close");
        // Cleared so SetData can open this object again.
        is_open = false;
    }

    public void OnTwitter()
    {
        // Shares without paying any reward.
        SingletonMonoBehaviour<SocialManager>.Instance.Twitter(1, 0);
    }
}
