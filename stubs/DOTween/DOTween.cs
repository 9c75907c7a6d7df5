// Stand-in for DG.Tweening.DOTween and DOVirtual (DOTween plug-in): keeps the live tweens and advances them every frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		static readonly List<Tween> tweens = new List<Tween>();

		static DOTween()
		{
			Engine.TweenUpdate += Update;
			Engine.OnReset += tweens.Clear;
		}

		internal static T Add<T>(T tween, UnityEngine.Object target) where T : Tween
		{
			tween.target = target;
			tweens.Add(tween);
			return tween;
		}

		// Tweens started by callbacks during this update also move this frame.
		static void Update()
		{
			float dt = Time.deltaTime;
			for (int i = 0; i < tweens.Count; i++)
			{
				Tween tween = tweens[i];
				try
				{
					tween.Step(dt);
				}
				catch (Exception e)
				{
					tween.active = false;
					Console.Error.WriteLine("DOTween: tween stopped by " + e);
				}
			}
			tweens.RemoveAll(t => !t.active);
		}

		public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
		{
			return Add(ValueTweener.Of(() => getter(), v => setter(v), endValue, duration), null);
		}
	}

	public static class DOVirtual
	{
		/// <summary>
		/// ignoreTimeScale is ignored in this stub, so the delay counts scaled Time.deltaTime,
		/// whereas DOTween runs such a call on unscaled time when it is true.
		/// </summary>
		public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
		{
			var tween = new Sequence { delay = delay, onComplete = callback };
			return DOTween.Add(tween, null);
		}
	}
}

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
}
