/*
 * Floating-label effects and a compact number formatter for TextMeshPro text. Each of the three
 * animations applies an optional font size and the color, then runs overlapping DOTween move,
 * scale and fade tweens that end fully transparent. SetText uses the same four-digit unit table as
 * TextExtension but renders the fraction digit and the unit smaller through rich-text size tags.
 */
using DG.Tweening;
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class TextMeshProUGUIExtension
{
    /// <summary>
    /// A font_size of 0 keeps the current size. The default color is new Color(), transparent
    /// black, and it is assigned directly, so the text stays invisible unless a color is passed.
    /// </summary>
    public static void MoveUp(this TextMeshProUGUI txt, Color color = new Color(), int font_size = 0, float move = 0.5f)
    {
        if (font_size != 0)
        {
            txt.fontSize = font_size;
        }
        txt.color = color;
        // The text rises by move world units over 0.8 s while a 0.2 s pop to 1.3 and back plays.
        // The fade runs from 0.5 s to 0.8 s, so it ends with the rise.
        txt.transform.DOMoveY(move, 0.8f).SetRelative();
        txt.transform.DOScale(1.3f, 0.1f).SetLoops(2, LoopType.Yoyo);
        txt.DOFade(0, 0.3f).SetDelay(0.5f);
    }

    public static void ScaleUp(this TextMeshProUGUI txt, Color color = new Color(), int font_size = 0, float move = 0.5f)
    {
        if (font_size != 0)
        {
            txt.fontSize = font_size;
        }
        txt.color = color;
        // Scale grows from 1 to 1.2 over 0.8 s, while the fade runs from 0.5 s to 0.8 s.
        txt.transform.DOScaleFromTo(1f, 1.2f, 0.8f);
        txt.DOFade(0, 0.3f).SetDelay(0.5f);
    }

    public static void MoveJump(this TextMeshProUGUI txt, Color color = new Color(), int font_size = 0, float move = 0.5f)
    {
        if (font_size != 0)
        {
            txt.fontSize = font_size;
        }
        txt.color = color;
        // One relative jump 0.5 units left with height 1 over 0.7 s, while the text shrinks from 2
        // to 1. The fade from 0.4 s to 0.7 s finishes with it.
        txt.transform.DOJump(new UnityEngine.Vector2(-0.5f, 0), 1f, 1, 0.7f).SetRelative();
        txt.transform.DOScaleFromTo(2f, 1f, 0.7f);
        txt.DOFade(0, 0.3f).SetDelay(0.4f);
    }

    public static void SetText(this TextMeshProUGUI txt, BigInteger val, int font_size, string before= "")
    {
        string val_str = "";
        string all_str = "";
        // Set before formatting because the size tags below are derived from fontSize.
        txt.fontSize = font_size;
        if (val < 10*1000)
        {
            val_str = val.ToString("");
            txt.text = before + val_str;
            return;
        }

        all_str = val.ToString();
        string num = " 万億兆京垓杼穣溝澗正載極恒阿那不無矜伽最摩婆多界普禰弥毘僧薩贍盛素訶薄擔称持異顛末伺周高妙泥理動蒲魯達陀懺調離勃怛鉢尸翳諦偈歩計細睥謎娑契母野羯迷者駄烏演尽出我畔青鉢頭祇趣至転量辺等可数思説";
        int val_num = all_str.Length - 1;
        int cut_num = (all_str.Length - 1) % 4 + 1;
        val_str = all_str.Substring(0, cut_num);
        // Only a single leading digit gets one smaller decimal digit; two to four leading digits
        // show no fraction. E.g. at font size 40, 12345 gives "1." followed by "2" and the unit at
        // index 1, both inside size-30 tags. 123456 gives "12" and the unit only.
        if (cut_num <= 1)
        {
            val_str += "." + "<size=" + txt.fontSize * 3 / 4 + ">" + all_str.Substring(cut_num, 1) + "</size>";
        }

        if (val_num / 4 >= num.Length)
        {
            val_str = "∞";
            txt.text = val_str;
            return;
        }
        val_str += "<size=" + txt.fontSize * 3 / 4 + ">" + num.Substring(val_num / 4, 1) + "</size>";
        txt.text = before + val_str;
    }
}
