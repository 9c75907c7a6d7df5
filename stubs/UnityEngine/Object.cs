// Stand-in for UnityEngine.Object (Unity engine): null semantics of destroyed objects, Instantiate, Destroy, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string _name = "";

		public virtual string name { get => _name; set => _name = value; }

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => $"{name} ({GetType().FullName})";

		internal Object RawCopy() => (Object)MemberwiseClone();

		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Copy(original, null, false);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Copy(original, parent, false);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Copy(original, parent, worldPositionStays);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, position, rotation, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
			=> (T)Cloner.Copy(original, parent, false, (position, rotation));

		public static void Destroy(Object obj) => Destroy(obj, 0);
		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj)) Engine.destroys.Add((obj, Engine.time + Math.Max(0, t)));
		}
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object target) { }

		public static Object FindObjectOfType(Type type)
		{
			foreach (var go in Engine.all)
				if (go.activeInHierarchy)
					foreach (var c in go.components)
						if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
	}

	// Instantiate's deep copy: GameObject hierarchies with components; references into the copied hierarchy re-pointed.
	static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		public static Object Copy(Object original, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? place = null)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				var plain = original.RawCopy();
				plain.destroyed = false;
				plain.name = original.name + "(Clone)";
				return plain;
			}
			var map = new Dictionary<object, object>();
			var copies = new List<GameObject>();
			var root = CopyTree(srcGo, map, copies);
			root.name = srcGo.name + "(Clone)";
			foreach (var go in copies)
				foreach (var c in go.components)
					if (!(c is Transform)) Repoint(c, map);
			Engine.all.AddRange(copies);
			var t = root.transform;
			if (place.HasValue) { t.localPosition = place.Value.pos; t.localRotation = place.Value.rot; }
			else if (parent == null || worldStays) { t.localPosition = srcGo.transform.position; t.localRotation = srcGo.transform.rotation; }
			if (parent != null) t.Attach(parent, place.HasValue || worldStays);
			Engine.Refresh(root);
			return original is GameObject ? (Object)root : (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<GameObject> copies)
		{
			var go = new GameObject(src, map);
			copies.Add(go);
			foreach (Transform child in src.transform.children.ToArray())
			{
				var cg = CopyTree(child.gameObject, map, copies);
				cg.transform.parentT = go.transform;
				go.transform.children.Add(cg.transform);
			}
			return go;
		}

		// A script's copy gets only its serialized fields from the original, as in Unity; the others keep what the
		// script's own field initializers give them (e.g. a new list per copy).
		internal static void KeepUnserialized(Component copy)
		{
			var type = copy.GetType();
			if (type.Assembly == typeof(Object).Assembly) return;
			Component fresh = null;
			foreach (var f in Fields(type))
				if (!(f.IsPublic && !f.IsNotSerialized && !f.IsInitOnly && Serializable(f.FieldType)))
					f.SetValue(copy, f.GetValue(fresh ?? (fresh = (Component)Activator.CreateInstance(type, true))));
		}

		static bool Serializable(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
			|| t.IsValueType && t.Namespace == "UnityEngine"
			|| t.IsArray && Serializable(t.GetElementType())
			|| t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0])
			|| !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");

		static FieldInfo[] Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out var f)) return f;
			var list = new List<FieldInfo>();
			for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != null; t = t.BaseType)
				list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			return fieldCache[type] = list.ToArray();
		}

		static void Repoint(Component c, Dictionary<object, object> map)
		{
			foreach (var f in Fields(c.GetType()))
			{
				object v = f.GetValue(c), nv = Remap(v, f.FieldType, map);
				if (!ReferenceEquals(v, nv)) f.SetValue(c, nv);
			}
		}

		static object Remap(object v, Type fieldType, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var copy) ? copy : v;
			if (v is Array arr && !arr.GetType().GetElementType().IsPrimitive && arr.Rank == 1)
			{
				var na = (Array)arr.Clone();
				for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), null, map), i);
				return na;
			}
			if (v is Array prim) return prim.Clone();
			var vt = v.GetType();
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(vt);
				foreach (var e in (IList)v) nl.Add(Remap(e, null, map));
				return nl;
			}
			return v;
		}
	}
}
