// Stand-in for the DOTween UI module (DOTween plug-in): DOFade of Graphics (Image, Text, TextMeshProUGUI), CanvasGroup and Outline.
using DG.Tweening.Plugins;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensionsUI
	{
		public static Tweener DOFade(this Graphic g, float endValue, float duration)
		{
			return DOTween.Add(ValueTweener.Of(() => g.color.a, a => { Color c = g.color; c.a = a; g.color = c; }, endValue, duration), g);
		}

		public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
		{
			return DOTween.Add(ValueTweener.Of(() => g.alpha, a => g.alpha = a, endValue, duration), g);
		}

		public static Tweener DOFade(this Outline o, float endValue, float duration)
		{
			return DOTween.Add(ValueTweener.Of(() => o.effectColor.a, a => { Color c = o.effectColor; c.a = a; o.effectColor = c; }, endValue, duration), o);
		}
	}
}
