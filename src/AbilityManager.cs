using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Allies' equipment abilities: three slots per character, each with a kind, a rarity (1-5) and a
/// value. New abilities are rolled here; AbilityTotalData holds and saves one character's slots.
/// </summary>
public class AbilityManager : SingletonMonoBehaviour<AbilityManager>
{
	public enum AbilityKind
	{
		ATTACK_UP,			// 攻撃+%
		SPEED_UP,			// 速度-(1/100秒)
		CRITICAL_UP,		// 会心+倍
		CRITICAL_RATE_UP,	// 会心率+%
	}

	private const int RARE_MAX = 5;
	// Value per rarity point, indexed by AbilityKind.
	private static readonly int[] VALUE_RATE = { 10, 20, 1, 2 };
	// Names after the icons: sword, boots, axe, necklace.
	private static readonly string[] NAME = { "剣", "靴", "斧", "首飾り" };

	public class AbilityData
	{
		private int no;	// 装備枠
		private int kind;
		private int rare;
		private int value;

		public AbilityData(int no, int kind, int rare, int value)
		{
			this.no = no;
			this.kind = kind;
			this.rare = rare;
			this.value = value;
		}

		public int GetNo()
		{
			return no;
		}

		public int GetKind()
		{
			return kind;
		}

		public int GetRare()
		{
			return rare;
		}

		public int GetValue()
		{
			return value;
		}

		public string GetName()
		{
			return NAME[kind];
		}
	}

	/// <summary>
	/// One character's equipped abilities and their sums.
	/// </summary>
	public class AbilityTotalData
	{
		private List<AbilityData> list = new List<AbilityData>();

		public void SetList(List<AbilityData> list)
		{
			this.list = list;
		}

		//装備枠の能力(なければnull)
		public AbilityData GetAbilityData(int no)
		{
			return list.Find(x => x.GetNo() == no);
		}

		//能力の追加・付け替え(DBへ保存)
		public void AddData(int chara_no, int no, int kind, int rare, int value)
		{
			AbilityData data = new AbilityData(no, kind, rare, value);
			int index = list.FindIndex(x => x.GetNo() == no);
			if (index < 0)
			{
				list.Add(data);
				SingletonMonoBehaviour<DataBaseManager>.Instance.AddAbility(chara_no, no, kind, rare, value);
			}
			else
			{
				list[index] = data;
				SingletonMonoBehaviour<DataBaseManager>.Instance.SetAbility(chara_no, no, kind, rare, value);
			}
		}

		private int Sum(AbilityKind kind)
		{
			int sum = 0;
			foreach (AbilityData data in list)
			{
				if (data.GetKind() == (int)kind)
				{
					sum += data.GetValue();
				}
			}
			return sum;
		}

		//攻撃(%)
		public int GetAtk()
		{
			return Sum(AbilityKind.ATTACK_UP);
		}

		//速度(1/100秒)
		public int GetSpeed()
		{
			return Sum(AbilityKind.SPEED_UP);
		}

		//会心倍率
		public int GetCriScale()
		{
			return Sum(AbilityKind.CRITICAL_UP);
		}

		//会心率(%)
		public int GetCriPercent()
		{
			return Sum(AbilityKind.CRITICAL_RATE_UP);
		}

		//レア度合計
		public int GetRare()
		{
			int sum = 0;
			foreach (AbilityData data in list)
			{
				sum += data.GetRare();
			}
			return sum;
		}
	}

	void Awake()
	{
		//シーン遷移で破棄対象としない。シングルトンの複数持ちを防ぐ
		if (this != SingletonMonoBehaviour<AbilityManager>.Instance)
		{
			Destroy(this);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Rolls a new ability for a slot: any kind, rarity from the slot number up to 5 and never
	/// below the current ability's, value = rarity x the kind's rate.
	/// </summary>
	public AbilityData GetData(int no, AbilityData current)
	{
		int kind = Random.Range(0, VALUE_RATE.Length);
		int rare = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(no, RARE_MAX);
		if (current != null && rare < current.GetRare())
		{
			rare = current.GetRare();
		}
		return new AbilityData(no, kind, rare, rare * VALUE_RATE[kind]);
	}
}
