/*
 * Represents one card in the monster collection, holding a name, sprite, owned count and a rarity
 * from 1 to 6, and derives a coin bonus percentage from rarity and duplicates. SetData fills the
 * card and its rarity artwork, then UpdateData computes the bonus and UpdateGUI draws either a
 * black silhouette for unowned cards or the name and count. Add raises the count and persists it
 * through DataBaseManager, marking a first capture with a one-shot new flag that UpdateGUI or
 * GetNew consumes. Rarity values outside 1 to 6 give no bonus, an empty letter and null sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScriptOther : MonoBehaviour
{
    //プレイヤー名と画像
    private string card_name = "";
    private Sprite sprite;
    private int count = 0;
    private int rare = 0;
    private int percent = 0;
    private bool new_flag = false;

    public Text text_name = null;
    public Text text_count = null;
    public Image image_chara = null;
    public Image image_frame = null;
    public Image image_back = null;
    public Image image_rare = null;
    public Text text_rare = null;
    public Image image_count = null;
    public Text text_new = null;

    //プレイヤー名を取得
    public string GetName()
    {
        // Returns the GameObject's name, which SetData assigns.
        return name;
    }

    //プレイヤー画像を取得
    public Sprite GetSprite()
    {
        return sprite;
    }

    //プレイヤー個数を取得
    public int GetCount()
    {
        return count;
    }

    //ボーナスを取得
    public int GetPercent()
    {
        return percent;
    }

    //Newを取得
    public bool GetNew()
    {
        // Reading clears the flag, so only the first caller after a capture sees true.
        var temp = new_flag;
        new_flag = false;
        return temp;
    }

    //レア度の文字列を取得
    public string GetRareString()
    {
        switch (rare)
        {
            case 1: return "E";
            case 2: return "D";
            case 3: return "C";
            case 4: return "B";
            case 5: return "A";
            case 6: return "S";
            default: return "";
        }
    }

    public void SetData(string name, Sprite sprite, int count, int rare)
    {
        // this.name is the Unity object name, which Add also passes to the database as the record
        // key.
        this.name = name;
        this.sprite = sprite;
        this.count = count;
        this.rare = rare;
        new_flag = false;

        image_chara.sprite = sprite;
        image_back.sprite = GetBack();
        image_rare.sprite = GetRare();
        text_rare.text = GetRareString();
        // Loops forever (-1), swinging between normal size and 1.1 every 0.6 seconds, while
        // UpdateGUI decides whether the label is visible.
        text_new.transform.DOScale(1.1f, 0.6f).SetLoops(-1, LoopType.Yoyo);

        UpdateData();
        UpdateGUI();
    }

    //データのアップデート
    private void UpdateData()
    {
        // The bonus is a rarity base plus a rarity-scaled amount per extra copy: rarity 4 with 3
        // copies gives 20 + (3 - 1) * 2 = 24, and rarity 6 with 2 copies gives 100 + 10 = 110. A
        // count of 0 or 1 keeps only the base.
        percent = GetRarePercent();
        if (count > 1)
        {
            switch (rare)
            {
                case 1: percent = percent + (count - 1); break;
                case 2: percent = percent + (count - 1); break;
                case 3: percent = percent + (count - 1); break;
                case 4: percent = percent + ((count - 1) * 2); break;
                case 5: percent = percent + ((count - 1) * 5); break;
                case 6: percent = percent + ((count - 1) * 10); break;
            }
        }
    }
    //GUIアップデート
    public void UpdateGUI()
    {
        //初めてのプレイヤー
        if (new_flag)
        {
            text_new.gameObject.SetActive(true);
            // Clearing here means the NEW badge appears on one refresh only.
            new_flag = false;
        }
        else
        {
            text_new.gameObject.SetActive(false);
        }

        //該当プレイヤーではないか
        if (count == 0)
        {
            // Unowned cards stay a black silhouette with the name and count hidden and the
            // background faded.
            image_chara.color = Color.black;
            image_frame.color = Color.black;
            text_name.text = "????";
            text_count.text = "";
            image_count.gameObject.SetActive(false);
            image_back.SetAlpha(0.4f);
            return;
        }

        image_chara.color = Color.white;
        image_frame.color = Color.white;
        text_name.text = image_chara.sprite.name;
        // For example, 3 copies with a bonus of 24 read "3枚（+24%）".
        text_count.text = count.ToString() + "枚（+" + percent + "%）";
        image_count.gameObject.SetActive(true);
        image_back.SetAlpha(1);
    }

    private int GetRarePercent()
    {
        int per = 0;
        switch (rare)
        {
            case 1: per = 5; break;
            case 2: per = 8; break;
            case 3: per = 10; break;
            case 4: per = 20; break;
            case 5: per = 50; break;
            case 6: per = 100; break;
        }

        return per;
    }

    public Sprite GetRare()
    {
        switch (rare)
        {
            case 1: return Resources.Load<Sprite>("Image/Card/rare_gray");
            case 2: return Resources.Load<Sprite>("Image/Card/rare_green");
            case 3: return Resources.Load<Sprite>("Image/Card/rare_blue");
            case 4: return Resources.Load<Sprite>("Image/Card/rare_purple");
            case 5: return Resources.Load<Sprite>("Image/Card/rare_red");
            case 6: return Resources.Load<Sprite>("Image/Card/rare_yellow");
            default: return null;
        }
    }

    public Sprite GetBack()
    {
        switch (rare)
        {
            case 1: return Resources.Load<Sprite>("Image/Card/gray");
            case 2: return Resources.Load<Sprite>("Image/Card/green");
            case 3: return Resources.Load<Sprite>("Image/Card/blue");
            case 4: return Resources.Load<Sprite>("Image/Card/purple");
            case 5: return Resources.Load<Sprite>("Image/Card/red");
            case 6: return Resources.Load<Sprite>("Image/Card/yellow");
            default: return null;
        }
    }

    public void Add(int val = 0)
    {
        if (val == 0)
        {
            // Only this single-step path sets the new flag and writes to the database: a count of
            // 1 after the increment inserts a record, and higher counts update it.
            count++;

            //初見だったらデータベースに追加する
            if (count <= 1)
            {
                //初見フラグ
                new_flag = true;
                SingletonMonoBehaviour<DataBaseManager>.Instance.AddEnemy(name, count);
            }
            else
            {
                SingletonMonoBehaviour<DataBaseManager>.Instance.UpdateEnemy(name, count);
            }
        }
        else
        {
            // A bulk amount changes the in-memory count only, with no database write and no new
            // flag.
            count += val;
        }

        // Only the bonus is recomputed, so UpdateGUI must be called separately to show the new
        // count.
        UpdateData();
    }

    //モンスター情報をタップしたときの演出
    public void OnOtherScale()
    {
        //カードとして見つけられていたら
        if (count != 0)
        {
            // Undiscovered cards ignore taps.
            SingletonMonoBehaviour<PlayManager>.Instance.OtherScale(this);
        }
    }
}
