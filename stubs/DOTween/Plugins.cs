// Stand-in for DG.Tweening.Plugins (DOTween plug-in): how each kind of tween moves its value.
using System;
using UnityEngine;

namespace DG.Tweening.Plugins
{
	// A value read by a getter at the start and written through a setter every frame.
	public sealed class ValueTweener<T> : Tweener
	{
		readonly Func<T> get;
		readonly Action<T> set;
		readonly Func<T, T, float, T> lerp;
		readonly Func<T, T, T> add;
		readonly T end;
		T from, to;

		internal ValueTweener(Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
		{
			this.get = get;
			this.set = set;
			this.end = end;
			this.duration = duration;
			this.lerp = lerp;
			this.add = add;
		}

		internal override void Setup()
		{
			from = get();
			to = relative ? add(from, end) : end;
		}

		internal override void Apply(float p)
		{
			set(lerp(from, to, p));
		}
	}

	internal static class ValueTweener
	{
		internal static ValueTweener<float> Of(Func<float> get, Action<float> set, float end, float duration)
		{
			return new ValueTweener<float>(get, set, end, duration, (a, b, p) => a + (b - a) * p, (a, b) => a + b);
		}

		internal static ValueTweener<Vector2> Of(Func<Vector2> get, Action<Vector2> set, Vector2 end, float duration)
		{
			return new ValueTweener<Vector2>(get, set, end, duration, (a, b, p) => a + (b - a) * p, (a, b) => a + b);
		}

		internal static ValueTweener<Vector3> Of(Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
		{
			return new ValueTweener<Vector3>(get, set, end, duration, (a, b, p) => a + (b - a) * p, (a, b) => a + b);
		}
	}

	// Euler rotation of transform.rotation; Fast takes the short way to an absolute end.
	public sealed class RotateTweener : Tweener
	{
		readonly Transform transform;
		readonly Vector3 end;
		readonly RotateMode mode;
		Vector3 from, delta;

		internal RotateTweener(Transform transform, Vector3 end, float duration, RotateMode mode)
		{
			this.transform = transform;
			this.end = end;
			this.duration = duration;
			this.mode = mode;
		}

		internal override void Setup()
		{
			from = transform.rotation.eulerAngles;
			delta = relative ? end : end - from;
			if (!relative && mode == RotateMode.Fast)
			{
				delta = new Vector3(Shortest(delta.x), Shortest(delta.y), Shortest(delta.z));
			}
		}

		static float Shortest(float angle)
		{
			angle %= 360f;
			return angle > 180f ? angle - 360f : angle < -180f ? angle + 360f : angle;
		}

		internal override void Apply(float p)
		{
			transform.rotation = Quaternion.Euler(from + delta * p);
		}
	}

	// World position moving straight to the end while hopping numJumps arcs of height power.
	public sealed class JumpTweener : Tweener
	{
		readonly Transform transform;
		readonly Vector3 end;
		readonly float power;
		readonly int jumps;
		Vector3 from, to;

		internal JumpTweener(Transform transform, Vector3 end, float power, int jumps, float duration)
		{
			this.transform = transform;
			this.end = end;
			this.power = power;
			this.jumps = Math.Max(1, jumps);
			this.duration = duration;
		}

		internal override void Setup()
		{
			from = transform.position;
			to = relative ? from + end : end;
		}

		internal override void Apply(float p)
		{
			Vector3 pos = from + (to - from) * p;
			float f = p * jumps - (float)Math.Floor(p * jumps);
			pos.y += power * 4f * f * (1f - f);
			transform.position = pos;
		}
	}

	// World position through the waypoints at an even speed (curved paths are walked as straight lines).
	public sealed class PathTweener : Tweener
	{
		readonly Transform transform;
		readonly Vector3[] waypoints;
		Vector3[] points;
		float[] lengths;

		internal PathTweener(Transform transform, Vector3[] waypoints, float duration)
		{
			this.transform = transform;
			this.waypoints = waypoints;
			this.duration = duration;
		}

		internal override void Setup()
		{
			points = new Vector3[waypoints.Length + 1];
			lengths = new float[points.Length];
			points[0] = transform.position;
			for (int i = 0; i < waypoints.Length; i++)
			{
				points[i + 1] = relative ? points[0] + waypoints[i] : waypoints[i];
				Vector3 d = points[i + 1] - points[i];
				lengths[i + 1] = lengths[i] + (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
			}
		}

		internal override void Apply(float p)
		{
			float dist = p * lengths[lengths.Length - 1];
			int i = 0;
			while (i < points.Length - 2 && lengths[i + 1] < dist)
			{
				i++;
			}
			if (points.Length == 1)
			{
				transform.position = points[0];
				return;
			}
			float seg = lengths[i + 1] - lengths[i];
			float local = seg > 0f ? Math.Min(1f, (dist - lengths[i]) / seg) : 1f;
			transform.position = points[i] + (points[i + 1] - points[i]) * local;
		}
	}

	// Local position jumping to random offsets (vibrato a second, fading out) and back to the start at the end.
	public sealed class ShakeTweener : Tweener
	{
		/// <summary>
		/// The fixed seed makes every run shake in the same directions; DOTween draws from
		/// UnityEngine.Random, so its shakes differ between runs.
		/// </summary>
		static readonly System.Random random = new System.Random(1);
		readonly Transform transform;
		readonly float strength;
		readonly int vibrato;
		readonly bool fadeOut;
		Vector3 from, offset;
		int shake = -1;

		internal ShakeTweener(Transform transform, float duration, float strength, int vibrato, bool fadeOut)
		{
			this.transform = transform;
			this.duration = duration;
			this.strength = strength;
			this.vibrato = vibrato;
			this.fadeOut = fadeOut;
		}

		internal override void Setup()
		{
			from = transform.localPosition;
		}

		internal override void Apply(float p)
		{
			if (p >= 1f)
			{
				transform.localPosition = from;
				return;
			}
			int n = (int)(p * duration * vibrato);
			if (n != shake)
			{
				shake = n;
				double angle = random.NextDouble() * 2 * Math.PI;
				float s = strength * (fadeOut ? 1f - p : 1f);
				offset = new Vector3((float)Math.Cos(angle) * s, (float)Math.Sin(angle) * s, 0f);
			}
			transform.localPosition = from + offset;
		}
	}
}
