/*
 * Talks to an NCMB cloud backend for the leaderboard, a database backup and moving save data
 * between devices. FetchRanking pulls the top non-cheat records into rankingDataList; when given a
 * callback, it chains FetchRank to count records above the player's best floor and only then
 * invokes the callback. SaveHighScore creates or updates the player's record, then triggers that
 * refresh plus a one-time backup. MakeTakeOverCode uploads the local database as SQL statements
 * under a random password, and TakeOver replays them on another device. FetchRanking,
 * SaveHighScore and TakeOver first check reachability through CheckNCMBValid.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class RankingManager : MonoBehaviour
{
    string rankingClassName = "Ranking";
    /// <summary>
    /// Upper bound on how many records one ranking fetch returns.
    /// </summary>
    int count = 1000;
    /// <summary>
    /// Zero until FetchRank completes, then the player's 1-based position, or -1 when the count
    /// request failed.
    /// </summary>
    int current_rank = 0;
    public static RankingManager Instance;

    List<RankingData> rankingDataList = new List<RankingData>();
    RankingData friend_data;
    /// <summary>
    /// Cleared after the first backup this instance sends, so SaveHighScore triggers MakeBackup at
    /// most once per instance.
    /// </summary>
    bool send_backup = true;
    string take_over_code = "";
    string take_over_psw = "";

    /// <summary>
    /// Set true only after a successful fetch; a failed fetch sets it false but leaves the previous
    /// list in place.
    /// </summary>
    public bool IsRankingDataValid { get; private set; } = false;

    // 起動時初整理
    public void Awake()
    {
        if (Instance != null)
        {
            Destroy(this.gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
            CheckNCMBValid();
        }
        FetchRanking();
    }

    // ランキング取得
    void FetchRanking(UnityAction callback = null)
    {
        // When offline, the callback is invoked at once against the unchanged list and rank.
        if (!CheckNCMBValid())
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }

        NCMB.NCMBQuery<NCMB.NCMBObject> query = new NCMB.NCMBQuery<NCMB.NCMBObject>(rankingClassName);
        // Lists only records whose Cheat field is 0, highest Floor first, at most count of them.
        query.WhereEqualTo("Cheat", 0);
        query.OrderByDescending("Floor");
        query.Limit = count;

        query.FindAsync((List<NCMB.NCMBObject> objList, NCMB.NCMBException e) =>
        {
            if (e != null)
            {
                IsRankingDataValid = false;
            }
            else
            {
                // Ranks follow the returned order from 1, so equal floors still get consecutive,
                // distinct numbers.
                int rank = 1;
                rankingDataList.Clear();
                foreach (NCMB.NCMBObject obj in objList)
                {
                    rankingDataList.Add(new RankingData(
                        rank++,
                        obj["Name"] as string,
                        System.Convert.ToInt32(obj["Floor"]),
                        System.Convert.ToInt32(obj["Tensei"]),
                        System.Convert.ToInt32(obj["Chara"]),
                        System.Convert.ToInt32(obj["Other"]),
                        obj["Atk"] as string,
                        obj.ObjectId
                        ));
                }
                IsRankingDataValid = true;
            }
            // With a callback, the rank count runs next and the callback fires only after it, so
            // callers see both the list and current_rank refreshed.
            if (callback != null)
            {
                FetchRank(callback);
            }

        });
    }

    void FetchRank(UnityAction callback = null)
    {
        NCMB.NCMBQuery<NCMB.NCMBObject> query = new NCMB.NCMBQuery<NCMB.NCMBObject>(rankingClassName);
        query.WhereEqualTo("Cheat", 0);
        // The comparison is strictly greater, so records tied with the local best floor are not
        // counted: three records above a best floor of 120 give current_rank 4.
        query.WhereGreaterThan("Floor", SingletonMonoBehaviour<DataManager>.Instance.GetBestFloor());


        query.CountAsync((int count, NCMB.NCMBException e) =>
        {
            if (e != null)
            {
                current_rank = -1;
            }
            else
            {
                current_rank = count + 1;
            }
            if (callback != null)
            {
                callback();
            }
        });
    }

    // 現在の順位を取得
    public int GetRank()
    {
        return current_rank;
    }

    public bool FetchFriend()
    {
        bool find = false;
        // Needs at least two ranking entries; with one or none, friend_data keeps its old value
        // and false is returned.
        if (1 < rankingDataList.Count)
        {
            // current_rank - 1 is the zero-based list index of the player's own rank; it is -1
            // before any rank fetch and -2 after a failed one.
            friend_data = rankingDataList[SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(0, rankingDataList.Count - 1, current_rank - 1)];
            find = true;
        }
        return find;
    }

    public RankingData GetFriendData()
    {
        return friend_data;
    }

    // ランキング用のデータ送信
    public void SaveHighScore(UnityAction callback = null)
    {
        // Every value is gathered before the offline and floor checks below.
        string name = SingletonMonoBehaviour<DataManager>.Instance.GetName();
        int floor = SingletonMonoBehaviour<DataManager>.Instance.GetBestFloor();
        int tensei = SingletonMonoBehaviour<DataManager>.Instance.GetTensei();
        int chara = SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerList().Count;
        int other = SingletonMonoBehaviour<EnemyManager>.Instance.GetCardCount();
        string ncmbid = SingletonMonoBehaviour<DataManager>.Instance.GetNcmbId();
        int login = SingletonMonoBehaviour<DataManager>.Instance.GetLoginCount();
        int playtime = SingletonMonoBehaviour<DataManager>.Instance.GetPlayTime();
        System.Numerics.BigInteger atk = SingletonMonoBehaviour<SkillManager>.Instance.GetAtk(0);
        int totalenemy = SingletonMonoBehaviour<DataManager>.Instance.GetTotalEnemy();
        int totaldia = SingletonMonoBehaviour<DataManager>.Instance.GetTotalDia();

        // A best floor of 0 or less is never posted.
        if (!CheckNCMBValid() || floor <= 0)
        {
            return;
        }

        // 2000F超は1Fあたり30秒ルール
        if (2000 < floor)
        {
            // Integer division applies: floor 2500 with playtime 70000 gives 28, under 30, so
            // nothing is sent. This guard applies only above floor 2000.
            if ((playtime / floor) < 30)
            {
                return;
            }
        }
        // 転生は5分ルール
        if (0 < tensei)
        {
            // Each tensei needs 300 units of playtime: tensei 3 passes with playtime 900 (900 / 3
            // = 300) but not with 899 (299).
            if ((playtime / tensei) < 300)
            {
                return;
            }
        }

        NCMB.NCMBObject post;
        // With no stored id, a new record is created with Cheat set to 0, and its server-assigned
        // ObjectId is stored through DataManager on success.
        if (ncmbid == null || ncmbid == "")
        {
            post = new NCMB.NCMBObject(rankingClassName);
            post["Name"] = name;
            post["Floor"] = floor;
            post["Tensei"] = tensei;
            post["Chara"] = chara;
            post["Other"] = other;
            post["LoginCount"] = login;
            post["PlayTime"] = playtime;
            // The "0" format writes the whole integer without separators, the form RankingData
            // later reads back with BigInteger.Parse.
            post["Atk"] = atk.ToString("0");
            post["TotalEnemy"] = totalenemy;
            post["TotalDia"] = totaldia;
            post["Cheat"] = 0;
            post.SaveAsync((NCMB.NCMBException e) =>
            {
                if (e == null)
                {
                    SingletonMonoBehaviour<DataManager>.Instance.SetNcmbId(post.ObjectId);
                    // The refresh and the one-time backup happen only when a callback was
                    // supplied; without one, the save posts the score and nothing more.
                    if (callback != null)
                    {
                        FetchRanking(callback);
                        if (send_backup)
                        {
                            MakeBackup();
                            send_backup = false;
                        }
                    }
                }
            });
            return;
        }
        else
        {
            // Setting ObjectId to the stored id makes this save target the existing record; Cheat
            // is not written on this path.
            post = new NCMB.NCMBObject(rankingClassName);
            post["Name"] = name;
            post["Floor"] = floor;
            post["Tensei"] = tensei;
            post["Chara"] = chara;
            post["Other"] = other;
            post["LoginCount"] = login;
            post["PlayTime"] = playtime;
            post["Atk"] = atk.ToString("0");
            post["TotalEnemy"] = totalenemy;
            post["TotalDia"] = totaldia;
            post.ObjectId = ncmbid;
            post.SaveAsync(e =>
            {
                if (e == null)
                {
                    if (callback != null)
                    {
                        FetchRanking(callback);
                        if (send_backup)
                        {
                            MakeBackup();
                            send_backup = false;
                        }
                    }
                }
            });
            return;
        }
    }

    /// <summary>
    /// Returns the live list, which the next successful fetch clears and refills in place.
    /// </summary>
    public List<RankingData> GetRanking()
    {
        return rankingDataList;
    }

    void MakeBackup()
    {
        // GetTakeOverSQL fills the list with the SQL statements that make up the backup.
        List<string> querys = new List<string>();
        SingletonMonoBehaviour<DataBaseManager>.Instance.GetTakeOverSQL(querys);

        NCMB.NCMBObject post = new NCMB.NCMBObject("Backup");
        // The first backup stores its ObjectId under BACKUPID; later backups overwrite that same
        // object, and their errors are ignored.
        string back_id = PlayerPrefs.GetString("BACKUPID");
        if (back_id == null || back_id == "")
        {
            post["NAME"] = SingletonMonoBehaviour<DataManager>.Instance.GetName();
            post["SQL"] = new System.Collections.ArrayList(querys);
            post.SaveAsync((NCMB.NCMBException e) =>
            {
                if (e == null)
                {
                    PlayerPrefs.SetString("BACKUPID", post.ObjectId);
                    PlayerPrefs.Save();
                }
            });
        }
        else
        {
            post["NAME"] = SingletonMonoBehaviour<DataManager>.Instance.GetName();
            post["SQL"] = new System.Collections.ArrayList(querys);
            post.ObjectId = back_id;
            post.SaveAsync((NCMB.NCMBException e) => { });
        }
    }

    bool CheckNCMBValid()
    {
        // Only device reachability is checked; a reachable network with an unresponsive server
        // still returns true.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogWarning("ネットワーク接続がありません。");
            return false;
        }
        return true;
    }

    public void ChangeName(string name)
    {
        string ncmb_id = SingletonMonoBehaviour<DataBaseManager>.Instance.GetString("NCMB_ID");
        // An empty id sends no request; otherwise a save carrying only Name targets the record
        // with that id, and errors are ignored.
        if (ncmb_id != "")
        {
            NCMB.NCMBObject post = new NCMB.NCMBObject(rankingClassName);
            post["Name"] = name;
            post.ObjectId = ncmb_id;
            post.SaveAsync(e =>
            {
            });
        }
    }

    // 引き継ぎコード取得
    public string GetTakeOverCode()
    {
        return take_over_code;
    }

    // パスワード
    public string GetTakeOverPsw()
    {
        return take_over_psw;
    }

    public void MakeTakeOverCode(UnityAction callback)
    {
        // The password is kept in a field so GetTakeOverPsw can return it alongside the code once
        // the callback runs.
        take_over_psw = GeneratePassword();


        List<string> querys = new List<string>();
        SingletonMonoBehaviour<DataBaseManager>.Instance.GetTakeOverSQL(querys);

        NCMB.NCMBObject post = new NCMB.NCMBObject("TakeOver");
        post["NAME"] = SingletonMonoBehaviour<DataManager>.Instance.GetName();
        post["SQL"] = new System.Collections.ArrayList(querys);
        post["PSW"] = take_over_psw;
        // USE 0 marks the transfer as unapplied; TakeOver matches only such records and flags them
        // with 1 after applying one.
        post["USE"] = 0;
        post.SaveAsync((NCMB.NCMBException e) =>
        {
            if (e == null)
            {
                // The transfer code is the server ObjectId. The callback runs only after the code
                // is set and saved under TAKEOVERCODE, and not at all if the save fails.
                take_over_code = post.ObjectId;
                if (take_over_code != "")
                {
                    PlayerPrefs.SetString("TAKEOVERCODE", take_over_code);
                    PlayerPrefs.Save();
                    callback();
                }
            }
        });
    }

    public string GeneratePassword()
    {
        string characters = "23456789abcdefghijkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ";
        string code = "";
        int count = 8;
        using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
        {
            byte[] buffer = new byte[4];
            for (int i = 0; i < count; ++i)
            {
                rng.GetBytes(buffer);
                // Each symbol comes from four fresh random bytes read as an unsigned int and
                // reduced modulo 56.
                int index = (int)(System.BitConverter.ToUInt32(buffer, 0) % (uint)characters.Length);
                code += characters[index].ToString();
            }
        }
        return code;
    }

    public void TakeOver(string code, string psw, UnityAction callback)
    {
        // When offline, this returns without calling the callback.
        if (!CheckNCMBValid())
        {
            return;
        }

        NCMB.NCMBQuery<NCMB.NCMBObject> query = new NCMB.NCMBQuery<NCMB.NCMBObject>("TakeOver");
        query.WhereEqualTo("objectId", code);
        // An empty password matches only transfers whose PSW is null.
        if (psw != "")
        {
            query.WhereEqualTo("PSW", psw);
        }
        else
        {
            query.WhereEqualTo("PSW", null);
        }
        query.WhereEqualTo("USE", 0);
        query.Limit = 1;

        query.FindAsync((List<NCMB.NCMBObject> objList, NCMB.NCMBException ex) =>
        {
            if (ex == null)
            {
                // The callback fires only when no unapplied transfer matches, for example with a
                // wrong code, a wrong password or one already used; a match never reaches it.
                if (objList.Count <= 0)
                {
                    callback();
                }
                foreach (NCMB.NCMBObject obj in objList)
                {
                    System.Collections.ArrayList list = (System.Collections.ArrayList)obj["SQL"];
                    for (int i = 0; i < list.Count; ++i)
                    {
                        // Each stored statement is replayed against the local database in upload
                        // order.
                        SingletonMonoBehaviour<DataBaseManager>.Instance.ExecuteQuery(list[i] as string);
                    }
                    // After the replay, ENEMY rows whose NAME uses one spelling variant are
                    // rewritten to the other.
                    SingletonMonoBehaviour<DataBaseManager>.Instance.ExecuteQuery("UPDATE ENEMY SET NAME = \"た～ろう\" WHERE NAME = \"た〜ろう\"");

                    // 使用済みにする
                    NCMB.NCMBObject post = new NCMB.NCMBObject("TakeOver");
                    // Flags the matched transfer as used, so TakeOver's USE 0 filter rejects the
                    // same code afterwards.
                    post["USE"] = 1;
                    post.ObjectId = code;
                    post.Save();

                    Application.Quit();
                }
            }
        });
    }
}
