/*
 * Keeps the owned characters as ScriptPlayer components, plus the roster data around them: a
 * 1-based name table, the dot sprite sheet, level-up costs and the summed DPS. Init fills the
 * player list from the database, sorts it by favorite and number, and rebuilds the target subset;
 * AddPlayer repeats that sort-and-rebuild. AllLevelUp spends gold only on the target subset.
 * SetAtk widens a running attack range that GetFontSize maps onto sizes 0 to 30. GetPrevNo and
 * GetNextNo walk the sorted list to find neighbouring character numbers.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

// キャラクター管理

public class CharactorManager : SingletonMonoBehaviour<CharactorManager>
{
	/// <summary>
	/// Highest character number; OnDebug scans numbers 2 through this value inclusive.
	/// </summary>
	public const int MAX_CHARA = 110;

    List<string> name_list = new List<string>();

    /// <summary>
    /// Every owned character, kept in Sort order; GetPrevNo and GetNextNo depend on that order.
    /// </summary>
    List<ScriptPlayer> player_list = new List<ScriptPlayer>();
    /// <summary>
    /// Subset of player_list whose GetTarget() is 1, rebuilt by UpdateTargetList; AllLevelUp spends
    /// gold only on these.
    /// </summary>
    List<ScriptPlayer> target_list = new List<ScriptPlayer>();

    // Image
    Sprite[] sprites;
	/// <summary>
	/// Running attack range fed by SetAtk and read by GetFontSize; SetAtk treats a bound of 0 as
	/// unset.
	/// </summary>
	System.Numerics.BigInteger max_atk;
	System.Numerics.BigInteger min_atk;

	int font_size;

	/// <summary>
	/// Cached sum filled by CalcDPS; GetDPS returns it as it stood after the last CalcDPS call.
	/// </summary>
	System.Numerics.BigInteger dps;

	void Awake()
    {
        // Init runs before the duplicate check, so even an instance that is about to be destroyed
        // loads sprites and fills its lists.
        Init();

        //シーン遷移で破棄対象としない。シングルトンの複数持ちを防ぐ
        if (this != SingletonMonoBehaviour<CharactorManager>.Instance)
        {
            // Destroy(this) removes only this component and leaves its GameObject in place.
            Destroy(this);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
    }	
	    
    void Init()
    {
		// max_atk starts at 5 while min_atk keeps its default of 0, so the first SetAtk value at
		// or below 5 becomes the minimum.
		max_atk = 5;
		dps = 0;

		sprites = Resources.LoadAll<Sprite>("Image/tohodot");

		sprites = Resources.LoadAll<Sprite>("Image/tohodot");

        string[] names = new string[]{ // 1から始まるindex
            "霊夢",
            "魔理沙",
            "ルーミア",
            "大妖精",
            "チルノ",
            "美鈴",
            "小悪魔",
            "パチュリー",
            "咲夜",
            "レミリア",
            "フラン",
            "レティ",
            "橙",
            "アリス",
            "リリーW",
            "ルナサ",
            "メルラン",
            "リリカ",
            "妖夢",
            "幽々子",
            "藍",
            "紫",
            "リグル",
            "ミスティア",
            "慧音",
            "てゐ",
            "優曇華院",
            "永琳",
            "輝夜",
            "慧音EX",
            "妹紅",
            "妖忌",
            "萃香",
            "紫2",
            "文",
            "メディスン",
            "幽香",
            "小町",
            "映姫",
            "リリーB",
            "衣玖",
            "天子",
            "静葉",
            "穣子",
            "雛",
            "にとり",
            "椛",
            "文2",
            "早苗",
            "神奈子",
            "諏訪子",
            "キスメ",
            "ヤマメ",
            "パルスィ",
            "勇儀",
            "さとり",
            "燐",
            "空",
            "こいし",
            "ナズーリン",
            "小傘",
            "一輪",
            "村紗",
            "星",
            "白蓮",
            "ぬえ",
            "阿求",
            "蓮子",
            "メリー",
            "レイセン",
            "豊姫",
            "依姫",
            "霖之助",
            "朱鷺子",
            "サニー",
            "ルナ",
            "スター",
            "霊夢2",
            "魔理沙2",
            "魅魔",
            "幽香2",
            "サラ",
            "ルイズ",
            "アリス2",
            "ユキ",
            "マイ",
            "夢子",
            "神綺",
            "オレンジ",
            "くるみ",
            "エリー",
            "幽香3",
            "夢月",
            "幻月",
            "エレン",
            "小兎姫",
            "カナ",
            "理香子",
            "ちゆり",
            "夢美",
            "る～こと",
            "イビルアイΣ",
            "里香",
            "明羅",
            "魔梨沙",
            "ギョク",
            "シン",
            "エリス",
            "コンガラ",
            "サリエル",
        };

        name_list.Clear();
        for(int i=0; i<names.Length; i++)
        {
            name_list.Add(names[i]);
        }
        
        // The database call fills player_list; sorting comes before rebuilding the target list so
        // the targets follow the same order.
        SingletonMonoBehaviour<DataBaseManager>.Instance.GetCharaList(player_list);

        Sort();
        UpdateTargetList();
    }

	/// <summary>
	/// Maps atk linearly onto 0 to 30 between min_atk and max_atk and clamps values outside that
	/// range; a zero-width range gives the middle size 15. Example: min 20, max 100 and atk 60 give
	/// (40 * 30) / 80 = 15.
	/// </summary>
	public int GetFontSize(System.Numerics.BigInteger atk)
	{
		if(max_atk == min_atk)
		{
			return 15;
		}
		else
		{
			if(atk <= min_atk)
			{
				return 0;
			}
			else if(max_atk <= atk)
			{
				return 30;
			}
			else
			{
				return (int)((atk - min_atk) * 30 / (max_atk - min_atk));
			}
		}
	}

	/// <summary>
	/// A value above the current maximum, or any value while the maximum is 0, only moves the
	/// maximum. Otherwise the value lowers the minimum if it is smaller or if the minimum is still
	/// 0. A value that sets a new maximum is not also checked against the minimum.
	/// </summary>
	public void SetAtk(System.Numerics.BigInteger val)
	{
		if(max_atk == 0 || max_atk < val)
		{
			max_atk = val;
		}
		else 
		{
			if(min_atk == 0 || val < min_atk)
			{
				min_atk = val;
			}
		}
	}

	public System.Numerics.BigInteger GetDPS()
    {
		return dps;
	}

    /// <summary>
    /// Must run before GetDPS to refresh the total; it sums each owned character's own GetDPS.
    /// </summary>
    public void CalcDPS()
    {
		dps = 0;
		for(int i=0; i<player_list.Count; ++i)
		{
			dps += player_list[i].GetDPS();
		}
	}

    /// <summary>
    /// Debug helper that creates level-1 players for up to val missing character numbers from 2
    /// upward, parenting them to the play canvas. The counter is checked after it is decremented,
    /// so a val of 0 or less still adds one player.
    /// </summary>
    public void OnDebug(int val)
    {
        int i = val;

        // ゲストキャラ確認
        for(int no=2; no <= MAX_CHARA ; no++)
        {
            var player = GetPlayerData(no);
            if(player == null)
            {
                GameObject gObjItem = Instantiate(Resources.Load<GameObject>("Prefab/Player")) as GameObject;
                gObjItem.transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetCanvas().transform, false);
                gObjItem.GetComponent<ScriptPlayer>().SetData(no, 1, 1, 1, 0, 0);
                player_list.Add(gObjItem.GetComponent<ScriptPlayer>());
                i--;
                if(i<=0)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Sprites are numbered from 0 while character numbers start at 1, so no 1 looks up tohodot_0;
    /// returns null when no sprite has that name.
    /// </summary>
    public Sprite GetSprite(int no=0)
    {
        return System.Array.Find(sprites, (Sprite sprite) => sprite.name.Equals("tohodot_" + (no - 1).ToString()));
    }

    /// <summary>
    /// The name table is 1-based, so no 1 reads index 0; a number outside 1..count throws.
    /// </summary>
    public string GetName(int no)
    {
        return name_list[no-1];
    }

    /// <summary>
    /// Sums the cost of range consecutive levels starting at level; each level costs 7 * level plus
    /// 3 * 1.04^level truncated to an integer. Example: level 10 with range 1 gives 70 + 4 (from 3
    /// * 1.48) = 74.
    /// </summary>
    public System.Numerics.BigInteger GetLevelUpGold(int level, int range = 1)
    {
        System.Numerics.BigInteger val = 0;

        for(int i=level; i<level+range; i++)
        {
            val += (i * 7) + (System.Numerics.BigInteger)(3 * System.Math.Pow(1.04, (double)i));
        }

        return val;
    }

    public void AddPlayer(ScriptPlayer val)
    {
        player_list.Add(val);
        Sort();
        UpdateTargetList();
    }

    public void Sort()
    {
        // Higher GetFavorite comes first; equal favorites fall back to ascending character number.
        player_list.Sort((a, b) => a.GetFavorite() == b.GetFavorite() ? (a.GetNo() - b.GetNo()) : (b.GetFavorite() - a.GetFavorite()));
    }

    public List<ScriptPlayer> GetPlayerList()
    {
        return player_list;
    }

    public void UpdateTargetList()
    {
        target_list.Clear();
        for(int i=0; i<player_list.Count; ++i)
        {
            if(player_list[i].GetTarget() == 1)
            {
                target_list.Add(player_list[i]);
            }
        }
    }

    public ScriptPlayer GetPlayerData(int no)
    {
        return player_list.Find(x => x.GetNo() == no);
    }

    /// <summary>
    /// Splits the current gold evenly over the targets using integer division, so the remainder
    /// stays unspent. For each target it buys levels one at a time while the running cost fits that
    /// target's share and the level stays below 9999. Returns true if any target gained a level.
    /// Example: 300 gold and 3 targets give each a budget of 100.
    /// </summary>
    public bool AllLevelUp()
    {
        bool result = false;

        if(target_list.Count == 0)
        {
            return result;
        }

        System.Numerics.BigInteger gold = SingletonMonoBehaviour<DataManager>.Instance.GetGold() / target_list.Count;  // 全員均等

        System.Numerics.BigInteger temp = 0;
        System.Numerics.BigInteger total = 0;
        System.Numerics.BigInteger used = 0;
        {
            for(int i=0; i<target_list.Count; ++i)
            {
                temp = 0;
                total = 0;
                int cnt = 0;
                while(true)
                {
                    if(target_list[i].GetLevel() + cnt >= 9999)
                    {
                        break;
                    }
                    
                    total = SingletonMonoBehaviour<CharactorManager>.Instance.GetLevelUpGold(target_list[i].GetLevel() + cnt, 1);
                    
                    // Costs are compared as a running sum, so a level is bought only if it and all
                    // earlier levels in this loop fit the share.
                    if(gold < temp + total)
                    {
                        break;
                    }

                    temp += total;
                    ++cnt;
                }
                
                if(cnt > 0)
                {
                    used += temp;
                    target_list[i].AddLevel(cnt);      
                    result = true;
                }
            }
        }
        
        if(used > 0)
        {
            // Gold is deducted once for the whole batch, after all targets are processed.
            SingletonMonoBehaviour<PlayManager>.Instance.UpdateGold(-used, 0f);
        }

        // Saves whatever GetGold returns after the deduction call, then refreshes the character
        // display.
        SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("COIN", SingletonMonoBehaviour<DataManager>.Instance.GetGold());

        SingletonMonoBehaviour<PlayManager>.Instance.UpdateChara(false);

        return result;
    }

    /// <summary>
    /// Returns the number of the character just before no in the sorted list, or -1 when no is
    /// first or absent.
    /// </summary>
    public int GetPrevNo(int no)
    {
        int prev_no = -1;
        int cnt = -1;
        for(int i=0; i<player_list.Count; ++i)
        {
            if(player_list[i].GetNo() == no)
            {
                prev_no = cnt;
                break;
            }
            cnt = player_list[i].GetNo();
        }
        
        return prev_no;
    }

    /// <summary>
    /// Returns the number of the character just after no in the sorted list, or -1 when no is last
    /// or absent.
    /// </summary>
    public int GetNextNo(int no)
    {
        int next_no = -1;

        for(int i=0; i<player_list.Count; ++i)
        {
            if(player_list[i].GetNo() == no)
            {
                if(i >= player_list.Count-1)
                {
                    break;
                }
                next_no = player_list[i+1].GetNo();
                break;
            }
        }

        return next_no;
    }

    public void ResetCharactorAll()
    {
        {
            for(int i=0; i<player_list.Count; ++i)
            {
                player_list[i].ResetLevel();
            }
        }
    }

	/// <summary>
	/// Passes the same stop and jump flags to each owned character.
	/// </summary>
	public void StopCharactor(bool stop, bool jump=true)
	{
		for(int i=0; i<player_list.Count; ++i)
		{
			player_list[i].SetStop(stop, jump);
		}
	}

    public void HealCharactor()
    {
        for(int i=0; i<player_list.Count; ++i)
        {
            player_list[i].Heal();
        }
    }

}
