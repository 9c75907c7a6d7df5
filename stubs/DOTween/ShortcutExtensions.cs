// Stand-in for DG.Tweening.ShortcutExtensions (DOTween plug-in): the DO... tweens of a Transform.
using DG.Tweening.Plugins;
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		static Tweener Add(Transform t, Tweener tween)
		{
			return DOTween.Add(tween, t);
		}

		public static Tweener DOScale(this Transform t, float endValue, float duration)
		{
			return t.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
		{
			return Add(t, ValueTweener.Of(() => t.localScale, v => t.localScale = v, endValue, duration));
		}

		public static Tweener DOScaleX(this Transform t, float endValue, float duration)
		{
			return Add(t, ValueTweener.Of(() => t.localScale.x, x => { Vector3 s = t.localScale; s.x = x; t.localScale = s; }, endValue, duration));
		}

		public static Tweener DOScaleY(this Transform t, float endValue, float duration)
		{
			return Add(t, ValueTweener.Of(() => t.localScale.y, y => { Vector3 s = t.localScale; s.y = y; t.localScale = s; }, endValue, duration));
		}

		public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
		{
			return Add(t, ValueTweener.Of(() => t.position, v => t.position = v, endValue, duration));
		}

		public static Tweener DOMoveX(this Transform t, float endValue, float duration)
		{
			return Add(t, ValueTweener.Of(() => t.position.x, x => { Vector3 p = t.position; p.x = x; t.position = p; }, endValue, duration));
		}

		public static Tweener DOMoveY(this Transform t, float endValue, float duration)
		{
			return Add(t, ValueTweener.Of(() => t.position.y, y => { Vector3 p = t.position; p.y = y; t.position = p; }, endValue, duration));
		}

		public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
		{
			return Add(t, ValueTweener.Of(() => t.localPosition.x, x => { Vector3 p = t.localPosition; p.x = x; t.localPosition = p; }, endValue, duration));
		}

		public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
		{
			return Add(t, ValueTweener.Of(() => t.localPosition.y, y => { Vector3 p = t.localPosition; p.y = y; t.localPosition = p; }, endValue, duration));
		}

		public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Add(t, new RotateTweener(t, endValue, duration, mode));
		}

		public static Sequence DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration)
		{
			var s = new Sequence();
			s.Insert(0f, new JumpTweener(t, endValue, jumpPower, numJumps, duration));
			return DOTween.Add(s, t);
		}

		/// <summary>
		/// pathType, pathMode and resolution are ignored in this stub, so a CatmullRom path moves
		/// in straight lines between the waypoints, whereas DOTween curves through them.
		/// </summary>
		public static Tweener DOPath(this Transform t, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10)
		{
			return Add(t, new PathTweener(t, path, duration));
		}

		/// <summary>
		/// randomness and snapping are not passed on in this stub; DOTween uses randomness to limit
		/// how far each shake direction turns and snapping to round positions to whole numbers.
		/// </summary>
		public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			return Add(t, new ShakeTweener(t, duration, strength, vibrato, fadeOut));
		}
	}
}
