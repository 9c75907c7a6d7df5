/*
 * Plays the popup shown when a monster card is obtained. SetData registers the capture with
 * EnemyManager, fills the card from the returned ScriptOther and animates it in, revealing the OK
 * and share buttons after half a second. OnClose spins and shrinks the card toward a fixed point,
 * and then DestroyAndReview pulses the collection button, may ask for a review on a first capture,
 * and hands the object back to PrefabsCache. is_new carries the first-capture result from SetData
 * to that review check.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScriptOtherGet : MonoBehaviour
{
    public Image image_chara = null;
    public Text text_name = null;
    public Text text_count = null;
    public Text text_new = null;
    public Button button_ok = null;
    public Button button_twitter = null;
    public Image image_back = null;
    public Image image_rare = null;
    public Text text_rare = null;
    private bool is_new = false;

    public void Start()
    {
        //初期位置を指定
        transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform, false);
        text_new.transform.DOScale(1.1f, 0.6f).SetLoops(-1, LoopType.Yoyo);
        image_chara.transform.DOScaleY(0.99f, 1f).SetLoops(-1, LoopType.Yoyo);
    }

    public void SetData(Sprite sprite, bool center = false)
    {
        //初期位置(左端から)
        if (!center)
        {
            // Without center the card starts at world x -1.5, and the DOMove below carries it to
            // the origin in 0.3 seconds while it spins two full turns.
            transform.position = new Vector2(-1.50f, 0f);
        }

        //回転&拡大
        transform.DORotate(new Vector3(0, 0, 720f), 0.15f, RotateMode.FastBeyond360);
        transform.DoScaleUpDown(1.2f);

        //移動
        transform.DOMove(Vector2.zero, 0.3f);

        //画像情報を設定
        image_chara.sprite = sprite;
        // AddEnemy is called with the sprite name and the returned card's count is read
        // afterwards, so a count of 1 is treated as a first capture.
        ScriptOther other = SingletonMonoBehaviour<EnemyManager>.Instance.AddEnemy(sprite.name);
        int count = other.GetCount();
        image_back.sprite = other.GetBack();
        image_rare.sprite = other.GetRare();
        text_rare.text = other.GetRareString();

        if (count == 1)
        {
            text_new.text = "NEW!";
            is_new = true;
        }
        else
        {
            text_new.text = count.ToString() + "枚目!";
            is_new = false;
        }

        text_name.text = image_chara.sprite.name;
        text_count.text = "コイン増加量+" + other.GetPercent().ToString() + "%";

        //ボタンは見えないよう(スケールを０で)
        button_ok.transform.localScale = new Vector2(0f, 0f);
        button_twitter.transform.localScale = new Vector2(0f, 0f);
        button_ok.interactable = true;

        //SEを再生
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_enemy_get", 0f);

        //0.5秒後にOKボタンを見せる
        DOVirtual.DelayedCall(0.5f, () =>
        {
            button_ok.transform.DoScaleUpDown(1.2f);
        });

        //0.5秒後にTwitterボタンを見せる
        DOVirtual.DelayedCall(0.5f, () =>
        {
            button_twitter.transform.DoScaleUpDown(1.2f);
        });
    }

    public void OnClose()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_treasure", 0f);
        // Disabling OK keeps a second tap from starting the close animation again.
        button_ok.interactable = false;

        transform.DOScale(0.1f, 0.2f);
        transform.DORotate(new Vector3(0, 0, 3600f), 0.2f, RotateMode.FastBeyond360);
        transform.DOMove(new Vector2(2.2f, -3.7f), 0.2f).OnComplete(() => DestroyAndReview());
    }

    //破棄とレビュー処理
    private void DestroyAndReview()
    {
        //モンスター一覧ボタンを動かす
        GameObject.Find("ImageOther").transform.DoScaleUpDown(1.2f);

        //新規取得でチュートリアル中ではなく
        if (is_new && !SingletonMonoBehaviour<TimeManager>.Instance.IsTutorial()
            //レビューを全くしていなくて
            && SingletonMonoBehaviour<DataManager>.Instance.GetReview() == 0
            //ランダムで当たった時
            && SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(1, 3))
        {
            SingletonMonoBehaviour<PlayManager>.Instance.OnReview();
        }

        // The object goes back to the prefab cache instead of being destroyed, so SetData sets the
        // card, texts and button state again each time it is shown.
        PrefabsCache.Prefab.FreeInstance(gameObject);
    }

    //Twitter時
    public void OnTwitter()
    {
        SingletonMonoBehaviour<SocialManager>.Instance.Twitter(4, 0, text_name.text);
    }
}
