/*
 * Drives the options popup by mirroring audio volumes, four effect toggles, the player name and
 * play statistics held by the manager singletons, and by sending user changes back to them. Start
 * reparents the popup under the canvas, pops it in and calls UpdateData, which fills the widgets
 * and starts a once-a-second play-time counter. Each change handler writes to its manager first
 * and then re-reads through the matching Update method, so the widgets show the stored value
 * rather than the raw input. OnClose slides the popup off screen and destroys it, and OnTakeOver
 * and the social buttons hand off to other objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScriptOption : MonoBehaviour
{

    public Slider slider_se = null;
    public Slider slider_bgm = null;
    public Slider slider_voice = null;
    public Text text_se = null;
    public Text text_bgm = null;
    public Text text_voice = null;
    public Image image_check_attack = null;
    public Image image_check_coin = null;
    public Image image_check_heal = null;
    public Image image_check_damage = null;
    public InputField input_field_name = null;

    public Text text_name = null;
    public Text text_best_floor = null;
    public Text text_tensei = null;
    public Text text_chara = null;
    public Text text_other = null;
    public Text text_play_time = null;
    public Text text_play_date = null;
    public Text text_total_enemy = null;
    public Text text_total_dia = null;

    private int time;

    //スライダーを動かした時
    public void OnSliderChange(Slider val)
    {
        //SE
        if (val == slider_se)
        {
            // The float slider value is truncated to an int before it is stored, so 6.7 would be
            // saved as 6.
            SingletonMonoBehaviour<AudioManager>.Instance.SetVolumeSE((int)slider_se.value, true);
        }
        //BGM
        else if (val == slider_bgm)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.SetVolumeBGM((int)val.value, true);
        }
        //VOICE
        else if (val == slider_voice)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.SetVolumeVOICE((int)val.value, true);
        }

        // Re-reading from AudioManager snaps all three sliders and labels to the values it
        // actually kept.
        UpdateSlider();
    }
    private void UpdateSlider()
    {
        // Each label below shows its slider value times ten plus a percent sign, so a stored
        // volume of 7 reads "70%".
        slider_se.value = (float)SingletonMonoBehaviour<AudioManager>.Instance.GetVolumeSE();
        slider_bgm.value = (float)SingletonMonoBehaviour<AudioManager>.Instance.GetVolumeBGM();
        slider_voice.value = (float)SingletonMonoBehaviour<AudioManager>.Instance.GetVolumeVOICE();

        //テキスト表示
        text_se.text = (slider_se.value * 10).ToString() + "%";
        text_bgm.text = (slider_bgm.value * 10).ToString() + "%";
        text_voice.text = (slider_voice.value * 10).ToString() + "%";
    }

    //演出が押された時
    public void OnEffectChange(Image val)
    {
        //攻撃
        if (val == image_check_attack)
        {
            // Flips the flag between 0 and 1, and any stored value other than 0 becomes 0; the
            // other three branches work the same way.
            SingletonMonoBehaviour<DataManager>.Instance.SetEffectAttack(SingletonMonoBehaviour<DataManager>.Instance.GetEffectAttack() == 0 ? 1 : 0);
        }
        //コイン
        else if (val == image_check_coin)
        {
            SingletonMonoBehaviour<DataManager>.Instance.SetEffectCoin(SingletonMonoBehaviour<DataManager>.Instance.GetEffectCoin() == 0 ? 1 : 0);
        }
        //回復
        else if (val == image_check_heal)
        {
            SingletonMonoBehaviour<DataManager>.Instance.SetEffectHeal(SingletonMonoBehaviour<DataManager>.Instance.GetEffectHeal() == 0 ? 1 : 0);
        }
        //ダメージ
        else if (val == image_check_damage)
        {
            SingletonMonoBehaviour<DataManager>.Instance.SetEffectDamage(SingletonMonoBehaviour<DataManager>.Instance.GetEffectDamage() == 0 ? 1 : 0);
        }

        UpdateEffect();
    }
    private void UpdateEffect()
    {
        // A check mark is visible only when its flag is exactly 1.
        image_check_attack.gameObject.SetActive(SingletonMonoBehaviour<DataManager>.Instance.GetEffectAttack() == 1);
        image_check_coin.gameObject.SetActive(SingletonMonoBehaviour<DataManager>.Instance.GetEffectCoin() == 1);
        image_check_heal.gameObject.SetActive(SingletonMonoBehaviour<DataManager>.Instance.GetEffectHeal() == 1);
        image_check_damage.gameObject.SetActive(SingletonMonoBehaviour<DataManager>.Instance.GetEffectDamage() == 1);
    }

    //プレイヤー名決定ボタンを押した
    public void OnName()
    {
        // The name is saved locally first and then sent to the ranking service with the same text.
        SingletonMonoBehaviour<DataManager>.Instance.SetName(text_name.text);
        RankingManager.Instance.ChangeName(text_name.text);
    }
    private void UpdateName()
    {
        input_field_name.text = SingletonMonoBehaviour<DataManager>.Instance.GetName();
    }

    //プレイ時間アップデート
    private void UpdatePlayTime(int val = -1)
    {
        // Converts a second count to hh：mm：ss with full-width colons; 3725 gives hour 1, min 125 /
        // 60 = 2 and second 5, shown as "01：02：05". Hours do not wrap at 24, so 90000 seconds
        // shows "25：00：00".
        System.TimeSpan s = new System.TimeSpan(0, 0, val);
        var sec = s.TotalSeconds;
        int hour = (int)(sec / 3600);
        int min = (int)(sec - hour * 3600) / 60;
        int second = (int)(sec - hour * 3600 - min * 60);
        text_play_time.text = hour.ToString("00") + "：" + min.ToString("00") + "：" + second.ToString("00");
    }

    //閉じるボタンを押したとき
    public void OnClose()
    {
        //ポップアップを非表示に
        transform.DOLocalMoveY(1920f, 0.2f).SetEase(Ease.InOutBack);
        // The delay matches the 0.2-second slide, so the object is destroyed only after it has
        // moved off screen, and destroying it also stops the play-time coroutine.
        DOVirtual.DelayedCall(0.2f, () => Destroy(gameObject));

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_close", 0f);
    }

    //アップデート
    public void UpdateData()
    {
        UpdateName();
        UpdateSlider();
        UpdateEffect();
        // Shows the stored play time right away, and the coroutine started below then overwrites
        // the label every second.
        UpdatePlayTime(SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("PLAYTIME"));

        text_best_floor.text = SingletonMonoBehaviour<DataManager>.Instance.GetBestFloor().ToString() + "F";
        text_tensei.text = SingletonMonoBehaviour<DataManager>.Instance.GetTensei().ToString() + "回";
        text_chara.text = SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerList().Count.ToString() + "体";
        text_other.text = SingletonMonoBehaviour<EnemyManager>.Instance.GetCardCount().ToString() + "種";
        text_play_date.text = SingletonMonoBehaviour<DataManager>.Instance.GetLoginCount().ToString() + "日";
        text_total_enemy.text = SingletonMonoBehaviour<DataManager>.Instance.GetTotalEnemy().ToString() + "匹";
        text_total_dia.text = SingletonMonoBehaviour<DataManager>.Instance.GetTotalDia().ToString() + "個";

        // Each call starts another counting coroutine that runs until this object is destroyed.
        StartCoroutine(TimeCoroutine());
    }

    IEnumerator TimeCoroutine()
    {
        // Starts from the saved play time and adds one per real second for display only, because
        // the counter is local and nothing here writes it back.
        int time = SingletonMonoBehaviour<DataManager>.Instance.GetPlayTime();
        while (true)
        {
            UpdatePlayTime(time);
            yield return new WaitForSeconds(1.0f);
            time++;
        }
    }

    private void Start()
    {
        // worldPositionStays is false so the popup keeps its local layout under the canvas, and
        // the lines below then place it at local y 0 and play the pop-in.
        transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform, false);

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_open", 0f);

        transform.SetLocalPosY(0f);
        transform.DoScaleUpDown(1.1f);

        UpdateData();
    }

    //レビューボタンを押した時
    public void OnReview()
    {
        SingletonMonoBehaviour<SocialManager>.Instance.Review();
    }

    //フォロー
    public void OnFollow()
    {
        SingletonMonoBehaviour<SocialManager>.Instance.Follow();
    }

    //開発者ボタンを押した時
    public void OnDeveloper()
    {
        SingletonMonoBehaviour<SocialManager>.Instance.Developer();
    }

    //引継ぎボタンを押した時
    public void OnTakeOver()
    {
        // OnClose only schedules the destroy, so the takeover popup is created while this one is
        // still sliding away.
        OnClose();
        Instantiate(Resources.Load<GameObject>("Prefab/TakeOver"));
    }

    //メアドボタンを押した時
    public void OnOpenMailer()
    {
        SingletonMonoBehaviour<SocialManager>.Instance.OpenMailer();
    }

    //BGMTwitterボタンを押した時
    public void OnBGMTwitter()
    {
        SingletonMonoBehaviour<SocialManager>.Instance.BGMTwitter();
    }

    //プライバシーポリシーを決定ボタンを押した時
    public void OnPrivacyPolicy()
    {
        SingletonMonoBehaviour<SocialManager>.Instance.Privacy();
    }
}
