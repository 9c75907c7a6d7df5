/// <summary>
/// Runs one skill panel in a skill list. It shows the skill's level, effect and next-level price
/// from SkillManager, spends gold through PlayManager to buy 1, 10 or 100 levels, and keeps the
/// lock overlay, shadow and purchase buttons in step with the player's gold and with the level of
/// skill 0. Init must run first: it fills the static texts, sets the starting locked or unlocked
/// state and calls UpdateData. OnLevelUp changes levels and then asks SkillManager to refresh the
/// panels, while Unlock lifts the lock once skill 0 is high enough.
/// </summary>
public class ScriptSkill : UnityEngine.MonoBehaviour
{
    public UnityEngine.UI.Image image_chara;
    public UnityEngine.UI.Text text_title;
    public UnityEngine.UI.Text text_level;
    public UnityEngine.UI.Text text_atk;
    public UnityEngine.UI.Text text_note;
    public UnityEngine.UI.Button button_levelup;
    public UnityEngine.UI.Text text_levelup;
    public UnityEngine.UI.Text text_skill_get;
    public UnityEngine.UI.Text text_10levelup_atk;
    public UnityEngine.UI.Text text_100levelup_atk;
    public UnityEngine.UI.Text text_levelup_atk;
    public UnityEngine.UI.Button button_10levelup;
    public UnityEngine.UI.Button button_100levelup;
    public UnityEngine.CanvasGroup canvas_group_levelup;
    public UnityEngine.UI.Image image_unlock;
    public UnityEngine.UI.Text text_unlock;
    public UnityEngine.UI.Image image_shadow;
    /// <summary>
    /// Index of the skill this panel shows. It selects the price formula, the text format and the
    /// SkillManager entry.
    /// </summary>
    public int skill;
    private const int max_level = 1500;
    /// <summary>
    /// Level cached by the last UpdateData. OnLevelUp reads it before any refresh, so there it
    /// still holds the level from before the purchase.
    /// </summary>
    private int level;
    public void OnLevelUp(int val)
    {
        // The price uses SkillManager's live level, not the cached field, summed over the val
        // levels being bought.
        System.Numerics.BigInteger levelUpGold = GetLevelUpGold(skill, SingletonMonoBehaviour<SkillManager>.Instance.GetLevel(skill), val);
        // If gold cannot cover the whole batch, nothing changes.
        if (SingletonMonoBehaviour<DataManager>.Instance.GetGold() < levelUpGold)
        {
            return;
        }
        SingletonMonoBehaviour<PlayManager>.Instance.UpdateGold(-levelUpGold, 0f);
        SingletonMonoBehaviour<SkillManager>.Instance.AddLevel(skill, val);
        // Only the button matching the batch size (1, 10 or 100) plays its feedback animation.
        if (val == 1)
        {
            ButtonExtension.LevelUp(button_levelup);
        }
        else if (val == 10)
        {
            ButtonExtension.LevelUp(button_10levelup);
        }
        else if (val == 100)
        {
            ButtonExtension.LevelUp(button_100levelup);
        }
        PrefabsCache.Prefab levelup = PrefabsCache.Prefab.effect_levelup;
        PrefabsCache.Prefab prefab = levelup;
        UnityEngine.Vector3 position = image_chara.transform.position;
        PrefabsCache.PrefabsCacheExtensions.GetInstance(prefab, position, 0.5f);
        // Raising skill 0 can cross other skills' unlock thresholds, so SkillManager is asked to
        // re-check locks.
        if (skill == 0)
        {
            SingletonMonoBehaviour<SkillManager>.Instance.Unlock();
        }
        else if (level <= 0)
        {
            SingletonMonoBehaviour<SkillManager>.Instance.SetButtonEnable(skill - 1);
            image_shadow.gameObject.SetActive(false);
        }
        SingletonMonoBehaviour<SkillManager>.Instance.UpdateScriptSkill();
        // Saves the gold balance after the spend.
        SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("COIN", SingletonMonoBehaviour<DataManager>.Instance.GetGold());
    }
    /// <summary>
    /// Sums the price of each level i from level up to level + range - 1, with val as the skill
    /// index: 50*val*i + i*i*(val+1) + (3*val+2) * truncated(10 * 1.039^i). Example: skill 0 at
    /// level 1 buying one level costs 0 + 1 + 2*10 = 21, and its first purchase at level 0 costs
    /// 2*10 = 20.
    /// </summary>
    public System.Numerics.BigInteger GetLevelUpGold(int val, int level, int range = 1)
    {
        System.Numerics.BigInteger bigInteger = (System.Numerics.BigInteger)0;
        for (int i = level; i < level + range; i++)
        {
            bigInteger += val * 50 * i + i * i * (val + 1) + (System.Numerics.BigInteger)(val * 3 + 2) * (System.Numerics.BigInteger)(10.0 * System.Math.Pow(1.039, i));
        }
        return bigInteger;
    }
    public void UpdateData()
    {
        // A locked panel is not refreshed, so Unlock must hide the lock before UpdateData shows
        // anything.
        if (image_unlock.gameObject.activeSelf)
        {
            return;
        }
        level = SingletonMonoBehaviour<SkillManager>.Instance.GetLevel(skill);
        // Unowned skills show placeholders and offer the first purchase.
        if (level <= 0)
        {
            text_level.text = "0";
            text_atk.text = "----";
            text_skill_get.text = "GET";
        }
        else
        {
            text_skill_get.text = "LvUP";
            text_level.text = level.ToString();
            switch (skill)
            {
                // Skill 0 shows its raw attack value, with GetTensei() appended as a percentage
                // when it is positive.
                case 0:
                    {
                        TextExtension.SetText(text_atk, SingletonMonoBehaviour<SkillManager>.Instance.GetAtk(skill));
                        if (SingletonMonoBehaviour<DataManager>.Instance.GetTensei() > 0 && SingletonMonoBehaviour<DataManager>.Instance.GetTensei() > 0)
                        {
                            UnityEngine.UI.Text text2 = text_atk;
                            text2.text += "(+" + SingletonMonoBehaviour<DataManager>.Instance.GetTensei().ToString() + "%)";
                        }
                        break;
                    }
                // These skills store hundredths, so a value of 150 shows as 1.50. Skills 1 and 2
                // get a multiplier suffix, skills 3, 5, 6 and 7 a plus percentage, and skill 4 a
                // minus percentage.
                case 1:
                case 2:
                    text_atk.text = ((double)SingletonMonoBehaviour<SkillManager>.Instance.GetAtk(skill) / 100d).ToString("f2") + "倍";
                    break;
                case 3:
                case 5:
                case 6:
                case 7:
                    text_atk.text = "+" + ((double)SingletonMonoBehaviour<SkillManager>.Instance.GetAtk(skill) / 100d).ToString("f2") + "%";
                    break;
                case 4:
                    text_atk.text = "-" + ((double)SingletonMonoBehaviour<SkillManager>.Instance.GetAtk(skill) / 100d).ToString("f2") + "%";
                    break;
            }
        }
        // Shows the price and effect gain of one level. The tier checks below may replace both at
        // max level.
        TextExtension.SetText(text_levelup, GetLevelUpGold(skill, SingletonMonoBehaviour<SkillManager>.Instance.GetLevel(skill)));
        text_levelup_atk.color = UnityEngine.Color.white;
        UpdateAtkPlus(text_levelup_atk, 1);
        // Tiers are tried largest first, and each level bound keeps level + step within 1500, so
        // 100 levels are offered only up to level 1400. The 10 and 100 buttons stay hidden before
        // the first purchase.
        if (level <= 1400 && SingletonMonoBehaviour<DataManager>.Instance.GetGold() >= GetLevelUpGold(skill, SingletonMonoBehaviour<SkillManager>.Instance.GetLevel(skill), 100))
        {
            if (level <= 0)
            {
                button_100levelup.gameObject.SetActive(false);
                button_10levelup.gameObject.SetActive(false);
            }
            else
            {
                button_100levelup.gameObject.SetActive(true);
                button_10levelup.gameObject.SetActive(true);
            }
            button_levelup.interactable = true;
            canvas_group_levelup.alpha = 1f;
            UpdateAtkPlus(text_10levelup_atk, 10);
            UpdateAtkPlus(text_100levelup_atk, 100);
            return;
        }
        // Reached when 100 levels are not affordable or would pass the cap.
        button_100levelup.gameObject.SetActive(false);
        if (level <= 1490 && SingletonMonoBehaviour<DataManager>.Instance.GetGold() >= GetLevelUpGold(skill, SingletonMonoBehaviour<SkillManager>.Instance.GetLevel(skill), 10))
        {
            if (level <= 0)
            {
                button_10levelup.gameObject.SetActive(false);
            }
            else
            {
                button_10levelup.gameObject.SetActive(true);
            }
            button_levelup.interactable = true;
            canvas_group_levelup.alpha = 1f;
            UpdateAtkPlus(text_10levelup_atk, 10);
        }
        else
        {
            button_10levelup.gameObject.SetActive(false);
            // Only a single level is affordable; returning here keeps the button active without
            // the max-level text.
            if (level <= 1499 && SingletonMonoBehaviour<DataManager>.Instance.GetGold() >= GetLevelUpGold(skill, SingletonMonoBehaviour<SkillManager>.Instance.GetLevel(skill)))
            {
                button_levelup.interactable = true;
                canvas_group_levelup.alpha = 1f;
                return;
            }
            // At level 1500 the price and gain labels are replaced by max markers; below that, the
            // button is only dimmed because gold is short.
            if (level >= 1500)
            {
                text_levelup.text = "MAXレベル";
                text_levelup_atk.text = "(MAX)";
            }
            button_levelup.interactable = false;
            canvas_group_levelup.alpha = 0.5f;
        }
    }
    /// <summary>
    /// Writes the effect gain of buying val levels into txt, using the same formats as UpdateData's
    /// effect text: raw for skill 0, hundredths with the per-skill suffix for the others, all
    /// wrapped in parentheses.
    /// </summary>
    private void UpdateAtkPlus(UnityEngine.UI.Text txt, int val)
    {
        switch (skill)
        {
            case 0:
                TextExtension.SetText(txt, SingletonMonoBehaviour<SkillManager>.Instance.GetAtkPlus(skill, val), "(+", ")");
                break;
            case 1:
            case 2:
                txt.text = "(+" + ((double)SingletonMonoBehaviour<SkillManager>.Instance.GetAtkPlus(skill, val) / 100d).ToString("f2") + "倍)";
                break;
            case 3:
            case 5:
            case 6:
            case 7:
                txt.text = "(+" + ((double)SingletonMonoBehaviour<SkillManager>.Instance.GetAtkPlus(skill, val) / 100d).ToString("f2") + "%)";
                break;
            case 4:
                txt.text = "(-" + ((double)SingletonMonoBehaviour<SkillManager>.Instance.GetAtkPlus(skill, val) / 100d).ToString("f2") + "%)";
                break;
        }
    }
    private void Awake()
    {
    }
    /// <summary>
    /// Lifts the lock once skill 0's level reaches this skill's unlock threshold. The shadow stays
    /// until the skill is owned, and OnLevelUp removes it on the first purchase.
    /// </summary>
    public void Unlock()
    {
        if (image_unlock.gameObject.activeSelf && SingletonMonoBehaviour<SkillManager>.Instance.GetUnlock(skill) <= SingletonMonoBehaviour<SkillManager>.Instance.GetLevel(0))
        {
            image_unlock.gameObject.SetActive(false);
            if (SingletonMonoBehaviour<SkillManager>.Instance.GetLevel(skill) > 0)
            {
                image_shadow.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Fills the title, note, unlock threshold label and sprite, then sets the lock state.
    /// </summary>
    public void Init()
    {
        text_title.text = SingletonMonoBehaviour<SkillManager>.Instance.GetTitle(skill);
        text_note.text = SingletonMonoBehaviour<SkillManager>.Instance.GetNote(skill);
        text_unlock.text = "夢想封印Lv." + SingletonMonoBehaviour<SkillManager>.Instance.GetUnlock(skill).ToString() + "で解放";
        image_chara.sprite = SingletonMonoBehaviour<SkillManager>.Instance.GetSprite(skill);
        // Skill 0 starts unlocked with all purchase buttons usable; the others start locked and
        // shadowed until Unlock runs.
        if (skill == 0)
        {
            image_unlock.gameObject.SetActive(false);
            image_shadow.gameObject.SetActive(false);
            button_levelup.interactable = true;
            button_10levelup.interactable = true;
            button_100levelup.interactable = true;
        }
        else
        {
            image_unlock.gameObject.SetActive(true);
            image_shadow.gameObject.SetActive(true);
        }
        // For locked skills UpdateData returns early, so only the static texts set above are
        // shown.
        UpdateData();
    }
}
