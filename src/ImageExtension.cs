/*
 * Image effects built on DOTween. The two Spread variants copy the image's sprite into a temporary
 * sibling that grows and fades, then destroy it when the tween ends. The other helpers set or
 * tween only the alpha channel and keep the RGB.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public static class ImageExtension
{
    public static void Spread(this Image img, float scale = 1.8f, float del_time = 0.5f)
    {
        // The ghost is a sibling under the same parent and is added as the last child. It
        // therefore draws over the source in a UI canvas and uses the parent's space rather than
        // the source's own scale.
        GameObject spread_obj = new GameObject("Spread");
        spread_obj.transform.SetParent(img.transform.parent.transform, false);
        RectTransform spread_rect = spread_obj.AddComponent<RectTransform>();
        RectTransform img_rect = img.GetComponent<RectTransform>();
        // World position, size and rotation are copied, but only the sprite is taken from the
        // Image. The ghost therefore uses the default white color rather than the source's tint.
        spread_rect.position = img_rect.position;
        spread_rect.sizeDelta = img_rect.sizeDelta;
        spread_rect.rotation = img_rect.rotation;
        Image spread_img = spread_obj.AddComponent<Image>();
        spread_img.sprite = img.GetComponent<Image>().sprite;
        spread_obj.transform.DOScale(scale, del_time);
        spread_img.DOFade(0, del_time);
        // Turned off so the fading ghost does not block clicks on whatever lies beneath it.
        spread_img.raycastTarget = false;
        // Destruction is timed to the tween length, so the ghost is removed as it reaches full
        // scale and zero alpha.
        GameObject.Destroy(spread_obj, del_time);
    }

    public static void SpreadPivot0(this Image img, float scale = 1.2f, float del_time = 0.3f)
    {
        GameObject spread_obj = new GameObject("SpreadXY");
        spread_obj.transform.SetParent(img.transform.parent.transform, false);
        RectTransform spread_rect = spread_obj.AddComponent<RectTransform>();
        RectTransform img_rect = img.GetComponent<RectTransform>();
        // Local position is raised by half the source height, e.g. a 100-unit-high image at local
        // y 0 yields a ghost at y 50. Unlike Spread, this variant does not copy rotation.
        spread_rect.localPosition = new Vector2(img_rect.localPosition.x, img_rect.localPosition.y + img_rect.sizeDelta.y / 2);
        spread_rect.sizeDelta = img_rect.sizeDelta;
        Image spread_img = spread_obj.AddComponent<Image>();
        spread_img.sprite = img.GetComponent<Image>().sprite;
        spread_obj.transform.DOScale(scale, del_time);
        spread_img.DOFade(0, del_time);
        spread_img.raycastTarget = false;
        GameObject.Destroy(spread_obj, del_time);
    }

    public static void DoFadeFromTo(this Image img, float from, float to, float time)
    {
        // Snapping alpha to from first makes the fade start at a known value even if an earlier
        // fade left it elsewhere.
        img.color = new Color(img.color.r, img.color.g, img.color.b, from);
        img.DOFade(to, time);
    }

    public static void SetAlpha(this Image img, float a)
    {
        img.color = new Color(img.color.r, img.color.g, img.color.b, a);
    }
}
