/*
 * Shows the popup for a character draw. SetData rolls a character number and then does one of two
 * things: if the character is not yet owned, it adds it as a new player; if it is owned, it raises
 * that character's count. Each case has its own animation, sounds and label. The rolled number
 * stays in no for OnTwitter. The is_new flag set by SetData later decides, in DestroyAndReview,
 * whether a review prompt may follow once OnClose has slid the popup away.
 */
using System;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;
using PrefabsCache;

public class ScriptGacha : MonoBehaviour
{
    /// <summary>
    /// Character number drawn by SetData; OnTwitter sends it with the share.
    /// </summary>
    private int no;
    public Text text_no;
    public Text text_name;
    public Image image_chara;
    public Text text_new;
    public GameObject effect;
    bool is_new = false;

    public void SetData(int dia)
    {
        effect.SetActive(false);
        // Parents to the FR canvas without keeping world position, then starts from zero scale so
        // DoScaleUpDown grows the popup in.
        transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform, false);
        transform.localScale = Vector2.zero;

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_cutin");
        GetComponent<Image>().Spread(1.8f, 0.5f);
        transform.DoScaleUpDown(1.3f);

        // GetPlayerData returns null for a character that is not owned yet, and that null is what
        // selects the new-character branch below.
        int ch = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(1, 110);
        var data = SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData(ch);

        // While fewer than 10 players are owned, keeps redrawing until an unowned number comes up.
        // Once 10 or more are owned, the first draw stands even if it is already owned, which
        // leads to the strengthen branch.
        while (SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerList().Count < 10 && data != null)
        {
            ch = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(1, 110);
            data = SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData(ch);
        }

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_get");
        no = ch;
        text_no.text = "No." + ch.ToString();
        text_name.text = SingletonMonoBehaviour<CharactorManager>.Instance.GetName(no);
        image_chara.sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite(no);

        if (data == null)
        {
            // 新規取得
            effect.SetActive(true);
            Prefab._2D_PickItem_04.GetInstance(Vector2.zero, 3);

            // Builds the player object for the new character on the main canvas, starting it with
            // SetData(ch, 1, 1, 1, 0, 0), and registers it with CharactorManager.
            GameObject ins = Instantiate(Resources.Load("Prefab/Player") as GameObject);
            ins.transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetCanvas().transform, false);
            ins.GetComponent<ScriptPlayer>().SetData(ch, 1, 1, 1, 0, 0);
            SingletonMonoBehaviour<CharactorManager>.Instance.AddPlayer(ins.GetComponent<ScriptPlayer>());

            image_chara.transform.Jump(30, 1.2f, 0.8f);
            Prefab._2D_Sing_01.GetInstance(Vector2.zero, 3);

            // サウンド
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_get_new");

            // 仲間保存
            SingletonMonoBehaviour<DataBaseManager>.Instance.AddChara(ch);
            SingletonMonoBehaviour<PlayManager>.Instance.AddChara(ch);

            // 表示
            text_new.color = Color.red;
            text_new.text = "NEW!";

            // サウンド
            SingletonMonoBehaviour<AudioManager>.Instance.PlayVOICE("voice_chara_get");
            // Read by DestroyAndReview, so the review prompt can only follow a new character.
            is_new = true;
        }
        else
        {
            // 既存
            Image new_img1 = Instantiate(image_chara.gameObject).GetComponent<Image>();
            // Two copies of the portrait slide in from x -1000 and x 1000 to 0 over 0.5 s, and
            // each destroys itself when its slide ends.
            new_img1.transform.SetParent(image_chara.transform.parent.transform, false);
            new_img1.transform.DOLocalMoveFromToX(-1000, 0, 0.5f).OnComplete(() =>
            {
                Destroy(new_img1.gameObject);
            });
            Image new_img2 = Instantiate(image_chara.gameObject).GetComponent<Image>();
            new_img2.transform.SetParent(image_chara.transform.parent.transform, false);
            new_img2.transform.DOLocalMoveFromToX(1000, 0, 0.5f).OnComplete(() =>
            {
                Destroy(new_img2.gameObject);
            });
            // 強化
            data.AddCount(1);
            // The count is raised before it is read, so the label shows count - 1. A count of 3
            // after the increment reads "+2%".
            int count = data.GetCount();

            // 表示
            text_new.color = new Color(0, 0.5f, 1);
            text_new.text = "+" + (count - 1) + "%";
            // Delayed 0.5 s so the jump starts when the two sliding copies meet in the centre.
            image_chara.transform.Jump(30, 1.2f, 0.8f).SetDelay(0.5f);
            Prefab._2D_Sing_01.GetInstance(Vector2.zero, 3);

            // サウンド
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_get_levelup");
            SingletonMonoBehaviour<AudioManager>.Instance.PlayVOICE("voice_powerup");
            is_new = false;
        }

        // UI更新
        SingletonMonoBehaviour<PlayManager>.Instance.UpdateChara(false);
    }

    public void OnClose()
    {
        effect.SetActive(false);
        // Slides up to y 1920 in 0.2 s with an InBack ease; DestroyAndReview runs only after the
        // slide completes.
        transform.DOLocalMoveY(1920, 0.2f).OnComplete(() =>
        {
            DestroyAndReview();
        }).SetEase(Ease.InBack);
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_close");
    }

    private void DestroyAndReview()
    {
        // The review prompt is considered only after a new character, outside the tutorial, and
        // while GetReview() is 0. Even then, CommonManager.GetRandom(1, 4) has to return true.
        if (is_new && !SingletonMonoBehaviour<TimeManager>.Instance.IsTutorial() && SingletonMonoBehaviour<DataManager>.Instance.GetReview() == 0)
        {
            if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(1, 4))
            {
                SingletonMonoBehaviour<PlayManager>.Instance.OnReview();
            }
        }

        Destroy(gameObject);
    }

    // Start is called before the first frame update
    void Start()
    {
        // The label pulses up to 1.1 scale and back forever (-1 loops, yoyo).
        text_new.transform.DOScale(1.1f, 0.6f).SetLoops(-1, LoopType.Yoyo);
        image_chara.transform.DoRotateLoop(2, 2);
    }

    public void OnTwitter()
    {
        SingletonMonoBehaviour<SocialManager>.Instance.Twitter(2, no);
    }
}
