/*
 * Identifies cached prefabs by an integer id and resolves that id through
 * PrefabsIndex.Instance.index to get a relative path, a GameObject or a name. A fixed table of
 * static instances pairs each id with a name, and None with id -1 serves as a sentinel. All five
 * lookup methods compare against None first and return null for it, so index -1 is never read.
 * Equality and hashing depend only on Id, so two objects with the same id but different Name
 * values compare equal. Freeing an instance either deactivates it at once or hands it to
 * PrefabsCache.Instance for a delayed free.
 */
using System.Text.RegularExpressions;
using UnityEngine;

namespace PrefabsCache {
	[System.Serializable]
	public class Prefab {
		/// <summary>
		/// Serves both as the position in PrefabsIndex.Instance.index and as the sole key for
		/// equality and hashing.
		/// </summary>
		public int Id;

		/// <summary>
		/// Still public, so Unity serializes it with the class; it is only hidden from the
		/// inspector.
		/// </summary>
		[HideInInspector]
		public string Name;

		/// <summary>
		/// Fills Name from the index through GetShortName, so PrefabsIndex.Instance must already
		/// hold an entry at this index when this constructor runs.
		/// </summary>
		public Prefab(int index) {
			this.Id = index;
			this.Name = GetShortName();
		}

		/// <summary>
		/// The static table uses this overload, so building it never touches PrefabsIndex.
		/// </summary>
		public Prefab(int index, string name) {
			this.Id = index;
			this.Name = name;
		}

		/// <summary>
		/// The object is only deactivated, not destroyed.
		/// </summary>
		public static void FreeInstance(GameObject instance) {
			instance.SetActive(false);
		}

		/// <summary>
		/// Deferred to the PrefabsCache singleton, which must exist when this is called.
		/// </summary>
		public static void FreeInstance(GameObject instance, float seconds) {
			PrefabsCache.Instance.DelayedFree(instance, seconds);
		}

		/// <summary>
		/// Hashes Id alone, consistent with Equals, so prefabs with the same id land in the same
		/// dictionary bucket.
		/// </summary>
		public override int GetHashCode() {
			return Id.GetHashCode();
		}

		public override bool Equals(object obj) {
			// A null or non-Prefab argument makes `as` yield null, so Equals returns false for it.
			Prefab other = obj as Prefab;
			return !ReferenceEquals(other, null) && this.Id.Equals(other.Id);
		}

		public static bool operator == (Prefab x, Prefab y) {
			// ReferenceEquals is used instead of == to avoid calling this operator recursively;
			// two nulls are equal, and a null paired with a non-null is not.
			if (ReferenceEquals(x, null)) {
				return ReferenceEquals(y, null);
			}
			// If y is null, Equals returns false, so a non-null x never equals null.
			return x.Equals(y);
		}
		public static bool operator != (Prefab x, Prefab y) {
			return !(x == y);
		}

