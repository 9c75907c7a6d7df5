// Stand-in for Unity's plain components (Unity engine): Camera, Collider2D, Rigidbody, TrailRenderer, CanvasGroup, Canvas, AudioSource; HideInInspector.
using System;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5;

		public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

		// Orthographic: the view is 2*size high and as wide as the screen's aspect; z is the distance from the camera.
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			var p = transform.position;
			float h = 2 * orthographicSize, w = h * Screen.width / Screen.height;
			return new Vector3(p.x + (v.x - 0.5f) * w, p.y + (v.y - 0.5f) * h, p.z + v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
	}

	// A trigger; size is its reach in world units (see Engine's contacts).
	public class Collider2D : Behaviour
	{
		public float size { get; set; }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public Quaternion inertiaTensorRotation { get; set; }
		public Vector3 inertiaTensor { get; set; }
		public bool isKinematic { get; set; }
	}

	public class TrailRenderer : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1;
	}

	public class Canvas : Behaviour { }

	// Plays nothing; keeps what was asked.
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = clip != null;
		public void Stop() => isPlaying = false;
		public void PlayOneShot(AudioClip c) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
}
