/*
 * Renders one ability equipment slot of a character: slot label, dia price, rarity stars, icon,
 * effect text, and whether its button is shown and enabled. SetData picks the character and calls
 * UpdateData. UpdateData reads the slot's ability through CharactorManager and the current dia
 * from DataManager, and runs again only when called, so any change to either needs another call.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScriptAbility : MonoBehaviour
{
    int chara_no;
    public int id; // 装備枠
    public Text text_no;
    public Image image_icon;
    public Text text_name;
    public Image[] image_rare;
    public Text text_ability;
    public Button button_ability;
    public Text text_dia;

    void Start()
    {
    }

    public void SetData(int chara_no)
    {
        this.chara_no = chara_no;
        UpdateData();
    }

    public Vector2 GetEffectPosition()
    {
        image_icon.Spread(3, 1.5f);
        return image_icon.transform.position;
    }

    public Button GetButton()
    {
        return button_ability;
    }

    public void UpdateData()
    {
        text_no.text = "装備" + id.ToString();
        // The price rises by 5 per slot: slot 1 costs 5, slot 3 costs 15.
        text_dia.text = (id * 5).ToString();
        ScriptPlayer player = SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData(chara_no);
        AbilityManager.AbilityData data = player.GetAbilityData(id);
        // Every star is hidden first, so showing a lower rarity than before leaves no stale stars.
        for (int i = 0; i < image_rare.Length; ++i)
        {
            image_rare[i].gameObject.SetActive(false);
        }
        if (data == null)
        {
            image_icon.gameObject.SetActive(false);
            text_ability.text = "";
            text_name.text = "";
            // 未開放
            if (id == 1 || player.GetAbilityData(id - 1) != null)
            {
                button_ability.gameObject.SetActive(true);
                // The button is visible but disabled while dia is below id * 5.
                if (SingletonMonoBehaviour<DataManager>.Instance.GetDia() >= id * 5)
                {
                    button_ability.SetEnable(true);
                }
                else
                {
                    button_ability.SetEnable(false);
                }
            }
            else
            {
                button_ability.gameObject.SetActive(false);
            }
        }
        else
        {
            // A filled slot keeps its button visible, gated by the same dia price.
            button_ability.gameObject.SetActive(true);
            if (SingletonMonoBehaviour<DataManager>.Instance.GetDia() >= id * 5)
            {
                button_ability.SetEnable(true);
            }
            else
            {
                button_ability.SetEnable(false);
            }
            text_name.text = data.GetName();
            image_icon.gameObject.SetActive(true);
            // Requires GetRare to be no larger than image_rare.Length; a rarity of 2 lights the
            // first two stars.
            for (int i = 0; i < data.GetRare(); ++i)
            {
                image_rare[i].gameObject.SetActive(true);
            }
            string ability = "";
            // Any kind other than the four listed leaves the effect text empty and the icon sprite
            // as it was.
            switch (data.GetKind())
            {
                case (int)AbilityManager.AbilityKind.ATTACK_UP:
                    {
                        ability = $"攻撃+{data.GetValue()}%";
                        image_icon.sprite = Resources.Load<Sprite>("Image/sword");
                        break;
                    }
                case (int)AbilityManager.AbilityKind.SPEED_UP:
                    {
                        // The value is divided by 100 for display, so 25 shows as 0.25秒.
                        ability = $"速度-{data.GetValue() / 100.0f}秒";
                        image_icon.sprite = Resources.Load<Sprite>("Image/boots");
                        break;
                    }
                case (int)AbilityManager.AbilityKind.CRITICAL_UP:
                    {
                        ability = $"会心+{data.GetValue()}倍";
                        image_icon.sprite = Resources.Load<Sprite>("Image/axe");
                        break;
                    }
                case (int)AbilityManager.AbilityKind.CRITICAL_RATE_UP:
                    {
                        ability = $"会心率+{data.GetValue()}%";
                        image_icon.sprite = Resources.Load<Sprite>("Image/necklace");
                        break;
                    }
            }
            text_ability.text = ability;
        }
    }

    void Update()
    {
    }
}
