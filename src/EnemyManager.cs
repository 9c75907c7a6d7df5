/*
 * Tracks the current enemy's hit points and the boss-card collection, and picks which enemy or
 * boss sprite appears. Awake loads normal enemy sprites and six rarity folders of boss sprites
 * into one list, recording in rare_list the last index reached after each folder so rarity tiers
 * become index ranges. CreateBossList builds one ScriptOther card per boss sprite, merges saved
 * counts from DataBaseManager and derives the card totals and coin bonus percent that
 * DataManager.CalcBaseGold reads. Random picks pass the previous pick to
 * CommonManager.GetRandomRange and store the result as ENEMYNO.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

public class EnemyManager : SingletonMonoBehaviour<EnemyManager>
{
    BigInteger hp;
    BigInteger max_hp;
    /// <summary>
    /// Boss sprites in rarity order, folder 1 first; a sprite's index here matches its card's index
    /// in boss_list.
    /// </summary>
    List<Sprite> sprite_list = new List<Sprite>();
    List<ScriptOther> boss_list = new List<ScriptOther>();
    Sprite[] enemy_list;
    int pre_no = -1;
    /// <summary>
    /// Both start at -1 before any pick and are passed to GetRandomRange as the previous choice.
    /// </summary>
    int boss_no = -1;
    int card_all_count;
    int card_count;
    int card_percent;
    const int RARE_MAX = 6;
    /// <summary>
    /// Cumulative last index per rarity tier: folders holding 3, 4, 2, 0, 1 and 5 sprites give 2,
    /// 6, 8, 8, 9, 14, so an empty folder repeats the previous value.
    /// </summary>
    List<int> rare_list = new List<int>();

    //敵HP設定
    public void SetHp( BigInteger val )
    {
        this.hp = val;
    }

    //敵HP取得
    public BigInteger GetHp()
    {
        return hp;
    }

    //敵最大HP取得
    public BigInteger GetMaxHp()
    {
        return max_hp;
    }

    //敵ダメージ
    public void Damage( BigInteger val )
    {
        // No lower bound is applied, so hp can drop below zero.
        hp -= val;
    }

    //ボスカード所有枚数
    public int GetCardCount()
    {
        return card_count;
    }

    //ボスカード総所持枚数
    public int GetCardAllCount()
    {
        return card_all_count;
    }

    //ボスカード獲得コイン割合
    public int GetCardPercent()
    {
        return card_percent;
    }

    //ボスカード全件
    public int GetCardMax()
    {
        // The last index of the final tier plus one is the total number of boss sprites, 14 + 1 =
        // 15 in the rare_list example.
        return rare_list[RARE_MAX-1] + 1;
    }

    //カード情報更新
    private void UpdateCardData()
    {
        card_all_count = 0;
        card_count = 0;
        card_percent = 0;

        // Only cards with a positive count contribute: card_count counts bosses owned,
        // card_all_count sums their counts and card_percent sums their percents.
        for(int i=0 ; i<boss_list.Count ; i++)
        {
            int count = boss_list[i].GetCount();
            if( count > 0 )
            {
                card_count++;
                card_percent += boss_list[i].GetPercent();
                card_all_count += count;
            }
        }
    }

    //ボスカードリスト作成
    public void CreateBossList(GameObject content_other)
    {
        boss_list.Clear();
        for( int i=0 ; i<sprite_list.Count ; i++ )
        {
            ScriptOther other = (ScriptOther)Instantiate(Resources.Load<ScriptOther>("Prefab/Other"));
            other.transform.SetParent(content_other.transform, false);
            int percent = 0;
            // The percent is the card's tier number, 1 to 6, taken from the first tier whose last
            // index is at or above i; with 2, 6, 8, ... index 5 lands in tier 2, so percent is 2.
            for( int j=0 ; j<RARE_MAX ; j++ )
            {
                if( i <= rare_list[j] )
                {
                    percent = j + 1;
                    break;
                }
            }
            other.SetData(sprite_list[i].name, sprite_list[i], 0, percent);
            boss_list.Add(other);
        }
        // Saved counts can be merged only once every card exists, and the totals and coin formula
        // are refreshed after the merge, so these three calls must stay in this order.
        SingletonMonoBehaviour<DataBaseManager>.Instance.GetEnemyList(boss_list);

        UpdateCardData();

        SingletonMonoBehaviour<DataManager>.Instance.CalcBaseGold();
    }

    //ボスカード情報更新
    public void UpdateBossList()
    {
        for (int i = 0; i < boss_list.Count; i++)
        {
            boss_list[i].UpdateGUI();
        }
    }

    //ボスカード追加
    public ScriptOther AddEnemy( string name )
    {
        // An unknown name returns null and changes nothing; a found card gets Add(0) and the card
        // totals are recomputed.
        ScriptOther other = boss_list.Find(x => x.GetName() == name);
        if( other != null )
        {
            other.Add(0);
            UpdateCardData();
        }
        return other;
    }

    //スプライト取得
    public Sprite GetSprite(int no = -1)
    {
        int enemy_no = no;

        //指定がない場合は通常の敵の中からランダムで出す
        if (no < 0)
        {
            // With no index, picks among the normal enemy sprites and saves the pick as ENEMYNO;
            // an explicit index is used as given and nothing is saved.
            enemy_no = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(0, enemy_list.Length - 1, pre_no);

            //DBへ保存
            SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("ENEMYNO", enemy_no);
            pre_no = enemy_no;
        }
        return enemy_list[enemy_no];
    }

    //ボスカード取得
    public ScriptOther GetBoss(int no = -1)
    {
        // An index at or past the list end returns null; a negative one means pick by floor.
        if (no >= boss_list.Count)
        {
            return null;
        }

        int boss_no = no;

        //指定がない場合はフロアによって排出するボス
        if( no < 0 )
        {
            // Floors are grouped in blocks of 200 to set the highest eligible tier, capped at
            // index 5: floors 1 to 200 give 0, floor 450 gives 449/200 = 2, so picks run up to
            // rare_list[2].
            int _no = SingletonMonoBehaviour<DataManager>.Instance.GetFloor() - 1;
            _no /= 200;
            _no = Mathf.Min(_no, 5);
            boss_no = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(0, rare_list[_no], this.boss_no);

            //DBへ保存
            SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("ENEMYNO", boss_no);
        }
        // The local boss_no hides the field; assigning to this.boss_no keeps this choice for the
        // next random pick.
        this.boss_no = boss_no;
        return boss_list[boss_no];
    }

    //ボススプライト取得
    public Sprite GetBossRandomSprite()
    {
        // Random.Range with int bounds excludes the maximum, so any index in sprite_list can come
        // out.
        return sprite_list[ UnityEngine.Random.Range(0, sprite_list.Count) ];
    }

    //ボススプライト取得(ガチャ用)
    public Sprite GetTenseiSprite( int val )
    {
        Sprite boss = null;
        // The pool widens with val: up to 600 draws from tiers 1 to 3, up to 800 from tiers 1 to
        // 4, above 800 from tiers 1 to 5.
        if ( val <= 600 )
        {
            boss = boss_list[SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(0, rare_list[2], -1)].GetSprite();
        }
        else if (val <= 800)
        {
            boss = boss_list[SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(0, rare_list[3], -1)].GetSprite();
        }
        else
        {
            boss = boss_list[SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(0, rare_list[4], -1)].GetSprite();
        }
        return boss;
    }

    //かな文字と濁点・半濁点を結合する関数
    private string ToPadding(string str)
    {

        //引数がnullもしくは空のときは、そのまま返す
        if (str == null || str.Length == 0)
            return str;

        // The scan runs right to left and fills dest from its end, so a mark and its base
        // character collapse into one slot; ptr finishes just before the first filled slot, and
        // the last line cuts off the unused front. Two characters か and ゛ thus become the single
        // が.
        char[] dest = new char[str.Length];
        //入力文字列の後ろから処理する
        int ptr = str.Length - 1;
        for (int i = str.Length - 1; 0 <= i; --i)
        {
            //入力された濁点・半濁点結合を行う前の文字
            char before = str[i];

            //入力文字が濁点(゛か結合用濁点)のとき
            if (before == '゛' || before == '\u3099')
            {
                if (0 < i)
                {
                    char c = str[i - 1];
                    // Parity and divisibility by 3 of the previous character's code separate the
                    // plain kana that take the mark from the already-voiced ones in the same
                    // ranges.
                    int kanaN = c % 2;
                    int kanaN3 = c % 3;
                    //か〜ち(カ〜チ)は文字コードが奇数、つ〜と(ツ〜ト)は偶数、は行(ハ行)は3の倍数のとき清音
                    if ((0x304b <= c && c <= 0x3061 && kanaN == 1) ||
                        (0x30ab <= c && c <= 0x30c1 && kanaN == 1) ||
                        (0x3064 <= c && c <= 0x3068 && kanaN == 0) ||
                        (0x30c4 <= c && c <= 0x30c8 && kanaN == 0) ||
                        (0x306f <= c && c <= 0x307b && kanaN3 == 0) ||
                        (0x30cf <= c && c <= 0x30db && kanaN3 == 0) ||
                        c == 'ゝ' || c == 'ヽ')                //繰り返し記号
                    {
                        //「か」+ ゛の文字列は「が」になるが、「が」は「か」より１つ後の文字コードになる
                        dest[ptr--] = (char)(c + 1);
                        // The extra decrement skips the base character, which was consumed
                        // together with the mark.
                        --i;
                    }
                    //ゔ＆ヴ
                    else if (c == 'う' || c == 'ウ')
                    {
                        dest[ptr--] = (char)(c + 78);
                        --i;
                    }
                    //ワ〜ヲに濁点をつけたヷ〜ヺ
                    else if (0x30ef <= c && c <= 0x30f2)
                    {
                        dest[ptr--] = (char)(c + 8);
                        --i;
                    }
                    else
                    {
                        //それ以外の文字に濁点はつかないので、入力文字をそのまま出力文字列に入れる
                        dest[ptr--] = before;
                    }
                }
                else
                {
                    //先頭の濁点は入力文字をそのまま出力文字列に入れる
                    dest[ptr--] = before;
                }
            }
            //入力文字が半濁点(゜か結合用半濁点)のとき
            else if (before == '゜' || before == '\u309a')
            {
                if (0 < i)
                {
                    char c = str[i - 1];
                    int kanaN3 = c % 3;
                    if ((0x306f <= c && c <= 0x307b && kanaN3 == 0) ||        //は行専用で半濁点のみがつく
                        (0x30cf <= c && c <= 0x30db && kanaN3 == 0))        //ハ行専用で半濁点のみがつく
                    {
                        // The semi-voiced form sits two code points after the plain ha-row kana,
                        // one past the voiced form that the dakuten branch makes with c + 1.
                        dest[ptr--] = (char)(c + 2);
                        --i;
                    }
                    else
                    {
                        dest[ptr--] = before;
                    }
                }
                else
                {
                    dest[ptr--] = before;
                }
            }
            else
            {
                //入力文字が濁点・半濁点に関係がないときは、入力文字をそのまま出力する
                dest[ptr--] = before;
            }
        }
        //出力用の配列から結合後の文字列を切り出す
        return new string(dest, ptr + 1, dest.Length - ptr - 1);
    }


    void Awake()
    {
        //プレハブ読み込み
        enemy_list = Resources.LoadAll<Sprite>("Image/Enemy/");
        sprite_list.Clear();
        rare_list.Clear();

        //レア毎にスプライト読み込み
        int cnt = -1;
        // Six rarity folders are loaded in order 1 to 6; cnt starts at -1, so each rare_list entry
        // is a last index rather than a count.
        for (int i=0 ; i<6 ; i++)
        {
            Sprite[] list = Resources.LoadAll<Sprite>("Image/Boss/" + (i+1) + "/");
            cnt += list.Length;
            rare_list.Add(cnt);
            for (int j=0 ; j<list.Length ; j++ )
            {
                sprite_list.Add(list[j]);
            }
        }

        // Sprites load before the duplicate check, so a discarded instance also loads them.
        if (this != SingletonMonoBehaviour<EnemyManager>.Instance)
        {
            Destroy(this);
            return;
        }
        DontDestroyOnLoad(gameObject);
    }

    //敵情報設定
    public void SetData(int floor)
    {
        // HP is floor*10 plus 20*1.02^floor truncated: floor 50 gives 500 + 53 = 553. Each 10th
        // floor is multiplied by 10 and each 100th by 50 instead, so floor 100 gives (1000 +
        // 144)*50 = 57200.
        hp = floor * 10 + (BigInteger)(20 * Math.Pow(1.02d, floor));  //初期HPは指数関数的に求める(暫定)
        
        //節のフロアならHP爆上げ
        if( floor % 100 == 0 )
        {
            hp *= 50;
        }
        //1ボスのフロアならHP上げ
        else if( floor % 10 == 0 )
        {
            hp *= 10;
        }
        // max_hp keeps this starting value, while Damage and SetHp change only hp.
        max_hp = hp;
    }

}
