// Stand-in for UnityEngine.GameObject, Component and Behaviour (Unity engine): activation, components, tags, finding.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool assetRoot, dying;
		RectTransform _transform;
		bool _active = true;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			_transform = new RectTransform { go = this };
			components.Add(_transform);
			Engine.all.Add(this);
		}

		// The copy made by Instantiate: same name, tag, activity and component field values, not yet in the scene.
		internal GameObject(GameObject src, Dictionary<object, object> map)
		{
			name = src.name;
			tag = src.tag;
			_active = src._active;
			map[src] = this;
			foreach (var c in src.components)
			{
				var cc = (Component)c.RawCopy();
				Cloner.KeepUnserialized(cc);
				cc.ResetCopy(this);
				components.Add(cc);
				if (cc is Collider2D collider) Engine.colliders.Add(collider);
				map[c] = cc;
				if (cc is RectTransform rt) _transform = rt;
			}
		}

		public Transform transform => _transform;
		public GameObject gameObject => this;
		public string tag { get; set; } = "Untagged";
		public bool activeSelf => _active;
		public bool activeInHierarchy => _active && !destroyed && (_transform.parentT == null ? !assetRoot : _transform.parentT.gameObject.activeInHierarchy);
		internal bool IsAsset => _transform.parentT == null ? assetRoot : _transform.parentT.gameObject.IsAsset;
		internal bool Live => activeInHierarchy && !dying;

		public void SetActive(bool value)
		{
			if (_active == value || destroyed) return;
			_active = value;
			Engine.Refresh(this);
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform) || type == typeof(RectTransform)) return _transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (c is Collider2D collider) Engine.colliders.Add(collider);
			if (c is MonoBehaviour b) Engine.Refresh(b);
			return c;
		}

		public static GameObject Find(string name) => Engine.all.FirstOrDefault(g => g.activeInHierarchy && g.name == name);

		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.all.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		public override string name { get => go?.name; set { if (go != null) go.name = value; } }
		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);

		internal virtual void ResetCopy(GameObject owner) { go = owner; destroyed = false; }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get => _enabled;
			set { if (_enabled == value) return; _enabled = value; if (this is MonoBehaviour b) Engine.Refresh(b); }
		}
	}
}
