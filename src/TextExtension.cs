/*
 * Text helpers for UI labels. The two BigInteger formatters split the decimal digits into groups
 * of four and append a unit character from a table, one per power of 10,000. They fall back to ∞
 * when the value outruns the table. ScaleUp, SetTextScale and SetScale are DOTween pop and fade
 * effects for the same labels.
 */
using DG.Tweening;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

public static class TextExtension
{
    public static void SetText(this Text txt, BigInteger val, string before = "", string after = "")
    {
        string val_str = "";
        string all_str = "";
        // Values under 10,000, negatives included, are written in full with no unit.
        if (val < 10 * 1000)
        {
            val_str = val.ToString("0");
            txt.text = before + val_str + after;
            return;
        }

        all_str = val.ToString();
        // Index k holds the unit for 10,000^k. Index 0 is a blank because values below 10,000
        // never get a unit.
        string num = " 万億兆京垓杼穣溝澗正載極恒阿那不無矜伽最摩婆多界普禰弥毘僧薩贍盛素訶薄擔称持異顛末伺周高妙泥理動蒲魯達陀懺調離勃怛鉢尸翳諦偈歩計細睥謎娑契母野羯迷者駄烏演尽出我畔青鉢頭祇趣至転量辺等可数思説";
        int val_num = all_str.Length - 1;
        // cut_num is the number of digits in the highest group, from 1 to 4. E.g. 123456 has 6
        // digits, so val_num is 5 and cut_num is 2. That gives "12" + ".34" and unit index 5/4 =
        // 1.
        int cut_num = (all_str.Length - 1) % 4 + 1;
        val_str = all_str.Substring(0, cut_num);
        // The substring always fits because the digits after the leading group are a positive
        // multiple of four. The two decimals are truncated, not rounded.
        val_str += "." + all_str.Substring(cut_num, 2);

        // A value that would need a unit past the end of the table shows ∞, still wrapped in
        // before and after.
        if (val_num / 4 >= num.Length)
        {
            val_str = "∞";
            txt.text = before + val_str + after;
            return;
        }

        val_str += num.Substring(val_num / 4, 1);
        txt.text = before + val_str + after;
    }
    /// <summary>
    /// Unlike SetText, this writes every digit and inserts a unit at each four-digit boundary,
    /// keeping at most five units. E.g. 123456789 yields "1", unit 2, "2345", unit 1, "6789". The
    /// blank at index 0 ends the loop at the last digit.
    /// </summary>
    public static void SetTextGold(this Text txt, BigInteger val)
    {
        string val_str = "";
        string all_str = "";
        if (val < 10 * 1000)
        {
            val_str = val.ToString("0");
            txt.text = val_str;
            return;
        }

        all_str = val.ToString();
        string num = " 万億兆京垓杼穣溝澗正載極恒阿那不無矜伽最摩婆多界普禰弥毘僧薩贍盛素訶薄擔称持異顛末伺周高妙泥理動蒲魯達陀懺調離勃怛鉢尸翳諦偈歩計細睥謎娑契母野羯迷者駄烏演尽出我畔青鉢頭祇趣至転量辺等可数思説";
        int num_i = 0;
        int num_width = 0;

        for (int i = 0; i < all_str.Length; i++)
        {
            val_str += all_str[i];
            num_width = all_str.Length - i - 1;

            // Only the first pass can reach this, since num_width shrinks as i grows.
            if (num_width / 4 >= num.Length)
            {
                val_str = "∞";
                txt.text = val_str;
                return;
            }

            if (num_width % 4 == 0)
            {
                if (num[num_width / 4] == ' ')
                {
                    break;
                }
                val_str += num[num_width / 4];
                num_i++;
                // After the fifth unit the loop stops, so the lower digits of very large values
                // are dropped.
                if (num_i >= 5)
                {
                    break;
                }
            }
        }
        txt.text = val_str;
    }
    /// <summary>
    /// The alpha of the text and of any Outline is reset to 1 first, so a rerun is visible.
    /// SetRelative adds scale to the current size over the first half of time, and both fades run
    /// in the second half. After time, the text is cleared and the scale is reset so the label can
    /// be reused.
    /// </summary>
    public static void ScaleUp(this Text txt, float scale = 1.2f, float time = 1f)
    {
        txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, 1f);
        Outline outline = null;
        if (txt.GetComponent<Outline>())
        {
            outline = txt.GetComponent<Outline>();
            outline.effectColor = new Color(outline.effectColor.r, outline.effectColor.g, outline.effectColor.b, 1f);
        }
        txt.transform.DOScale(scale, time / 2f).SetRelative();
        txt.DOFade(0, time / 2f).SetDelay(time / 2f);
        if (outline != null)
        {
            outline.DOFade(0, time / 2f).SetDelay(time / 2f);
        }
        DOVirtual.DelayedCall(time, () =>
        {
            txt.text = "";
        });
        DOVirtual.DelayedCall(time, () =>
        {
            txt.transform.localScale = UnityEngine.Vector2.one;
        });
    }

    /// <summary>
    /// With the default scale of 0, the label shrinks to nothing and then grows back to 1, each leg
    /// taking time.
    /// </summary>
    public static void SetTextScale(this Text txt, string str = "", float scale = 0, float time = 0.2f)
    {
        txt.text = str;
        txt.SetScale(scale, time);
    }

    /// <summary>
    /// The second tween always returns to scale 1, not to the scale held before the call.
    /// </summary>
    public static void SetScale(this Text txt, float scale = 1.1f, float time = 0.2f)
    {
        txt.transform.DOScale(scale, time).OnComplete(() =>
        {
            txt.transform.DOScale(1f, time);
        });
    }
}
