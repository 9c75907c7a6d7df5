/*
 * Stores game state in a local SQLite file through one long-lived component that builds SQL text
 * by concatenation and runs it with SqliteDatabase.ExecuteQuery. The Main table is read through
 * its first row and updated without a WHERE clause, so it acts as a single record of settings and
 * progress; Charactor, Ability, Enemy and Skill hold per-item rows keyed by NO or NAME.
 * SetCreateEnemy and SetSet pull live values from the DataManager and EnemyManager singletons, so
 * those must exist before a save. GetTakeOverSQL turns five tables into DELETE and INSERT
 * statements that ExecuteQuery can replay.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Mono.Data.Sqlite;
using UnityEngine;
using UnityEngine.UI;
using NCMB;

public class DataBaseManager : SingletonMonoBehaviour<DataBaseManager>
{

    /// <summary>
    /// Opened once in Awake and shared by every query method, so any call must come after that
    /// Awake has run on the surviving instance.
    /// </summary>
    private SqliteDatabase sqlDB;

    void Awake()
    {
		Debug.Log("databasemanger_awake");

		// Only the instance the singleton base reports as Instance carries on; a duplicate removes
		// this component and returns before opening a second connection.
		if ( this != SingletonMonoBehaviour<DataBaseManager>.Instance )
		{
		    Destroy( this );
		    return ;
		}
		// Keeps the object across scene loads so one connection serves every scene.
		DontDestroyOnLoad( gameObject );

        //DB構築(Clicker.db)
        //DataBaseへアクセスするための変数
        sqlDB = new SqliteDatabase("clicker.db");
    }

    //SQL文字列リテラル用にシングルクォートをエスケープ
    private static string Escape(string val)
    {
        // Doubling each single quote lets the value sit inside a quoted SQL literal, so it's
        // becomes it''s; null is handed back unchanged.
        return val == null ? val : val.Replace("'", "''");
    }

    //指定テーブルへ数値を送信
    public void SetData(string field, BigInteger val)
    {
		// The field name goes into the SQL unquoted and must be an existing Main column. The
		// number is stored as quoted text, so values past 64-bit range survive; int arguments also
		// land here through the implicit int-to-BigInteger conversion.
		string query = "update Main set " + field + " = '" + val.ToString() + "'";
		sqlDB.ExecuteQuery(query);
    }

    //指定テーブルへ数値を送信
    public void SetData(string field, string val)
    {
		string query = "update Main set " + field + " = '" + Escape(val) + "'";
		sqlDB.ExecuteQuery(query);
    }

    //指定テーブルへ数値を送信
    public void SetData(string field, DateTime val)
    {
		// Uses the same year/month/day hour:minute:second pattern as SetCoolTime, SetSet and the
		// defaults in Reset.
		string query = "update Main set " + field + " = '" + val.ToString( "yyyy/MM/dd HH:mm:ss" ) + "'";
		sqlDB.ExecuteQuery(query);
    }

    //数値受け取り
    public int GetInt(string field)
    {
		string query = "select " + field + " from Main";
		// Only the first row is read, and the cell is cast straight to int, so the stored value
		// must come back boxed as an int; an empty Main throws on Rows[0].
		return (int)sqlDB.ExecuteQuery(query).Rows[0][field];
    }

    //数値受け取り
    public string GetString(string field)
    {
		string query = "select " + field + " from Main";
		// DataRow returns null for an unknown column, so the cast yields null rather than throwing
		// when the column is absent from the result.
		return (string)sqlDB.ExecuteQuery(query).Rows[0][field];
    }

    //入手したキャラクターの追加
    public void AddChara(int no)
    {
		// A newly obtained character starts at level 1 with count 1, visible, and both SUB columns
		// at 0.
		string query = "insert into Charactor(NO,LEVEL,COUNT,VISIBLE,SUB1,SUB2) values( " + no.ToString() + ",1,1,1,0,0 )";
		sqlDB.ExecuteQuery(query);
    }

    //キャラクター更新
    public void SetChara(int no, int level)
    {
		string query = "update Charactor set LEVEL = " + level.ToString() + " Where NO = " + no.ToString();
		sqlDB.ExecuteQuery(query);
    }

    //キャラクター更新
    public void SetCharaCount(int no, int count)
    {
		string query = "update Charactor set COUNT = " + count.ToString() + " Where NO = " + no.ToString();
		sqlDB.ExecuteQuery(query);
    }

    //キャラクター更新
    public void SetCharaVisible(int no, int visible)
    {
		string query = "update Charactor set VISIBLE = " + visible.ToString() + " Where NO = " + no.ToString();
		sqlDB.ExecuteQuery(query);
    }

    //キャラクター更新
    public void SetCharaFavorite(int no, int favorite)
    {
		string query = "update Charactor set SUB1 = " + favorite.ToString() + " Where NO = " + no.ToString();
		sqlDB.ExecuteQuery(query);
    }

    //キャラクター更新
    public void SetCharaTarget(int no, int target)
    {
		// SUB2 stores the inverse of the argument: 0 is written as 1 and any other value as 0.
		string query = "update Charactor set SUB2 = " + (target==0?1:0).ToString() + " Where NO = " + no.ToString();
		sqlDB.ExecuteQuery(query);
    }

    //キャラクター一覧取得
    public void GetCharaList(List<ScriptPlayer> list)
    {
        // The caller's list is emptied and refilled with one new Player prefab per Charactor row,
        // in NO order.
        list.Clear();

		string query = "select * from Charactor Order By NO";
		DataTable data_table = sqlDB.ExecuteQuery(query);

        for (int i = 0; i < data_table.Rows.Count; i++)
        {
            GameObject obj = (GameObject)Instantiate(Resources.Load<GameObject>("Prefab/Player"));
            // Passing false to SetParent keeps the prefab's local layout instead of its world
            // position under PlayManager's canvas.
            obj.transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetCanvas().transform, false);
            obj.GetComponent<ScriptPlayer>().SetData((int)data_table.Rows[i]["NO"], (int)data_table.Rows[i]["LEVEL"], (int)data_table.Rows[i]["COUNT"],
                (int)data_table.Rows[i]["VISIBLE"], (int)data_table.Rows[i]["SUB1"], (int)data_table.Rows[i]["SUB2"]);
            list.Add(obj.GetComponent<ScriptPlayer>());
        }

    }

    //入手した能力の追加
    public void AddAbility(int chara_no, int no, int kind, int rare, int value)
    {
		string query = "insert into Ability(CHARANO, NO, KIND, RARE, VALUE, SUB1, SUB2) values( " + chara_no.ToString() + "," + no.ToString() + "," + kind.ToString() + "," + rare.ToString()
            + "," + value.ToString() + ",0,0 )";
		sqlDB.ExecuteQuery(query);
    }

    //能力変更
    public void SetAbility(int chara_no, int no, int kind, int rare, int value)
    {
		string query = "update Ability set KIND = " + kind.ToString() + ", RARE = " + rare.ToString() + ", VALUE = " + value.ToString()
            + " Where NO = " + no.ToString() + " and CHARANO = " + chara_no.ToString();
		sqlDB.ExecuteQuery(query);
    }

    //能力リスト取得(指定したキャラの能力全部)
    public List<AbilityManager.AbilityData> GetAbilityList(int chara_no)
    {
        List<AbilityManager.AbilityData> list = new List<AbilityManager.AbilityData>();
		// Rows come back in NO order and only NO, KIND, RARE and VALUE reach AbilityData; a
		// character with no rows yields an empty list.
		string query = "select * from Ability Where CHARANO = " + chara_no.ToString() + " Order By NO ";
		DataTable data_table = sqlDB.ExecuteQuery(query);

        for( int i=0 ; i<data_table.Rows.Count ; i++ )
        {
            list.Add(new AbilityManager.AbilityData(
                (int)data_table.Rows[i]["NO"], 
                (int)data_table.Rows[i]["KIND"], 
                (int)data_table.Rows[i]["RARE"], 
                (int)data_table.Rows[i]["VALUE"]));
        }
        return list;
    }


    //敵追加
    public void AddEnemy(string name, int count)
    {
		// The name is escaped because it is the only user text here placed inside quotes; the
		// counts are plain integers.
		string query = "insert into Enemy(NAME, COUNT, SUB1, SUB2) values( '" + Escape(name) + "'," + count.ToString() + ",0,0 )";
		sqlDB.ExecuteQuery(query);
    }

    //敵更新
    public void UpdateEnemy(string name, int count)
    {
		string query = "update Enemy set COUNT = " + count.ToString() + " Where NAME = '" + Escape(name) + "'";
		sqlDB.ExecuteQuery(query);
    }

    //敵リスト取得
    public void GetEnemyList(List<ScriptOther> list)
    {
		// Stored rows are merged into the existing entries by name: unmatched rows are skipped,
		// the list is not cleared, and each match receives its saved COUNT through Add.
		string query = "select * from Enemy";
		DataTable data_table = sqlDB.ExecuteQuery(query);

        for (int i = 0; i < data_table.Rows.Count; i++)
        {
            ScriptOther other = list.Find(x => x.GetName() == (string)data_table.Rows[i]["NAME"]);
            if (other != null)
            {
                other.Add((int)data_table.Rows[i]["COUNT"]);
            }
        }
    }

    //スキルレベル更新
    public void SetSkill(int no, int level)
    {
		string query = "update Skill set LEVEL = " + level.ToString() + " Where NO = " + no.ToString();
		sqlDB.ExecuteQuery(query);
    }

    //スキルレベル取得
    public int GetSkill(int no)
    {
		string query = "select LEVEL from Skill Where NO = " + no.ToString();
		// Reads the first matching row, so a NO with no Skill row throws on Rows[0].
		return (int)sqlDB.ExecuteQuery(query).Rows[0]["LEVEL"];
    }

    //クールタイム更新
    public void SetCoolTime(int no, DateTime time)
    {
		string query = "update Skill set COOLTIME = '" + time.ToString("yyyy/MM/dd HH:mm:ss") + "' Where NO = " + no.ToString();
		sqlDB.ExecuteQuery(query);
    }

    //クールタイム取得
    public string GetCoolTime(int no)
    {
		string query = "select COOLTIME from Skill Where NO = " + no.ToString();
		return (string)sqlDB.ExecuteQuery(query).Rows[0]["COOLTIME"];
    }


    //保存するタイミングで使うデータまとめて更新
    public void SetCreateEnemy(bool crush = false)
    {
        string query;
        // BEST_FLOOR is saved only when the current floor beats the in-memory best, after
        // SetBestFloor raises it. With crush set, the total-enemy counter goes up before the query
        // reads it, so TOTAL_ENEMY is saved already incremented. Example: floor 12, best 10, crush
        // true saves FLOOR 12, BEST_FLOOR 12, the enemy HP and the new total. ENEMYHP is quoted
        // because it is a BigInteger written as text.
        if (SingletonMonoBehaviour<DataManager>.Instance.GetFloor() > SingletonMonoBehaviour<DataManager>.Instance.GetBestFloor())
        {
            SingletonMonoBehaviour<DataManager>.Instance.SetBestFloor();
            if ( crush )
            {
                SingletonMonoBehaviour<DataManager>.Instance.AddEnemy(1);
                query = "update Main set FLOOR = " + SingletonMonoBehaviour<DataManager>.Instance.GetFloor().ToString()
                        + ",BEST_FLOOR = " + SingletonMonoBehaviour<DataManager>.Instance.GetBestFloor() + ", ENEMYHP = '"
                        + SingletonMonoBehaviour<EnemyManager>.Instance.GetHp().ToString() + "', TOTAL_ENEMY = " + SingletonMonoBehaviour<DataManager>.Instance.GetTotalEnemy();
            }
            else
            {
                query = "update Main set FLOOR = " + SingletonMonoBehaviour<DataManager>.Instance.GetFloor().ToString()
                        + ",BEST_FLOOR = " + SingletonMonoBehaviour<DataManager>.Instance.GetBestFloor() + ", ENEMYHP = '"
                        + SingletonMonoBehaviour<EnemyManager>.Instance.GetHp().ToString() + "'";
            }
        }
        else
        {
            if (crush)
            {
                SingletonMonoBehaviour<DataManager>.Instance.AddEnemy(1);
                query = "update Main set FLOOR = " + SingletonMonoBehaviour<DataManager>.Instance.GetFloor().ToString() + ", ENEMYHP = '"
                        + SingletonMonoBehaviour<EnemyManager>.Instance.GetHp().ToString() + "', TOTAL_ENEMY = " + SingletonMonoBehaviour<DataManager>.Instance.GetTotalEnemy();
            }
            else
            {
                query = "update Main set FLOOR = " + SingletonMonoBehaviour<DataManager>.Instance.GetFloor().ToString() + ", ENEMYHP = '"
                        + SingletonMonoBehaviour<EnemyManager>.Instance.GetHp().ToString() + "'";
            }

        }
        sqlDB.ExecuteQuery(query);

    }


    //ダイヤ更新
    public void SetDia(int dia, int total_dia)
    {
        string query = "update Main set DIA = '" + dia.ToString() + "'";
        // TOTAL_DIA is written only when the total is positive; at 0 or below only DIA changes.
        if (total_dia > 0)
        {
            query += ", TOTAL_DIA = '" + total_dia.ToString() + "'";
        }
        sqlDB.ExecuteQuery(query);
    }


    //セーブタイミングで使うデータまとめて更新
    public void SetSet()
    {
        // Saves coin, enemy HP, the current local time and the seconds counted by DataManager's
        // play-time coroutine in one statement.
        string query = "update Main set COIN = '" + SingletonMonoBehaviour<DataManager>.Instance.GetGold().ToString()
                        + "', ENEMYHP = '" + SingletonMonoBehaviour<EnemyManager>.Instance.GetHp().ToString()
                        + "', LASTTIME = '" + DateTime.Now.ToString( "yyyy/MM/dd HH:mm:ss" )
                        + "', PLAYTIME = " + SingletonMonoBehaviour<DataManager>.Instance.GetPlayTime();
        sqlDB.ExecuteQuery(query);
    }

    /// <summary>
    /// Appends, without clearing the list, a DELETE and then one INSERT per row for each table in
    /// fixed order: ABILITY, CHARACTOR, ENEMY, MAIN, SKILL.
    /// </summary>
    public void GetTakeOverSQL(List<string> sql_list)
    {
        MakeTakeOver("ABILITY", sql_list);
        MakeTakeOver("CHARACTOR", sql_list);
        MakeTakeOver("ENEMY", sql_list);
        MakeTakeOver("MAIN", sql_list);
        MakeTakeOver("SKILL", sql_list);
    }

    private void MakeTakeOver(string table_name, List<string> list)
    {
        //表データ取得
        string query = "select * from " + table_name;
        DataTable data_table = sqlDB.ExecuteQuery(query);

        //列取得
        List<string> column_list = new List<string>();
        string insert_sql = "";

        //テーブル削除
        list.Add("DELETE FROM " + table_name);
        // The header is built once per table from the result's column names, each wrapped in
        // double quotes.
        insert_sql += "INSERT INTO " + table_name + "(";
        for( int j=0 ; j<data_table.Columns.Count ; j++ )
        {
            if (j != 0)
            {
                insert_sql += ",";
            }
            insert_sql += "\"" + data_table.Columns[j] + "\"";
            column_list.Add(data_table.Columns[j]);
        }
        insert_sql += ")values(";

        //行取得
        for( int i = 0 ; i < data_table.Rows.Count ; i++)
        {
            query = "";
            // Each cell is turned into text and wrapped in double quotes with inner double quotes
            // doubled, so a"b becomes "a""b". Values are looked up by name through column_list,
            // keeping them in the same order as the header.
            for( int j=0 ; j<data_table.Rows[i].Count ; j++ )
            {
                if (j != 0)
                {
                    query += ",";
                }
                query += "\"" + data_table.Rows[i][column_list[j]].ToString().Replace("\"", "\"\"") + "\"";
            }
            query += ")";
            // An empty table still produces its DELETE but no INSERT.
            list.Add(insert_sql + query);
        }
    }

    /// <summary>
    /// Runs any SQL text as given, such as the statements built by GetTakeOverSQL.
    /// </summary>
    public void ExecuteQuery(string str)
    {
        sqlDB.ExecuteQuery(str);
    }

    /// <summary>
    /// Returns Main to its defaults column by column, then empties Charactor, Ability and Enemy and
    /// resets every skill's cooldown time; skill levels are not written here.
    /// </summary>
    public void Reset()
    {
        //メインデータ
        SetData("SE", 7);
        SetData("BGM", 7);
        SetData("VOICE", 7);
        SetData("NAME", "");
        SetData("REVIEW", 0);
        SetData("LOGINCOUNT", 0);
        SetData("LASTTIME", "2000/01/01 00:00:00");
        SetData("PLAYTIME", 0);
        SetData("LOGINDATE", 20000101);
        SetData("TUTORIAL", 0);

        SetData("EFFECTATTACK", 1);
        SetData("EFFECTCOIN", 1);
        SetData("EFFECTHEAL", 1);
        SetData("EFFECTDAMAGE", 1);

        // COIN and ENEMYHP take the string overload so their default is the text 0, which
        // BigInteger.Parse in DataManager.Init accepts.
        SetData("COIN", "0");
        SetData("DIA", 0);
        SetData("FLOOR", 1);
        SetData("BEST_FLOOR", 1);
        SetData("TENSEI", 0);
        SetData("ENEMYHP", "0");
        SetData("ENEMYNO", -1);

        SetData("NCMB_ID", "");

        //キャラ
        string query = "Delete From Charactor";
		sqlDB.ExecuteQuery(query);
        query = "Update Charactor Set COUNT = 1";
        sqlDB.ExecuteQuery(query);

        //スキル
        query = "Delete From Ability";
        sqlDB.ExecuteQuery(query);
        // The reset cooldown uses the same date text format that SetCoolTime writes.
        query = "Update Skill Set COOLTIME = '2000/01/01 00:00:00'";
        sqlDB.ExecuteQuery(query);

        //敵
        query = "Delete From Enemy";
        sqlDB.ExecuteQuery(query);
    }

}
