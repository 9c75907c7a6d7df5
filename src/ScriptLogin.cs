/*
 * Shows a login reward popup of one of two kinds. LOGIN_DAY gives diamonds based on the login day
 * count; LOGIN_HOUR gives the coin amount from TimeManager.GetLastTime. SetData fixes the kind and
 * amount, switching from day to hour or destroying itself when there is nothing to give. OnLoginOk
 * then pays out through Login. After a day bonus, Login spawns a fresh hour popup if coins are
 * also waiting, so the two rewards appear one after the other.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using PrefabsCache;

public class ScriptLogin : MonoBehaviour
{
    public const int LOGIN_DAY = 0;
    public const int LOGIN_HOUR = 1;
    /// <summary>
    /// Kind actually shown; SetData can change it from LOGIN_DAY to LOGIN_HOUR.
    /// </summary>
    private int type;
    private int coin;
    private int dia;
    private int date;
    public Text text_title;
    public Image image_chara;
    public Image image_login;
    public Text text_gold;
    public GameObject group_login;

    public void SetData(int val = 0)
    {
        transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform, false);
        type = val;

        // ログイン日
        switch (type)
        {
            case LOGIN_DAY:
                date = SingletonMonoBehaviour<TimeManager>.Instance.GetLoginDate();
                if (date > 0)
                {
                    // The largest matching divisor wins, so the checks run from 500 down. Day 150
                    // fails 500 and 100 but passes 50 and gets 50; day 15 gets 20; day 7 gets 10.
                    if ((date % 500) == 0)
                    {
                        dia = 500;
                    }
                    else if ((date % 100) == 0)
                    {
                        dia = 100;
                    }
                    else if ((date % 50) == 0)
                    {
                        dia = 50;
                    }
                    else if ((date % 10) == 0)
                    {
                        dia = 30;
                    }
                    else if ((date % 5) == 0)
                    {
                        dia = 20;
                    }
                    else
                    {
                        dia = 10;
                    }
                }
                else
                {
                    // With no login day, the popup becomes the hour bonus if coins are waiting;
                    // otherwise it removes itself.
                    coin = SingletonMonoBehaviour<TimeManager>.Instance.GetLastTime();
                    if (coin > 0)
                    {
                        type = LOGIN_HOUR;
                    }
                    else
                    {
                        // Destroy takes effect only at the end of the frame, so the return is what
                        // stops the setup below from running.
                        Destroy(gameObject);
                        return;
                    }
                }
                break;
            case LOGIN_HOUR:
                coin = SingletonMonoBehaviour<TimeManager>.Instance.GetLastTime();
                if (coin <= 0)
                {
                    Destroy(gameObject);
                    return;
                }
                break;
        }

        GetComponent<Image>().Spread(1.8f, 0.5f);
        image_chara.transform.DoRotateLoop(2, 2);

        switch (type)
        {
            case LOGIN_DAY:
                text_title.text = "ログインボーナス\n" + date.ToString() + "日目だぜ！";
                text_gold.text = "× " + dia.ToString();
                image_chara.sprite = SingletonMonoBehaviour<CommonManager>.Instance.GetSprite("Image/tohosd_16", "tohosd_16_1");
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_login", 0.1f);
                break;
            case LOGIN_HOUR:
                text_title.text = "待ってる間<size=40>に</size>\n稼いでおいたわ！";
                text_gold.text = "× " + coin.ToString();
                image_chara.sprite = SingletonMonoBehaviour<CommonManager>.Instance.GetSprite("Image/tohosd_16", "tohosd_16_0");
                image_login.sprite = Resources.Load<Sprite>("Image/icon_Coin");
                group_login.transform.SetLocalPosX(-20);
                break;
        }
        transform.DoScaleUpDown(1.2f);
    }

    public void OnLoginOk()
    {
        transform.DOLocalMoveY(1920, 0.2f).SetEase(Ease.InBack);
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_ok");
        Login();
    }

    private void Login()
    {
        switch (type)
        {
            case LOGIN_DAY:
                // If coins are also waiting, a second popup set to LOGIN_HOUR is created 0.2 s
                // later. That popup reads GetLastTime again in its own SetData. The callback uses
                // only static loading, so it still runs after this object is destroyed below.
                if (SingletonMonoBehaviour<TimeManager>.Instance.GetLastTime() > 0)
                {
                    DOVirtual.DelayedCall(0.2f, () => 
                    {
                        Instantiate(Resources.Load<ScriptLogin>("Prefab/Login")).SetData(LOGIN_HOUR);
                    });
                }

                SingletonMonoBehaviour<PlayManager>.Instance.DiaDrop(dia);
                break;
            case LOGIN_HOUR:
                SingletonMonoBehaviour<PlayManager>.Instance.CoinDrop(coin);
                break;
        }
        Destroy(gameObject);
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
