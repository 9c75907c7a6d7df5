/*
 * Extension methods that give buttons visual feedback. SetEnable ties interactability to the
 * transparency of the button's children. Push plays a quick scale pulse. LevelUp combines Push,
 * the ImageExtension Spread ghost, a cached effect instance and a sound into one call.
 */
using DG.Tweening;
using PrefabsCache;
using UnityEngine;
using UnityEngine.UI;

public static class ButtonExtension
{
    /// <summary>
    /// Only direct children are dimmed. The button's own Image and any grandchildren keep their
    /// alpha, so nested icons or labels stay fully opaque when the button is disabled.
    /// </summary>
    public static void SetEnable(this Button btn, bool enable)
    {
        btn.interactable = enable;
        float alpha = 1f;
        if (!enable)
        {
            alpha = 0.5f;
        }

        foreach (Transform child in btn.transform)
        {
            if (child.GetComponent<Image>())
            {
                child.GetComponent<Image>().SetAlpha(alpha);
            }

            if (child.GetComponent<Text>())
            {
                Text child_txt = child.GetComponent<Text>();
                child_txt.color = new Color(child_txt.color.r, child_txt.color.g, child_txt.color.b, alpha);
            }
        }
    }

    public static void LevelUp(this Button btn)
    {
        PrefabsCacheExtensions.GetInstance(Prefab.Energy15, btn.transform.position, 3f);
        AudioManager.Instance.PlaySE("se_levelup");
        btn.Push(1.1f);
        // Spread is called on the button's own Image without a check, so LevelUp needs an Image on
        // the button itself.
        btn.GetComponent<Image>().Spread(1.8f, 0.5f);
    }

    public static void Push(this Button btn, float scale = 1.1f)
    {
        // Scale is forced to one before the pulse and again when it completes. Each pulse
        // therefore starts from one even if an earlier pulse left the button enlarged. The two 0.1
        // s yoyo loops bring it back after 0.2 s.
        btn.transform.localScale = Vector2.one;
        btn.transform.DOScale(scale, 0.1f).SetLoops(2, LoopType.Yoyo).OnComplete(() => { btn.transform.localScale = Vector2.one; });
    }
}