		/// <summary>
		/// Ids run from 0 to 74 without gaps and are used directly as index positions, so each one
		/// must match its entry in PrefabsIndex.
		/// </summary>
		public static readonly Prefab _2D_AirExplode_03 = new Prefab(0, "_2D_AirExplode_03");
		public static readonly Prefab _2D_BoostAttack_01 = new Prefab(1, "_2D_BoostAttack_01");
		public static readonly Prefab _2D_BoostSpeed_01 = new Prefab(2, "_2D_BoostSpeed_01");
		public static readonly Prefab _2D_Buff_01 = new Prefab(3, "_2D_Buff_01");
		public static readonly Prefab _2D_Buff_03 = new Prefab(4, "_2D_Buff_03");
		public static readonly Prefab _2D_Charge_03 = new Prefab(5, "_2D_Charge_03");
		public static readonly Prefab _2D_DarkHit_01 = new Prefab(6, "_2D_DarkHit_01");
		public static readonly Prefab _2D_PickItem_01 = new Prefab(7, "_2D_PickItem_01");
		public static readonly Prefab _2D_PickItem_03 = new Prefab(8, "_2D_PickItem_03");
		public static readonly Prefab _2D_PickItem_04 = new Prefab(9, "_2D_PickItem_04");
		public static readonly Prefab _2D_Recovery_01 = new Prefab(10, "_2D_Recovery_01");
		public static readonly Prefab _2D_Sing_01 = new Prefab(11, "_2D_Sing_01");
		public static readonly Prefab _3D_Hit_03 = new Prefab(12, "_3D_Hit_03");
		public static readonly Prefab Bullet = new Prefab(13, "Bullet");
		public static readonly Prefab ButtonSkill1 = new Prefab(14, "ButtonSkill1");
		public static readonly Prefab Chara = new Prefab(15, "Chara");
		public static readonly Prefab Chara1 = new Prefab(16, "Chara1");
		public static readonly Prefab charge1 = new Prefab(17, "charge1");
		public static readonly Prefab Coin = new Prefab(18, "Coin");
		public static readonly Prefab Coin_01 = new Prefab(19, "Coin_01");
		public static readonly Prefab Cutin = new Prefab(20, "Cutin");
		public static readonly Prefab DataText = new Prefab(21, "DataText");
		public static readonly Prefab Dia = new Prefab(22, "Dia");
		public static readonly Prefab e_fire_hit_1 = new Prefab(23, "e_fire_hit_1");
		public static readonly Prefab e_lightning_hit_1 = new Prefab(24, "e_lightning_hit_1");
		public static readonly Prefab effect_levelup = new Prefab(25, "effect_levelup");
		public static readonly Prefab Energy10 = new Prefab(26, "Energy10");
		public static readonly Prefab Energy15 = new Prefab(27, "Energy15");
		public static readonly Prefab Energy16 = new Prefab(28, "Energy16");
		public static readonly Prefab Energy2 = new Prefab(29, "Energy2");
		public static readonly Prefab Energy21 = new Prefab(30, "Energy21");
		public static readonly Prefab Energy5 = new Prefab(31, "Energy5");
		public static readonly Prefab Energy7 = new Prefab(32, "Energy7");
		public static readonly Prefab Firework_02 = new Prefab(33, "Firework_02");
		public static readonly Prefab flashA = new Prefab(34, "flashA");
		public static readonly Prefab Friend = new Prefab(35, "Friend");
		public static readonly Prefab FriendPlayer = new Prefab(36, "FriendPlayer");
		public static readonly Prefab Gacha = new Prefab(37, "Gacha");
		public static readonly Prefab God_ray_03 = new Prefab(38, "God_ray_03");
		public static readonly Prefab heal_lv3 = new Prefab(39, "heal_lv3");
		public static readonly Prefab Heal3 = new Prefab(40, "Heal3");
		public static readonly Prefab Heal4 = new Prefab(41, "Heal4");
		public static readonly Prefab Heal6 = new Prefab(42, "Heal6");
		public static readonly Prefab Help = new Prefab(43, "Help");
		public static readonly Prefab hit_blue_2 = new Prefab(44, "hit_blue_2");
		public static readonly Prefab hit_orange_2 = new Prefab(45, "hit_orange_2");
		public static readonly Prefab hit_yellow_2 = new Prefab(46, "hit_yellow_2");
		public static readonly Prefab ImageEnemy = new Prefab(47, "ImageEnemy");
		public static readonly Prefab Knife = new Prefab(48, "Knife");
		public static readonly Prefab Login = new Prefab(49, "Login");
		public static readonly Prefab Movie = new Prefab(50, "Movie");
		public static readonly Prefab Option = new Prefab(51, "Option");
		public static readonly Prefab Other = new Prefab(52, "Other");
		public static readonly Prefab OtherGet = new Prefab(53, "OtherGet");
		public static readonly Prefab Player = new Prefab(54, "Player");
		public static readonly Prefab punch_1 = new Prefab(55, "punch_1");
		public static readonly Prefab punch_2 = new Prefab(56, "punch_2");
		public static readonly Prefab Ranking = new Prefab(57, "Ranking");
		public static readonly Prefab RankingDetail = new Prefab(58, "RankingDetail");
		public static readonly Prefab Review = new Prefab(59, "Review");
		public static readonly Prefab Skill = new Prefab(60, "Skill");
		public static readonly Prefab SkillUp = new Prefab(61, "SkillUp");
		public static readonly Prefab Status = new Prefab(62, "Status");
		public static readonly Prefab TakeOver = new Prefab(63, "TakeOver");
		public static readonly Prefab TakeOverA = new Prefab(64, "TakeOverA");
		public static readonly Prefab TakeOverB = new Prefab(65, "TakeOverB");
		public static readonly Prefab Tensei = new Prefab(66, "Tensei");
		public static readonly Prefab TextBlack = new Prefab(67, "TextBlack");
		public static readonly Prefab TextWhite = new Prefab(68, "TextWhite");
		public static readonly Prefab TextYellow = new Prefab(69, "TextYellow");
		public static readonly Prefab thander_lv5 = new Prefab(70, "thander_lv5");
		public static readonly Prefab timeMagicFast = new Prefab(71, "timeMagicFast");
		public static readonly Prefab timeMagicReturn = new Prefab(72, "timeMagicReturn");
		public static readonly Prefab timeMagicStop = new Prefab(73, "timeMagicStop");
		public static readonly Prefab Treasure = new Prefab(74, "Treasure");
		/// <summary>
		/// Sentinel for "no prefab"; its id -1 is never used as an index because every lookup below
		/// returns null for it first.
		/// </summary>
		public static readonly Prefab None = new Prefab(-1, "None");

		public string GetRelativePath() {
			// Compared with == and therefore by Id, so any Prefab built with id -1 is also treated
			// as None.
			if (this == None) {
				return null;
			}
			return PrefabsIndex.Instance.index[Id].prefabRelativePath;
		}

		public GameObject Get() {
			if (this == None) {
				return null;
			}
			return PrefabsIndex.Instance.index[Id].Prefab;
		}

		public string GetName() {
			if (this == None) {
				return null;
			}
			return PrefabsIndex.Instance.index[Id].name;
		}

		public string GetShortName() {
			if (this == None) {
				return null;
			}
			// Removes every character that is not an ASCII letter, digit or underscore; for
			// example, a stored name "Energy 10-b" becomes "Energy10b".
			return Regex.Replace(PrefabsIndex.Instance.index[Id].name, @"[^a-zA-Z0-9_]", "");
		}

		public string GetReadableName() {
			if (this == None) {
				return null;
			}
			// Puts a space before each uppercase ASCII letter of the full name; for example,
			// "TakeOverA" becomes " Take Over A", including a leading space when the name starts
			// with a capital.
			return Regex.Replace(GetName(), "([A-Z])", " $1");
		}
	}
}
