// Stand-in for DG.Tweening.Tween, Tweener and Sequence (DOTween plug-in): animations played on the simulated frame loop.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease { Linear, InBack, InOutBack, InOutCubic, InQuad, InQuart, OutBack }
	public enum LoopType { Restart, Yoyo }
	public enum PathType { Linear, CatmullRom }
	public enum PathMode { Full3D }
	public enum RotateMode { Fast, FastBeyond360 }

	public abstract class Tween
	{
		const float Eps = 1e-4f;
		internal UnityEngine.Object target;
		internal float duration, delay;
		internal int loops = 1;
		internal LoopType loopType;
		internal bool relative;
		internal TweenCallback onComplete;
		internal bool active = true;
		bool started;
		float waited, elapsed;

		// Reads the start values (when the tween starts playing, after its delay).
		internal abstract void Setup();
		// Shows the position p (0..1) within one loop. Eases are all linear here.
		internal abstract void Apply(float p);

		internal virtual void SetRelative(bool isRelative)
		{
			relative = isRelative;
		}

		internal float TotalTime => loops < 0 ? float.PositiveInfinity : loops * duration;

		bool TargetGone => (object)target != null && target == null;

		float Position(float time)
		{
			if (duration <= 0f)
			{
				return 1f;
			}
			int loop = (int)(time / duration);
			float p = time / duration - loop;
			return loopType == LoopType.Yoyo && loop % 2 == 1 ? 1f - p : p;
		}

		float EndPosition => loops > 0 && loopType == LoopType.Yoyo && loops % 2 == 0 ? 0f : 1f;

		void Start()
		{
			started = true;
			Setup();
		}

		// One frame of dt seconds, from the DOTween update.
		internal void Step(float dt)
		{
			if (!active)
			{
				return;
			}
			if (TargetGone)
			{
				active = false;
				return;
			}
			if (!started)
			{
				waited += dt;
				if (waited < delay - Eps)
				{
					return;
				}
				dt = Math.Max(0f, waited - delay);
				Start();
			}
			elapsed += dt;
			if (elapsed >= TotalTime - Eps)
			{
				Finish();
			}
			else
			{
				Apply(Position(elapsed));
			}
		}

		// A child of a sequence: show the state at time (seconds from its own start).
		internal void Goto(float time)
		{
			if (time < 0f)
			{
				return;
			}
			if (!started)
			{
				Start();
			}
			Apply(time >= TotalTime - Eps ? EndPosition : Position(time));
		}

		void Finish()
		{
			Apply(EndPosition);
			active = false;
			onComplete?.Invoke();
		}

		internal void CompleteNow()
		{
			if (!active || TargetGone)
			{
				active = false;
				return;
			}
			if (!started)
			{
				Start();
			}
			Finish();
		}

		internal void KillNow(bool complete)
		{
			if (complete)
			{
				CompleteNow();
			}
			active = false;
		}
	}

	// Kill and Complete are extensions, as in DOTween, so a tween field that is still null is passed over.
	public static class TweenExtensions
	{
		public static void Complete(this Tween t)
		{
			t?.CompleteNow();
		}

		public static void Kill(this Tween t, bool complete = false)
		{
			t?.KillNow(complete);
		}
	}

	public abstract class Tweener : Tween
	{
	}

	public sealed class Sequence : Tween
	{
		readonly List<KeyValuePair<float, Tween>> children = new List<KeyValuePair<float, Tween>>();

		internal void Insert(float at, Tween child)
		{
			children.Add(new KeyValuePair<float, Tween>(at, child));
			duration = Math.Max(duration, at + child.TotalTime);
		}

		internal void AddInterval(float interval)
		{
			duration += interval;
		}

		internal override void SetRelative(bool isRelative)
		{
			base.SetRelative(isRelative);
			foreach (var child in children)
			{
				child.Value.SetRelative(isRelative);
			}
		}

		internal override void Setup()
		{
		}

		internal override void Apply(float p)
		{
			foreach (var child in children)
			{
				child.Value.Goto(p * duration - child.Key);
			}
		}
	}
}
