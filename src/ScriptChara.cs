/*
 * Drives one character card in the roster: it shows level, rarity, name and combat stats from the
 * character's ScriptPlayer and decides which of the +1, +10 and +100 level-up buttons are usable.
 * SetNo binds the card to a character and refreshes it. OnLevelUp spends gold through PlayManager,
 * raises the level, stores the new gold total, and then asks PlayManager to refresh the
 * characters. UpdateData bases the button states on MAX_LEVEL and the gold on hand.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScriptChara : MonoBehaviour
{
    public const int MAX_LEVEL = 9999;
    int no;
    int level;
    public Image image_chara;
    public Text text_level;
    public Text text_rare;
    public Text text_name;
    public Text text_atk;
    public Text text_dps;
    public Text text_cri;
    public Text text_count;
    public Text text_spd;
    public Button button_100levelup;
    public Button button_10levelup;
    public Button button_levelup;
    public Text text_levelup_atk;
    public Text text_10levelup_atk;
    public Text text_100levelup_atk;
    public Text text_levelup;
    public Image image_shadow;
    public CanvasGroup canvas_group_levelup;
    ScriptPlayer data;

    public void OnLevelUp(int val)
    {
        // The price covers val levels at once, starting from the level before the increase.
        System.Numerics.BigInteger gold = SingletonMonoBehaviour<CharactorManager>.Instance.GetLevelUpGold(SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData(no).GetLevel(), val);
        if (SingletonMonoBehaviour<DataManager>.Instance.GetGold() >= gold)
        {
            // 支払ってから
            SingletonMonoBehaviour<PlayManager>.Instance.UpdateGold(-gold, 0);
            // レベルアップ
            SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData(no).AddLevel(val);

            // The refresh comes after the level change, so texts and button states show the new
            // level and the remaining gold.
            UpdateData();
            // Only 1, 10 and 100 have a button to animate; any other amount still levels up, just
            // without an animation.
            if (val == 1)
            {
                button_levelup.LevelUp();
            }
            else if (val == 10)
            {
                button_10levelup.LevelUp();
            }
            else if (val == 100)
            {
                button_100levelup.LevelUp();
            }
            PrefabsCache.PrefabsCacheExtensions.GetInstance(PrefabsCache.Prefab.effect_levelup, image_chara.transform.position, 0.5f);
            // 保存
            SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("COIN", SingletonMonoBehaviour<DataManager>.Instance.GetGold());
            // The gold total has already been written to the database when PlayManager refreshes
            // the characters.
            SingletonMonoBehaviour<PlayManager>.Instance.UpdateChara(false);
        }
    }

    public int GetNo()
    {
        return no;
    }

    public void SetNo(int no)
    {
        this.no = no;
        this.data = SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData(no);
        UpdateData();
    }

    public void OnStatus()
    {
        SingletonMonoBehaviour<PlayManager>.Instance.Status(no);
    }

    public void UpdateData()
    {
        // The card stays blank until SetNo has bound a character that CharactorManager returned.
        if (data == null)
        {
            return;
        }
        // 画像
        image_chara.sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite(no);
        // レベル
        level = data.GetLevel();
        text_level.text = level.ToString();
        // ★
        text_rare.text = data.GetRare().ToString();
        // 名前
        text_name.text = SingletonMonoBehaviour<CharactorManager>.Instance.GetName(no);
        // 攻撃力
        text_atk.SetText(data.GetAtk());
        // ダメージ/クリティカル
        text_cri.text = data.GetCriScale().ToString() + "倍/" + data.GetCriPercent().ToString() + "%";
        // 同時発射
        if (data.GetCount() > 1)
        {
            // A count of 3 shows as "+2%"; a count of 1 or less clears the field.
            text_count.text = "+" + (data.GetCount() - 1).ToString() + "%";
        }
        else
        {
            text_count.text = "";
        }
        // DPS
        text_dps.SetText(data.GetDPS());
        // 秒間
        text_spd.text = data.GetSpeed().ToString("f1") + "秒";
        // +レベル
        text_levelup.SetText(SingletonMonoBehaviour<CharactorManager>.Instance.GetLevelUpGold(data.GetLevel(), 1));
        text_levelup_atk.color = Color.white;
        // +ダメージ
        text_levelup_atk.SetText(data.GetAtkPlus(1), "(+", ")");

        // レベル上げ
        if ((level <= (MAX_LEVEL - 100)) &&
            SingletonMonoBehaviour<DataManager>.Instance.GetGold() >= SingletonMonoBehaviour<CharactorManager>.Instance.GetLevelUpGold(data.GetLevel(), 100))
        {
            if (!button_100levelup.gameObject.activeSelf)
            {
                button_100levelup.gameObject.SetActive(true);
            }
            if (!button_10levelup.gameObject.activeSelf)
            {
                button_10levelup.gameObject.SetActive(true);
            }
            // Reaching this branch also shows +10 and enables +1 without checking their own
            // prices.
            button_levelup.interactable = true;
            canvas_group_levelup.alpha = 1.0f;
            text_10levelup_atk.SetText(data.GetAtkPlus(10), "(+", ")");
            text_100levelup_atk.SetText(data.GetAtkPlus(100), "(+", ")");
        }
        else
        {
            if (button_100levelup.gameObject.activeSelf)
            {
                button_100levelup.gameObject.SetActive(false);
            }
            if ((level <= (MAX_LEVEL - 10)) &&
            SingletonMonoBehaviour<DataManager>.Instance.GetGold() >= SingletonMonoBehaviour<CharactorManager>.Instance.GetLevelUpGold(data.GetLevel(), 10))
            {
                if (!button_10levelup.gameObject.activeSelf)
                {
                    button_10levelup.gameObject.SetActive(true);
                }
                button_levelup.interactable = true;
                canvas_group_levelup.alpha = 1.0f;
                text_10levelup_atk.SetText(data.GetAtkPlus(10), "(+", ")");
            }
            else
            {
                if (button_10levelup.gameObject.activeSelf)
                {
                    button_10levelup.gameObject.SetActive(false);
                }
                if ((level <= (MAX_LEVEL - 1)) &&
                    SingletonMonoBehaviour<DataManager>.Instance.GetGold() >= SingletonMonoBehaviour<CharactorManager>.Instance.GetLevelUpGold(data.GetLevel(), 1))
                {
                    button_levelup.interactable = true;
                    canvas_group_levelup.alpha = 1.0f;
                }
                else
                {
                    // At the cap, the cost and gain texts written earlier in this call are
                    // replaced by MAX labels; below the cap, only the button is dimmed to half
                    // alpha.
                    if (level >= MAX_LEVEL)
                    {
                        text_levelup.text = "MAXレベル";
                        text_levelup_atk.text = "(MAX)";
                    }
                    button_levelup.interactable = false;
                    canvas_group_levelup.alpha = 0.5f;
                }
            }
        }

        // A visible value of 1 hides the shadow overlay, and any other value shows it; the
        // activeSelf checks skip SetActive calls that would change nothing.
        if (data.GetVisible() == 1)
        {
            if (image_shadow.gameObject.activeSelf)
            {
                image_shadow.gameObject.SetActive(false);
            }
        }
        else
        {
            if (!image_shadow.gameObject.activeSelf)
            {
                image_shadow.gameObject.SetActive(true);
            }
        }
    }
}
