/// <summary>
/// A status popup for one character, identified by no. It reads the character's data from
/// CharactorManager and shows the name, stats, flags and ability slots. The player can step to
/// neighbouring characters, toggle flags, and spend diamonds on ability rolls or count increases.
/// Each change writes to the character data, then calls UpdateData to redraw and, in most handlers,
/// PlayManager.UpdateChara so the main list follows. On close the popup slides off the screen and
/// destroys itself.
/// </summary>
public class ScriptStatus : UnityEngine.MonoBehaviour
{
    public UnityEngine.UI.Text text_no;
    public UnityEngine.UI.Image image_chara;
    public UnityEngine.UI.Text text_name;
    public UnityEngine.UI.Text text_count;
    public UnityEngine.UI.Text text_level;
    public UnityEngine.UI.Text text_atk;
    public UnityEngine.UI.Text text_spd;
    public UnityEngine.UI.Text text_cri;
    public UnityEngine.UI.Text text_dps;
    public UnityEngine.UI.Button button_left;
    public UnityEngine.UI.Button button_right;
    public UnityEngine.UI.Image image_visible;
    public UnityEngine.UI.Image image_favorite;
    public UnityEngine.UI.Image image_tagert;
    public UnityEngine.UI.Button button_count;
    public ScriptAbility[] ability_list;
    private int no;
    /// <summary>
    /// With show true, the popup is moved onto the FR canvas and animated in. False is the path
    /// used when paging between characters.
    /// </summary>
    public void SetNo(int no, bool show = true)
    {
        this.no = no;
        if (show)
        {
            base.transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform, false);
            TransformExtension.SetLocalPosY(base.transform, 0f);
            TransformExtension.DoScaleUpDown(base.transform, 1.1f);
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_open");
        }
        else
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_ok");
        }
        UpdateData();
    }
    public void UpdateData()
    {
        ScriptPlayer playerData = SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData(no);
        text_no.text = "No." + no;
        text_name.text = SingletonMonoBehaviour<CharactorManager>.Instance.GetName(no);
        image_chara.sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite(no);
        // A count of 1 shows nothing; a count of 3 shows +2%.
        text_count.text = ((playerData.GetCount() > 1) ? ("+" + (playerData.GetCount() - 1) + "%") : "");
        text_level.text = playerData.GetLevel().ToString();
        TextExtension.SetText(text_atk, playerData.GetAtk());
        text_spd.text = playerData.GetSpeed().ToString("f1") + "秒";
        text_cri.text = playerData.GetCriScale() + "倍/" + playerData.GetCriPercent() + "%";
        TextExtension.SetText(text_dps, playerData.GetDPS());
        // Flags are stored as 1 for on and any other value for off.
        if (playerData.GetVisible() == 1)
        {
            image_visible.gameObject.SetActive(true);
        }
        else
        {
            image_visible.gameObject.SetActive(false);
        }
        if (playerData.GetFavorite() == 1)
        {
            image_favorite.gameObject.SetActive(true);
        }
        else
        {
            image_favorite.gameObject.SetActive(false);
        }
        if (playerData.GetTarget() == 1)
        {
            image_tagert.gameObject.SetActive(true);
        }
        else
        {
            image_tagert.gameObject.SetActive(false);
        }
        // A -1 from GetPrevNo or GetNextNo means there is no neighbour, so that arrow is hidden
        // and OnMove never gets it through the arrows.
        button_left.gameObject.SetActive(!(SingletonMonoBehaviour<CharactorManager>.Instance.GetPrevNo(no) == -1));
        button_right.gameObject.SetActive(!(SingletonMonoBehaviour<CharactorManager>.Instance.GetNextNo(no) == -1));
        for (int i = 0; i < ability_list.Length; i++)
        {
            ability_list[i].SetData(no);
        }
        UpdateCount();
    }
    /// <summary>
    /// A val of 0 steps to the previous character; any other value steps to the next.
    /// </summary>
    public void OnMove(int val)
    {
        if (val == 0)
        {
            SetNo(SingletonMonoBehaviour<CharactorManager>.Instance.GetPrevNo(no), show: false);
        }
        else
        {
            SetNo(SingletonMonoBehaviour<CharactorManager>.Instance.GetNextNo(no), show: false);
        }
    }
    /// <summary>
    /// val is a 1-based ability slot. It sets the price at val * 5 diamonds (slot 3 costs 15) and
    /// indexes ability_list at val - 1. The roll is skipped when CommonManager.IsButton(0.3f)
    /// returns true or diamonds fall short.
    /// </summary>
    public void OnAbility(int val)
    {
        if (!SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.3f) && SingletonMonoBehaviour<DataManager>.Instance.GetDia() >= val * 5)
        {
            SingletonMonoBehaviour<PlayManager>.Instance.UpdateDia(-(val * 5));
            // The new ability data comes from AbilityManager, using the slot and the character's
            // current data for it. It is added to the character's ability total before the
            // character recalculates.
            AbilityManager.AbilityData data = SingletonMonoBehaviour<AbilityManager>.Instance.GetData(val, SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData(no).GetAbilityData(val));
            SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData(no).GetAbilityTotalData().AddData(no, val, data.GetKind(), data.GetRare(), data.GetValue());
            SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData(no).UpdateData();
            UpdateData();
            PrefabsCache.PrefabsCacheExtensions.GetInstance(PrefabsCache.Prefab.SkillUp, ability_list[val - 1].GetEffectPosition(), 3f);
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_levelup");
            ImageExtension.Spread(ability_list[val - 1].GetButton().GetComponent<UnityEngine.UI.Image>(), 1.8f, 0.5f);
            // Rarity 5 or higher adds a flash effect and a different sound.
            if (data.GetRare() >= 5)
            {
                PrefabsCache.PrefabsCacheExtensions.GetInstance(PrefabsCache.Prefab.flashA, ability_list[val - 1].GetEffectPosition(), 3f);
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_get_new");
            }
            SingletonMonoBehaviour<PlayManager>.Instance.UpdateChara(isSort: false);
        }
    }
    /// <summary>
    /// Each press costs 10 diamonds for one more count. The redraw runs even when the balance was
    /// too low.
    /// </summary>
    public void OnCount()
    {
        if (SingletonMonoBehaviour<DataManager>.Instance.GetDia() >= 10)
        {
            PrefabsCache.PrefabsCacheExtensions.GetInstance(PrefabsCache.Prefab.SkillUp, button_count.transform.position, 3f);
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_levelup");
            ImageExtension.Spread(button_count.GetComponent<UnityEngine.UI.Image>(), 1.8f, 0.5f);
            SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData(no).AddCount(1);
            SingletonMonoBehaviour<PlayManager>.Instance.UpdateDia(-10);
        }
        UpdateData();
        SingletonMonoBehaviour<PlayManager>.Instance.UpdateChara(isSort: false);
    }
    /// <summary>
    /// The count button is usable only with at least 10 diamonds and a count below 100000. OnCount
    /// relies on this for the cap.
    /// </summary>
    private void UpdateCount()
    {
        if (SingletonMonoBehaviour<DataManager>.Instance.GetDia() >= 10 && SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData(no).GetCount() < 100000)
        {
            ButtonExtension.SetEnable(button_count, true);
        }
        else
        {
            ButtonExtension.SetEnable(button_count, false);
        }
    }
    public void OnClose()
    {
        // Slides up 1920 units over 0.2 seconds. Destruction waits 0.3 seconds, so the tween
        // finishes first.
        DG.Tweening.TweenSettingsExtensions.SetEase(DG.Tweening.ShortcutExtensions.DOLocalMoveY(base.transform, 1920f, 0.2f), DG.Tweening.Ease.InOutBack);
        DG.Tweening.DOVirtual.DelayedCall(0.3f, delegate
        {
            UnityEngine.Object.Destroy(base.gameObject);
        });
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_close");
    }
    public void OnVisible()
    {
        // Toggles between 1 and 0.
        SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData(no).SetVisible((SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData(no).GetVisible() == 1) ? 0 : 1);
        UpdateData();
    }
    public void OnFavorite()
    {
        SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData(no).SetFavorite((SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData(no).GetFavorite() == 1) ? 0 : 1);
        // The favourite flag affects ordering, so the list is re-sorted and the main view is
        // redrawn with sorting.
        SingletonMonoBehaviour<CharactorManager>.Instance.Sort();
        SingletonMonoBehaviour<PlayManager>.Instance.UpdateChara(isSort: true);
        UpdateData();
    }
    public void OnTarget()
    {
        SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData(no).SetTarget((SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData(no).GetTarget() == 1) ? 0 : 1);
        UpdateData();
        SingletonMonoBehaviour<PlayManager>.Instance.UpdateChara(isSort: false);
        // The target list is rebuilt after the flag change.
        SingletonMonoBehaviour<CharactorManager>.Instance.UpdateTargetList();
    }
    private void Start()
    {
        // The arrows bob 10 units outward and back forever, and the portrait rotates in a loop.
        DG.Tweening.TweenSettingsExtensions.SetLoops(DG.Tweening.TweenSettingsExtensions.SetRelative(DG.Tweening.ShortcutExtensions.DOLocalMoveX(button_left.transform, -10f, 0.6f)), -1, DG.Tweening.LoopType.Yoyo);
        DG.Tweening.TweenSettingsExtensions.SetLoops(DG.Tweening.TweenSettingsExtensions.SetRelative(DG.Tweening.ShortcutExtensions.DOLocalMoveX(button_right.transform, 10f, 0.6f)), -1, DG.Tweening.LoopType.Yoyo);
        TransformExtension.DoRotateLoop(image_chara.transform, 2f, 2f);
    }
    public void OnTwitter()
    {
        // Passes 3, the character number and an empty string to SocialManager.Twitter.
        SingletonMonoBehaviour<SocialManager>.Instance.Twitter(3, no, "");
    }
}
