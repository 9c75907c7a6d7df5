// The start's stand-in for the Unity editor's data: the prefabs and the scene, built in code as the game's scripts expect them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PrefabsCache;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Scene
{
	// Arrays the code indexes, by field name, and how many elements each holds.
	static readonly Dictionary<string, int> ArraySizes = new Dictionary<string, int>
	{
		{ "footer_list", 5 }, { "magic_circle", 2 }, { "ability_list", 3 }, { "image_rare", 5 }, { "color", 4 },
	};

	// Where a field's object sits: "parent: child child ..." (a child written "=name" shares the parent's object).
	// A line applies to a component that has the parent field; the first that applies wins.
	static readonly string[] Layout =
	{
		"group_skill: =canvas_group_skill scroll_skill text_skill_updown", "scroll_skill: view_skill",
		"group_chara: =canvas_group_chara scroll_chara text_chara_updown", "scroll_chara: view_chara", "view_chara: content_chara",
		"group_gacha: =canvas_group_gacha image_gacha", "image_gacha: text_gacha_dia text_gacha_count button_gacha",
		"group_tensei: =canvas_group_tensei image_tensei", "image_tensei: text_tensei text_tensei_tap button_tensei",
		"group_other: =canvas_group_other image_other",
		"image_other: content_other text_other_count text_other_all_count text_other_total text_other_coin image_other_scale",
		"image_other_scale: image_other_scale_rare text_other_scale_rare image_other_scale_back image_other_scale_chara text_other_scale_name",
		"group_warning1: image_warning1 text_warning1", "group_warning2: image_warning2 text_warning2",
		"group_warning3: text_warning3 warning_enemy",
		"canvas_group_enemy_hp: slider_enemy_hp text_enemy_hp enemy_hp_back_transform",
		"image_enemy: =color_change", "image_enemy_rare: text_enemy_rare", "image_enemy_name: text_enemy_name",
		"button_levelup: text_levelup text_levelup_atk", "button_10levelup: text_10levelup_atk", "button_100levelup: text_100levelup_atk",
		"image_unlock: text_unlock", "button_skill: text_time", "button_ability: text_dia", "image_dia: text_dia",
		"group_movie: image_movie text_movie_gold", "group_login: image_login text_gold", "group_wing: wing_left wing_right",
		"button_view: text_view",
	};

	// Fields the code fills itself at run time (PlayManager keeps the panel it opens there).
	static readonly HashSet<string> Skip = new HashSet<string> { "PlayManager.status", "PlayManager.gacha", "PlayManager.review" };

	const int MaxDepth = 3;
	static readonly Assembly Game = typeof(PlayManager).Assembly;

	// Every prefab of PrefabsCache.Prefab under "Prefab/<Name>" (this covers every path the code loads), and the PrefabsIndex.
	public static void RegisterPrefabs()
	{
		var prefabs = typeof(Prefab).GetFields(BindingFlags.Public | BindingFlags.Static)
			.Select(f => f.GetValue(null) as Prefab).Where(p => p != null && p.Id >= 0).OrderBy(p => p.Id).ToList();
		var index = ScriptableObject.CreateInstance<PrefabsIndex>();
		index.name = PrefabsIndex.Utils.FileName;
		foreach (var p in prefabs)
		{
			string path = "Prefab/" + p.Name;
			var go = MakePrefab(p.Name, path);
			index.index.Add(new PrefabsIndex.PrefabsIndexRow(p.Name, go, path));
		}
		Engine.RegisterAsset(PrefabsIndex.Utils.FileName, index);
	}

	// A prefab is registered first, so that the components added to it never get a life cycle.
	static GameObject MakePrefab(string name, string path)
	{
		var go = new GameObject(name);
		Engine.RegisterAsset(path, go);
		var script = Game.GetType("Script" + name);
		if (name.StartsWith("Text")) go.AddComponent<TextMeshProUGUI>();
		else if (name == "ImageEnemy" || name == "Gacha" || name == "Login") go.AddComponent<Image>();
		if (script != null) Fill(go.AddComponent(script), go.transform);
		// Triggers, as the Unity prefabs have them (reach in world units, to fit the placeholder art).
		if (name == "Coin" || name == "Dia" || name == "Bullet" || name == "Player") go.AddComponent<Collider2D>().size = name == "Player" ? 0.5f : 0.3f;
		switch (name)
		{
			case "Coin": go.tag = "Coin"; break;
			case "Treasure": go.tag = "TREASURE"; break;
			case "Bullet": go.tag = "Enemy"; break;
			case "Status":
				var abilities = go.GetComponent<ScriptStatus>().ability_list;
				for (int i = 0; i < abilities.Length; i++) abilities[i].id = i + 1;
				break;
			case "Option":
				var option = go.GetComponent<ScriptOption>();
				option.input_field_name.textComponent = option.text_name;
				break;
			case "TakeOverB":
				var b = go.GetComponent<ScriptTakeOverB>();
				b.input_field_output_code.textComponent = b.text_input_code;
				b.input_field_output_code_psw.textComponent = b.text_input_code_psw;
				break;
		}
		return go;
	}

	// The play scene under one root, which is activated at once as Unity loads a scene: every object is active before
	// the first Awake, and Awake runs in hierarchy order, depth first (this order is the script execution order that
	// works: the skill buttons under RangeManager wake before SkillManager, whose Awake enables the bought ones).
	public static GameObject Build()
	{
		var root = new GameObject("Scene");
		root.SetActive(false);

		var camera = Child(root.transform, "Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		var events = Child(root.transform, "EventSystem");
		events.AddComponent<EventSystem>();
		events.AddComponent<TouchEvents>();

		foreach (var type in new[] { typeof(DataBaseManager), typeof(CommonManager), typeof(AudioManager), typeof(AbilityManager),
			typeof(StageManager), typeof(EnemyManager), typeof(DataManager) })
			Manager(root.transform, type);

		// RangeManager's marks on screen (world units; the camera shows x -2.8..2.8, y -5..5); the skill bar holds the skill buttons.
		var range = Child(root.transform, "RangeManager").AddComponent<RangeManager>();
		range.object_skill = Place(range.transform, "object_skill", 0f, -3.5f);
		range.object_header = Place(range.transform, "object_header", 0f, 4.5f);
		range.object_gold = Place(range.transform, "object_gold", -1.5f, 4.2f);
		range.object_dia = Place(range.transform, "object_dia", 1f, 4.2f);

		Manager(root.transform, typeof(CharactorManager));
		var skill = Child(root.transform, "SkillManager").AddComponent<SkillManager>();

		// The main canvas holds PlayManager and its screen; effects and popups go on the two canvases after it.
		var canvas = MakeCanvas(root.transform, "Canvas");
		var fw = MakeCanvas(root.transform, "FWCanvas");
		var fr = MakeCanvas(root.transform, "FRCanvas");
		var play = canvas.AddComponent<PlayManager>();
		play.canvas = canvas;
		play.fw_canvas = fw;
		play.fr_canvas = fr;
		Fill(play, canvas.transform);
		for (int i = 0; i < play.footer_list.Length; i++)
			Child(play.footer_list[i].transform, "Text").AddComponent<Text>();
		play.footer_list[4].name = "ImageOther";
		Make(Child(play.group_chara.transform, "ButtonAllLevelUp"), typeof(Button), 0);	// OnCharaAllLevelUp's sender
		play.trigger_tap.tag = "Tap";
		play.trigger_tap.AddComponent<Collider2D>().size = 0.3f;
		play.trigger_tap.transform.position = new Vector2(10000, 10000);
		foreach (var group in new[] { play.canvas_group_skill, play.canvas_group_chara, play.canvas_group_gacha, play.canvas_group_tensei, play.canvas_group_other })
			group.alpha = 0;
		foreach (var inactive in new Component[] { play.group_warning1, play.group_warning2, play.group_warning3, play.image_other_scale })
			inactive.gameObject.SetActive(false);
		foreach (var circle in play.magic_circle) circle.SetActive(false);

		// Skill buttons 1..7 (active for their time_next_limit seconds, then cooling down 300 s) and the eight shop rows.
		int[] limits = { 1, 10, 30, 45, 60, 75, 90 };
		skill.button_list = new ScriptSkillButton[limits.Length];
		for (int i = 0; i < limits.Length; i++)
		{
			var button = Child(range.object_skill.transform, "skill_button" + (i + 1)).AddComponent<ScriptSkillButton>();
			button.skill_type = i + 1;
			button.time_next_limit = limits[i];
			button.time_next_use = 300;
			Fill(button, button.transform);
			skill.button_list[i] = button;
		}
		skill.script_skill_list = new ScriptSkill[8];
		for (int i = 0; i < 8; i++)
		{
			var row = Child(play.view_skill.transform, "skill" + i).AddComponent<ScriptSkill>();
			row.skill = i;
			Fill(row, row.transform);
			skill.script_skill_list[i] = row;
		}

		foreach (var type in new[] { typeof(TimeManager), typeof(SocialManager), typeof(RankingManager), typeof(AdfuriManager) })
			Manager(root.transform, type);
		return root;
	}

	static void Manager(Transform root, Type type)
	{
		var c = Child(root, type.Name).AddComponent(type);
		Fill(c, c.transform);
	}

	static GameObject MakeCanvas(Transform parent, string name)
	{
		var go = Child(parent, name);
		go.AddComponent<Canvas>();
		go.AddComponent<CanvasScaler>();
		go.AddComponent<CanvasScreenAutoFix>();
		return go;
	}

	static GameObject Place(Transform parent, string name, float x, float y)
	{
		var go = Child(parent, name);
		go.transform.localPosition = new Vector2(x, y);
		return go;
	}

	// A new object is parented before it gets components, so it takes its parent's state (asset or inactive scene).
	static GameObject Child(Transform parent, string name)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go;
	}

	// Fills each empty serialized reference of a game component with a child named after the field.
	public static void Fill(Component c, Transform under, int depth = 0)
	{
		foreach (var f in Fields(c.GetType()))
			if (!Skip.Contains(c.GetType().Name + "." + f.Name)) FillField(c, f, under, depth);
	}

	// Public instance fields of a Unity object type (or an array of one), as Unity serializes them.
	static IEnumerable<FieldInfo> Fields(Type type)
	{
		for (var t = type; t != null && t.Assembly == Game; t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				if (f.IsPublic && IsUnityType(f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType))
					yield return f;
	}

	static bool IsUnityType(Type t) => t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);

	// Returns the object that now holds the field's value.
	static GameObject FillField(Component c, FieldInfo f, Transform under, int depth)
	{
		var value = f.GetValue(c);
		if (f.FieldType.IsArray)
		{
			if (value is Array a && a.Length > 0) return null;
			var type = f.FieldType.GetElementType();
			ArraySizes.TryGetValue(f.Name, out int n);
			var array = Array.CreateInstance(type, n);
			for (int i = 0; i < n; i++) array.SetValue(Make(Child(under, f.Name + i), type, depth), i);
			f.SetValue(c, array);
			return null;
		}
		if (value is UnityEngine.Object o && o != null) return o as GameObject ?? ((Component)o).gameObject;

		Transform parent = under;
		bool shared = false;
		foreach (var line in Layout)
		{
			var parts = line.Split(new[] { ':', ' ' }, StringSplitOptions.RemoveEmptyEntries);
			var child = parts.Skip(1).FirstOrDefault(p => p.TrimStart('=') == f.Name);
			var parentField = child == null ? null : c.GetType().GetField(parts[0]);
			if (parentField == null) continue;
			parent = FillField(c, parentField, under, depth).transform;
			shared = child.StartsWith("=");
			break;
		}
		var go = shared ? parent.gameObject : Child(parent, f.Name);
		f.SetValue(c, Make(go, f.FieldType, depth));
		return go;
	}

	// The value for a field of this type on this object: the object, its transform, or a new component
	// (a Button with its Image, a game script filled in turn while the depth allows).
	static object Make(GameObject go, Type type, int depth)
	{
		if (type == typeof(GameObject)) return go;
		if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
		if (type == typeof(Button)) go.AddComponent<Image>();
		var c = go.AddComponent(type);
		if (type.Assembly == Game && depth < MaxDepth) Fill(c, go.transform, depth + 1);
		return c;
	}
}
