// The start's console, the Unity player's part: boots the scene, then runs the commands wait, call, set, touch, show and quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public static class Player
{
	const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	/// <summary>True once quit has run (the user left).</summary>
	public static bool Finished { get; private set; }

	/// <summary>Loads the game as the Unity player does: paths, prefabs, then the scene, whose Awakes run at once.
	/// Starts from a clean engine, so it can run again in the same process.</summary>
	public static void Boot(string saveFolder)
	{
		Engine.Reset();
		Finished = false;
		TouchEvents.Pending = null;
		string src = FindSource();
		Directory.CreateDirectory(saveFolder);
		Engine.PersistentDataPath = Path.GetFullPath(saveFolder);
		Engine.StreamingAssetsPath = Path.Combine(src, "StreamingAssets");
		Engine.ResourcesRoot = Path.Combine(src, "Resources");
		Scene.RegisterPrefabs();
		Scene.Build().SetActive(true);
	}

	// The game's src/ folder, found above the program or the current directory.
	static string FindSource()
	{
		foreach (var start in new[] { AppDomain.CurrentDomain.BaseDirectory, Environment.CurrentDirectory })
			for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				if (Directory.Exists(Path.Combine(dir.FullName, "src", "StreamingAssets")))
					return Path.Combine(dir.FullName, "src");
		throw new DirectoryNotFoundException("src/StreamingAssets not found above " + AppDomain.CurrentDomain.BaseDirectory);
	}

	/// <summary>Runs one command line and returns what it printed (the game's output included).
	/// An error is printed with its exception; it does not stop the caller.</summary>
	public static string Execute(string commandLine)
	{
		var output = new StringWriter();
		TextWriter stdout = Console.Out, stderr = Console.Error;
		Console.SetOut(output);
		Console.SetError(output);
		try { Run(commandLine.Trim()); }
		catch (TargetInvocationException e) { output.WriteLine("error: " + e.InnerException); }
		catch (Exception e) { output.WriteLine("error: " + e.GetType().Name + ": " + e.Message); }
		finally { Console.SetOut(stdout); Console.SetError(stderr); }
		return output.ToString();
	}

	static void Run(string line)
	{
		if (line == "" || line.StartsWith("#")) return;
		string[] words = line.Split(new[] { ' ' }, 2);
		string rest = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
			case "wait": Engine.Run(float.Parse(rest, Inv)); break;
			case "call": Call(rest); break;
			case "set": Set(rest); break;
			case "touch": Touch(rest); break;
			case "show": Show(rest); break;
			case "quit": Quit(); break;
			default: throw new ArgumentException("unknown command: " + words[0] + " (wait, call, set, touch, show, quit)");
		}
	}

	static void Quit()
	{
		if (Finished) return;
		Finished = true;
		Engine.SendApplicationPause(true);
		Engine.SendApplicationQuit();
	}

	// touch X Y [Target.Method args]: a touch for one frame; the handler, if given, runs during that frame as the
	// event trigger under the finger would (e.g. PlayManager.OnDrag, which reads the touch).
	static void Touch(string rest)
	{
		string[] p = rest.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (p.Length > 2)
		{
			string handler = p[2];
			TouchEvents.Pending = () => Call(handler);
		}
		Engine.Touch(new Vector2(float.Parse(p[0], Inv), float.Parse(p[1], Inv)));
		Engine.Frame();
	}

	// call Target.Method [args]: the first overload whose parameters take the arguments.
	static void Call(string rest)
	{
		var args = Tokens(rest);
		int dot = args[0].IndexOf('.');
		if (dot < 0) throw new ArgumentException("call Target.Method [args]");
		var target = Find(args[0].Substring(0, dot));
		string name = args[0].Substring(dot + 1);
		int given = args.Count - 1;
		foreach (var m in target.GetType().GetMethods(Members).Where(m => m.Name == name).OrderBy(m => m.GetParameters().Length))
		{
			var ps = m.GetParameters();
			if (given > ps.Length || given < ps.Count(p => !p.IsOptional)) continue;
			var values = new object[ps.Length];
			bool ok = true;
			for (int i = 0; i < ps.Length && ok; i++)
				ok = i < given ? TryConvert(args[i + 1], ps[i].ParameterType, target, out values[i]) : Default(ps[i], out values[i]);
			if (!ok) continue;
			var result = m.Invoke(target, values);
			if (m.ReturnType != typeof(void)) Console.WriteLine(Format(result));
			return;
		}
		throw new MissingMethodException($"{target.GetType().Name} has no method {name} taking {given} argument(s) like these");
	}

	static bool Default(ParameterInfo p, out object value)
	{
		value = p.HasDefaultValue && p.DefaultValue != null ? p.DefaultValue
			: p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null;
		return true;
	}

	// set Target.member[.member...] value: assigns the last member (structs on the way are written back).
	// Without a value it prints the current one.
	static void Set(string rest)
	{
		string[] p = rest.Split(new[] { ' ' }, 2);
		string[] path = p[0].Split('.');
		var target = Find(path[0]);
		if (path.Length < 2) throw new ArgumentException("set Target.member[.member...] value");
		if (p.Length < 2) Console.WriteLine(Format(path.Skip(1).Aggregate((object)target, GetMember)));
		else SetPath(target, path, 1, p[1].Length > 1 && p[1].StartsWith("\"") && p[1].EndsWith("\"") ? p[1].Substring(1, p[1].Length - 2) : p[1], target);
	}

	static object SetPath(object obj, string[] path, int i, string value, Component target)
	{
		string name = path[i];
		if (i == path.Length - 1)
		{
			if (!TryConvert(value, MemberType(obj, name), target, out object v)) throw new FormatException($"'{value}' does not fit {name}");
			SetMember(obj, name, v);
		}
		else
		{
			var inner = SetPath(GetMember(obj, name), path, i + 1, value, target);
			if (inner != null && inner.GetType().IsValueType) SetMember(obj, name, inner);
		}
		return obj;
	}

	static MemberInfo Member(Type type, string name)
	{
		for (var t = type; t != null; t = t.BaseType)
		{
			var m = (MemberInfo)t.GetField(name, Members | BindingFlags.DeclaredOnly) ?? t.GetProperty(name, Members | BindingFlags.DeclaredOnly);
			if (m != null) return m;
		}
		throw new MissingMemberException(type.Name, name);
	}

	static Type MemberType(object obj, string name) => obj is IList && int.TryParse(name, out _) ? obj.GetType().GetElementType()
		: Member(obj.GetType(), name) is FieldInfo f ? f.FieldType : ((PropertyInfo)Member(obj.GetType(), name)).PropertyType;

	static object GetMember(object obj, string name)
	{
		if (obj == null) throw new NullReferenceException("null before ." + name);
		if (obj is IList list && int.TryParse(name, out int i)) return list[i];
		return Member(obj.GetType(), name) is FieldInfo f ? f.GetValue(obj) : ((PropertyInfo)Member(obj.GetType(), name)).GetValue(obj);
	}

	static void SetMember(object obj, string name, object value)
	{
		if (obj is IList list && int.TryParse(name, out int i)) list[i] = value;
		else if (Member(obj.GetType(), name) is FieldInfo f) f.SetValue(obj, value);
		else ((PropertyInfo)Member(obj.GetType(), name)).SetValue(obj, value);
	}

	// Text to a parameter or member type. An object is named by a member path of the target (e.g. slider_se),
	// a Unity object else by the name of an active scene object.
	static bool TryConvert(string s, Type type, Component target, out object value)
	{
		value = null;
		try
		{
			if (s == "null" && !type.IsValueType) return true;
			if (type == typeof(string)) value = s;
			else if (type.IsEnum) value = Enum.Parse(type, s, true);
			else if (type == typeof(BigInteger)) value = BigInteger.Parse(s, Inv);
			else if (type == typeof(Vector2) || type == typeof(Vector3))
			{
				var v = s.Split(',').Select(x => float.Parse(x, Inv)).ToArray();
				value = type == typeof(Vector2) ? (object)new Vector2(v[0], v[1]) : new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0);
			}
			else if (type.IsPrimitive) value = System.Convert.ChangeType(s, type, Inv);
			else if (!typeof(UnityEngine.Object).IsAssignableFrom(type))
			{
				value = s.Split('.').Aggregate((object)target, GetMember);
				return value == null || type.IsInstanceOfType(value);
			}
			else
			{
				object found;
				try { found = s.Split('.').Aggregate((object)target, GetMember); }
				catch (MissingMemberException) { found = Engine.SceneObjects.FirstOrDefault(g => g.activeInHierarchy && g.name == s); }
				if (found is Component c && !type.IsInstanceOfType(c)) found = c.gameObject;
				if (found is GameObject go && type != typeof(GameObject)) found = go.GetComponent(type);
				if (!(found is UnityEngine.Object o) || o == null || !type.IsInstanceOfType(o)) return false;
				value = found;
			}
			return true;
		}
		catch (FormatException) { return false; }
		catch (OverflowException) { return false; }
		catch (ArgumentException) { return false; }
		catch (MissingMemberException) { return false; }
	}

	// Splits arguments on spaces; "double quotes" keep spaces in one argument.
	static List<string> Tokens(string s)
	{
		var list = new List<string>();
		foreach (var part in s.Split('"').Select((text, i) => (text, i)))
			if (part.i % 2 == 1) list.Add(part.text);
			else list.AddRange(part.text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
		if (list.Count == 0) throw new ArgumentException("missing Target");
		return list;
	}

	static string Format(object value)
	{
		if (value == null || value is UnityEngine.Object o && o == null) return "null";
		if (value is UnityEngine.Object uo) return uo.name;
		if (value is string s) return s;
		if (value is IEnumerable e) return "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]";
		return value is IFormattable f ? f.ToString(null, Inv) : value.ToString();
	}

	// Target: "Type" or "Type#n", the n-th (from 1) active component of that type in creation order.
	static Component Find(string target)
	{
		string[] p = target.Split('#');
		var type = FindType(p[0]) ?? throw new ArgumentException("unknown type: " + p[0]);
		int n = p.Length > 1 ? int.Parse(p[1], Inv) : 1;
		var found = Engine.SceneObjects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent(type)).Where(c => c != null).ToList();
		if (n < 1 || n > found.Count) throw new ArgumentException($"no active {p[0]} #{n} ({found.Count} active)");
		return found[n - 1];
	}

	static Type FindType(string name) => new[] { typeof(PlayManager).Assembly, typeof(GameObject).Assembly, typeof(Player).Assembly }
		.SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));

	// show [Target]: each shown text as "path: text"; Target is the name of an active object or a Type[#n].
	static void Show(string target)
	{
		var named = Engine.SceneObjects.FirstOrDefault(g => g.activeInHierarchy && g.name == target);
		if (target != "" && named == null && FindType(target.Split('#')[0]) == null) throw new ArgumentException("no active object or type: " + target);
		var tops = target == "" ? Engine.SceneObjects.Where(g => g.transform.parent == null) : new[] { named ?? Find(target).gameObject };
		foreach (var top in tops)
			if (!Hidden(top.transform.parent)) ShowTree(top);
	}

	// Under a closed panel: a CanvasGroup at alpha 0 on the object or above it.
	static bool Hidden(Transform t)
	{
		for (; t != null; t = t.parent)
		{
			var group = t.GetComponent<CanvasGroup>();
			if (group != null && group.alpha == 0) return true;
		}
		return false;
	}

	static void ShowTree(GameObject go)
	{
		var group = go.GetComponent<CanvasGroup>();
		if (!go.activeInHierarchy || group != null && group.alpha == 0) return;
		var text = go.GetComponent<Text>();
		if (text != null && text.enabled) Print(go, text.text);
		var tmp = go.GetComponent<TextMeshProUGUI>();
		if (tmp != null && tmp.enabled) Print(go, tmp.text);
		var field = go.GetComponent<InputField>();
		if (field != null && field.enabled) Print(go, field.text);
		for (int i = 0; i < go.transform.childCount; i++) ShowTree(go.transform.GetChild(i).gameObject);
	}

	static void Print(GameObject go, string text)
	{
		if (string.IsNullOrEmpty(text)) return;
		string path = go.name;
		for (var t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
		Console.WriteLine(path + ": " + text.Replace("\n", "\\n"));
	}
}

// The scene's event trigger: runs a handler during the frame of a touch, as Unity's EventSystem does for a pointer event.
class TouchEvents : MonoBehaviour
{
	public static Action Pending;

	void Update()
	{
		var handler = Pending;
		Pending = null;
		handler?.Invoke();
	}
}
