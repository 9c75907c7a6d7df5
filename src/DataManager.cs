/*
 * Holds the player's progress in memory, loaded from DataBaseManager's Main record in Init, and
 * exposes getters and changers for it. Effects, name, id, login count, review, dia, tensei and the
 * gold reset are written to the database at once, while floor, best floor, gold, total enemies and
 * play time change only in memory until DataBaseManager's SetCreateEnemy or SetSet reads them
 * back. CalcBaseGold derives the coin reward from the floor and EnemyManager's card bonus and is
 * rerun whenever the floor changes. A coroutine started in Init counts play time in seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;
using NCMB;

public class DataManager : SingletonMonoBehaviour<DataManager>
{
    //プレイデータ
    int floor;
    /// <summary>
    /// Snapshot of BEST_FLOOR taken in Init, kept apart from best_floor, which SetBestFloor raises
    /// during play.
    /// </summary>
    int best_floor_db;
    int best_floor;
    int tensei;
    BigInteger gold;
    /// <summary>
    /// The floor-based coin value before the card bonus; base_gold is the same value after it. Both
    /// are set only in CalcBaseGold and stay zero until it first runs.
    /// </summary>
    BigInteger default_gold;
    BigInteger base_gold;
    int dia;
    int total_enemy;
    int total_dia;
    int login_count;
    int play_time;
    int tutorial;
    int review;
    string name;
    string ncmb_id;

    //エフェクト設定
    int effect_attack;
    int effect_coin;
    int effect_heal;
    int effect_damage;

    void Awake()
    {
		// Init runs before the duplicate check, so every instance reads the database;
		// DataBaseManager's Awake must already have opened its connection.
		Init();

        //シングルトン設定
        if( this != SingletonMonoBehaviour<DataManager>.Instance )
        {
            Destroy( this );
            return;
        }
        DontDestroyOnLoad( gameObject );
    }

    //初期化
    public void Init()
    {
        floor = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("FLOOR");
        best_floor = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("BEST_FLOOR");
        best_floor_db = best_floor;
        tensei = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("TENSEI");
        // COIN is stored as text, so it is parsed into BigInteger; text that is not a number makes
        // Parse throw.
        gold = BigInteger.Parse(SingletonMonoBehaviour<DataBaseManager>.Instance.GetString("COIN"));
        dia = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("DIA");
        total_enemy = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("TOTAL_ENEMY");
        total_dia = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("TOTAL_DIA");
        login_count = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("LOGINCOUNT");
        play_time = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("PLAYTIME");
        // Each Init call starts another TimeCoroutine on this component.
        StartCoroutine( TimeCoroutine() );
        tutorial = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("TUTORIAL");
        review = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("REVIEW");
        name = SingletonMonoBehaviour<DataBaseManager>.Instance.GetString("NAME");
        ncmb_id = SingletonMonoBehaviour<DataBaseManager>.Instance.GetString("NCMB_ID");

        //エフェクト設定
        effect_attack = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("EFFECTATTACK");
        effect_coin = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("EFFECTCOIN");
        effect_heal = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("EFFECTHEAL");
        effect_damage = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("EFFECTDAMAGE");
    }

    //プレイ時間加算
    IEnumerator TimeCoroutine()
    {
        while (true)
        {
            // Adds one per second of scaled game time; the total reaches the database only when
            // SetSet reads it.
            yield return new WaitForSeconds(1.0f);
            play_time++;
        }
    }

    //階層を返す
    public int GetFloor()
    {
        return floor;
    }

    //最も進んだ階層を返す
    public int GetBestFloor()
    {
        return best_floor;
    }

    //転生回数を返す
    public int GetTensei()
    {
        return tensei;
    }

    //所持ゴールドを返す
    public BigInteger GetGold()
    {
        return gold;
    }

    //通常表示ゴールドを返す
    public BigInteger GetDefaultGold()
    {
        return default_gold;
    }

    //取得ゴールドを返す
    public BigInteger GetBaseGold()
    {
        return base_gold;
    }

    //所持ジュエルを返す
    public int GetDia()
    {
        return dia;
    }

    //ログイン回数を返す
    public int GetLoginCount()
    {
        return login_count;
    }

    //プレイ時間を返す
    public int GetPlayTime()
    {
        return play_time;
    }

    //NCMB_IDを返す
    public string GetNcmbId()
    {
        return ncmb_id;
    }

    //チュートリアル数
    public int GetTutorial()
    {
        return tutorial;
    }

    //レビュー状態取得
    public int GetReview()
    {
        return review;
    }

    //ボス討伐数を返す
    public int GetTotalEnemy()
    {
        return total_enemy;
    }

    //合計ジュエル取得数
    public int GetTotalDia()
    {
        return total_dia;
    }

    //階層を増やす
    public void AddFloor( int val )
    {
        // The coin reward depends on the floor, so it is recomputed at once.
        floor += val;
        CalcBaseGold();
    }

    //所持ゴールドを増やす
    public void AddGold( BigInteger val )
    {
        gold += val;
    }

    //所持ジュエル
    public void AddDia(int val)
    {
        dia += val;
        // Only gains count toward total_dia; a negative val lowers dia alone. Example: dia 10,
        // AddDia(5) gives dia 15 and total +5; AddDia(-3) then gives 12 with the total unchanged.
        // Both values are saved at once.
        if( val > 0 )
        {
            total_dia += val;
        }
        SingletonMonoBehaviour<DataBaseManager>.Instance.SetDia(dia, total_dia);
    }

    //ボス討伐数
    public void AddEnemy(int val)
    {
        total_enemy += val;
    }

    //ゴールドリセット
    public void ResetGold()
    {
        gold = 0;
        CalcBaseGold();
        // Writes COIN through the BigInteger overload, storing the text 0.
        SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("COIN", gold);
    }

    //攻撃エフェクト
    public int GetEffectAttack()
    {
        return effect_attack;
    }

    //コインエフェクト
    public int GetEffectCoin()
    {
        return effect_coin;
    }

    //回復エフェクト
    public int GetEffectHeal()
    {
        return effect_heal;
    }

    //エネミーダメージ
    public int GetEffectDamage()
    {
        return effect_damage;
    }


    //攻撃エフェクト
    public void SetEffectAttack(int val)
    {
        effect_attack = val;
        SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("EFFECTATTACK", val);
    }

    //コインエフェクト
    public void SetEffectCoin(int val)
    {
        effect_coin = val;
        SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("EFFECTCOIN", val);
    }

    //回復エフェクト
    public void SetEffectHeal(int val)
    {
        effect_heal = val;
        SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("EFFECTHEAL", val);
    }

    //エネミーダメージ
    public void SetEffectDamage(int val)
    {
        effect_damage = val;
        SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("EFFECTDAMAGE", val);
    }

    //名前
    public string GetName()
    {
        return name;
    }

    //名前設定
    public void SetName(string val)
    {
        name = val;
        SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("NAME", val);
    }

    //最大階層の更新
    public void SetBestFloor()
    {
        // Copies the floor without comparing; SetCreateEnemy calls this only when the floor
        // exceeds the best, and saves BEST_FLOOR there.
        best_floor = floor;
    }

    //NCMBID
    public void SetNcmbId(string val)
    {
        ncmb_id = val;
        SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("NCMB_ID", val);
    }

    //ログイン回数設定
    public void SetLoginCount(int val)
    {
        login_count = val;
        SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("LOGINCOUNT", login_count);
    }

    //レビュー設定
    public void SetReview()
    {
        review = 1;
        SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("REVIEW", review);
    }

    //転生
    public void Tensei()
    {
        // Rebirth raises tensei, returns to floor 1, recomputes coin and asks CharactorManager and
        // SkillManager to reset before saving TENSEI; FLOOR itself is saved later by
        // SetCreateEnemy.
        tensei++;
        floor = 1;
        CalcBaseGold();
        SingletonMonoBehaviour<CharactorManager>.Instance.ResetCharactorAll();
        SingletonMonoBehaviour<SkillManager>.Instance.SkillReset();
        SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("TENSEI", tensei);
    }

    //獲得コイン量
    public BigInteger GetGetGold()
    {
        BigInteger acc = base_gold;
        // Skill 6, when active, adds GetAtk(6)/10000 of the base with integer division: base 200
        // and GetAtk 2500 give 200*2500/10000 = 50, so the result is 250.
        if (SingletonMonoBehaviour<SkillManager>.Instance.GetSkill(6))
        {
            acc += acc * SingletonMonoBehaviour<SkillManager>.Instance.GetAtk(6) / 10000;
        }
        return acc;
    }

    //基礎コイン計算
    public void CalcBaseGold()
    {
        // The reward is (floor-1)/5 in integer math plus 1.02^(floor/1.2) truncated, then the card
        // percent added on top. Floor 61 gives 60/5 = 12 plus 1.02^50.83 ≈ 2.73, truncated to 2,
        // so default_gold is 14; a 30 percent card bonus adds 14*30/100 = 4 for a base_gold of 18.
        // EnemyManager must exist before this runs.
        base_gold = (floor - 1) / 5;
        base_gold += (BigInteger) Math.Pow(1.02d, floor / 1.2d);
        default_gold = base_gold;
        base_gold += base_gold * SingletonMonoBehaviour<EnemyManager>.Instance.GetCardPercent() / 100;
    }
}
