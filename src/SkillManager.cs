/*
 * Keeps one SkillData per skill in skill_list, built in Init from the levels DataBaseManager
 * returns, and routes the button, level-up, reset and lookup calls to those entries. The skill
 * constants index skill_list and script_skill_list directly, and button_list at the constant minus
 * one, because the tap skill has no button. OnUseSkill shows a cut-in and uses DOVirtual delays to
 * schedule each skill's voice, effects and sounds. While the Sakuya button reports its skill as
 * running, Update spawns knives on a timer. Level changes recompute the stored attack value
 * through CalcAtk and write the level back to DataBaseManager.
 */
using System.Collections.Generic;
using PrefabsCache;
using UnityEngine;
using UnityEngine.UI;
using System.Numerics;
using DG.Tweening;
using Vector2 = UnityEngine.Vector2;
using Quaternion = UnityEngine.Quaternion;

public class SkillManager : SingletonMonoBehaviour<SkillManager>
{
    /// <summary>
    /// Indexed by skill constant minus one: GetSkill uses val - 1 and SkillData passes skill - 1 to
    /// SetButtonEnable.
    /// </summary>
    public ScriptSkillButton[] button_list;                             //スキルボタンのゲームオブジェクト
    GameObject cutin;                                                   //カットインのゲームオブジェクト

    /// <summary>
    /// Indexed by skill constant; Unlock skips index 0, and Init and UpdateScriptSkill visit every
    /// element.
    /// </summary>
    public ScriptSkill[] script_skill_list;                             //スキル機能のスクリプト
    /// <summary>
    /// Seconds left until the next knife. OnUseSkill sets it to 1 and Update resets it to 0.2, so
    /// the first knife comes after one second and later ones every 0.2 seconds.
    /// </summary>
    float sakuya_time;                                                  //咲夜のタイマー
    /// <summary>
    /// Counts the knives spawned since the last use; modulo 4 it picks the value passed to
    /// ScriptKnife.SetData, cycling 0,1,2,3.
    /// </summary>
    int knife_count;                                                    //咲夜のナイフの数

    /// <summary>
    /// These values are list indexes and also the id SkillData passes to DataBaseManager.SetSkill,
    /// so their order must match the Add order in Init.
    /// </summary>
    public const int SKILL_TAP = 0;                                     //スキルの種類
    public const int SKILL_MARISA = 1;
    public const int SKILL_SAKUYA = 2;
    public const int SKILL_MEIRIN = 3;
    public const int SKILL_AYA = 4;
    public const int SKILL_TEI = 5;
    public const int SKILL_NAZU = 6;
    public const int SKILL_YOUMU = 7;

    private void Awake()
    {
        Init();
        // A second copy removes only this component and returns, so the first instance is the one
        // kept across scene loads.
        if (this != Instance)
        {
            Destroy(this);
            return;
        }

        DontDestroyOnLoad(this.gameObject);
    }

    private void Init()
    {
        // Clearing first keeps a repeated Init from appending a second set of eight entries.
        skill_list.Clear();
        SkillData data;
        // Arguments are id, saved level, title, note, icon from the tohosd_16 sheet and unlock
        // floor. For a non-tap skill with a saved level above 0, the constructor also enables its
        // button.
        data = new SkillData(SKILL_TAP, DataBaseManager.Instance.GetSkill(0), "夢想封印", "タップでダメージ(3倍/3%)", CommonManager.Instance.GetSprite("Image/tohosd_16", "tohosd_16_0"), 1);
        skill_list.Add(data);
        data = new SkillData(SKILL_MARISA, DataBaseManager.Instance.GetSkill(1), "マスター\nスパーク", "単発ダメージ", CommonManager.Instance.GetSprite("Image/tohosd_16", "tohosd_16_1"), 10);
        skill_list.Add(data);
        data = new SkillData(SKILL_SAKUYA, DataBaseManager.Instance.GetSkill(2), "ザ・\nワールド", "10秒間連続ダメージ", CommonManager.Instance.GetSprite("Image/tohosd_16", "tohosd_16_2"), 30);
        skill_list.Add(data);
        data = new SkillData(SKILL_MEIRIN, DataBaseManager.Instance.GetSkill(3), "彩光乱舞", "30秒間攻撃力アップ", CommonManager.Instance.GetSprite("Image/tohosd_16", "tohosd_16_3"), 50);
        skill_list.Add(data);
        data = new SkillData(SKILL_AYA, DataBaseManager.Instance.GetSkill(4), "風神少女", "45秒間攻撃速度アップ", CommonManager.Instance.GetSprite("Image/tohosd_16", "tohosd_16_4"), 100);
        skill_list.Add(data);
        data = new SkillData(SKILL_TEI, DataBaseManager.Instance.GetSkill(5), "開運大紋", "60秒間会心率アップ", CommonManager.Instance.GetSprite("Image/tohosd_16", "tohosd_16_5"), 150);
        skill_list.Add(data);
        data = new SkillData(SKILL_NAZU, DataBaseManager.Instance.GetSkill(6), "ゴールド\nラッシュ", "75秒間コイン増加量アップ", CommonManager.Instance.GetSprite("Image/tohosd_16", "tohosd_16_6"), 200);
        skill_list.Add(data);
        data = new SkillData(SKILL_YOUMU, DataBaseManager.Instance.GetSkill(7), "未来\n永劫斬", "90秒間タップ攻撃力アップ", CommonManager.Instance.GetSprite("Image/tohosd_16", "tohosd_16_7"), 250);
        skill_list.Add(data);

        // Runs after the list is filled, so the scripts can read the loaded skill data.
        for (int i = 0; i < script_skill_list.Length; ++i)
            script_skill_list[i].Init();

        Unlock();
    }

    /// <summary>
    /// val is a skill constant from 1 to 7; SKILL_TAP would index -1 and throw.
    /// </summary>
    public bool GetSkill(int val)
    {
        return button_list[val - 1].GetSkill();
    }

    public void OnUseSkill(int val)
    {
        // If a cut-in is still showing, the old one is moved 2000 units up rather than freed, and
        // a fresh instance replaces it in the field.
        if (cutin != null && cutin.activeSelf == true)
        {
            GameObject obj = PrefabsCache.Prefab.Cutin.GetInstance();
            cutin.transform.SetLocalPosY(2000);
            cutin = obj;
        }
        else
        {
            cutin = PrefabsCache.Prefab.Cutin.GetInstance();
        }

        // Parenting with worldPositionStays false keeps the prefab's local layout, and making it
        // the last sibling draws it above the rest of that canvas.
        cutin.transform.SetParent(PlayManager.Instance.GetFRCanvas().transform, false);
        cutin.transform.SetAsLastSibling();

        cutin.GetComponent<ScriptCutin>().SetData(val);
        AudioManager.Instance.PlaySE("se_cutin", 0);

        // SKILL_TAP has no case, so it gets only the cut-in and its sound.
        switch (val)
        {
            case SKILL_MARISA:
                PrefabsCache.Prefab.thander_lv5.GetInstance(Vector2.zero, 5).transform.rotation = Quaternion.Euler(0, 0, -90);
                AudioManager.Instance.PlayVOICE("voice_marisa");
                DOVirtual.DelayedCall(1, () => AudioManager.Instance.PlaySE("se_masterspark"));
                DOVirtual.DelayedCall(1.2f, () => AudioManager.Instance.PlaySE("se_masterspark2"));
                // Damage is Marisa's attack times the tap attack divided by 100, truncated. At
                // level 1 for both skills that is 10060 × 1 / 100 = 100.
                DOVirtual.DelayedCall(1.3f, () => PlayManager.Instance.DamageEnemy((BigInteger)GetAtk(SKILL_MARISA) * GetAtk(SKILL_TAP) / 100, new Vector2(-0.3f, 0), true, true, 150));
                break;
            case SKILL_SAKUYA:
                AudioManager.Instance.PlayVOICE("voice_sakuya");
                DOVirtual.DelayedCall(0.9f, () => PrefabsCache.Prefab.timeMagicStop.GetInstance(new Vector2(-1.4f, 0), 10));
                DOVirtual.DelayedCall(0.9f, () => AudioManager.Instance.PlaySE("se_sakuya"));
                // No damage is scheduled here; Update throws the knives for as long as the Sakuya
                // button reports the skill as running.
                knife_count = 0;
                sakuya_time = 1;
                break;
            // This case and the ones below only play voice, effects and sound; this method changes
            // no stats for them.
            case SKILL_MEIRIN:
                AudioManager.Instance.PlayVOICE("voice_meirin");
                DOVirtual.DelayedCall(0.9f, () => PrefabsCache.Prefab._2D_Buff_01.GetInstance(new Vector2(1.5f, 0), 3));
                DOVirtual.DelayedCall(0.9f, () => AudioManager.Instance.PlaySE("se_meirin"));
                break;
            case SKILL_AYA:
                AudioManager.Instance.PlayVOICE("voice_aya");
                DOVirtual.DelayedCall(0.9f, () => PrefabsCache.Prefab._2D_BoostSpeed_01.GetInstance(new Vector2(1.5f, 0), 5));
                DOVirtual.DelayedCall(0.9f, () => PrefabsCache.Prefab.Heal6.GetInstance(new Vector2(1.5f, -3), 3));
                DOVirtual.DelayedCall(0.9f, () => AudioManager.Instance.PlaySE("se_aya"));
                break;
            case SKILL_TEI:
                AudioManager.Instance.PlayVOICE("voice_tei");
                DOVirtual.DelayedCall(0.9f, () => PrefabsCache.Prefab._2D_Recovery_01.GetInstance(new Vector2(1.5f, 0), 3));
                DOVirtual.DelayedCall(0.9f, () => AudioManager.Instance.PlaySE("se_tei"));
                break;
            case SKILL_NAZU:
                AudioManager.Instance.PlayVOICE("voice_nazu");
                DOVirtual.DelayedCall(0.9f, () => PrefabsCache.Prefab._2D_Buff_03.GetInstance(new Vector2(1.5f, -2.5f), 3));
                DOVirtual.DelayedCall(0.9f, () => PrefabsCache.Prefab.Coin_01.GetInstance(new Vector2(1.5f, 2), 2));
                DOVirtual.DelayedCall(0.9f, () => AudioManager.Instance.PlaySE("se_nazu"));
                break;
            case SKILL_YOUMU:
                AudioManager.Instance.PlayVOICE("voice_youmu");
                DOVirtual.DelayedCall(0.9f, () => PrefabsCache.Prefab._2D_BoostAttack_01.GetInstance(new Vector2(0, 0), 5));
                DOVirtual.DelayedCall(0.9f, () => PrefabsCache.Prefab._2D_Charge_03.GetInstance(new Vector2(0, 0), 5).transform.rotation = Quaternion.Euler(-45, 0, 0));
                DOVirtual.DelayedCall(0.9f, () => AudioManager.Instance.PlaySE("se_youmu"));
                break;
        }
    }

    public void SkillButtonReset()
    {
        for (int i = 0; i < button_list.Length; ++i)
            button_list[i].SkillReset();
    }

    /// <summary>
    /// True as soon as any button has its skill running or is in cooldown; false only when all are
    /// idle.
    /// </summary>
    public bool GetUse()
    {
        for (int i = 0; i < button_list.Length; ++i)
        {
            if (button_list[i].GetSkill() == true || button_list[i].GetCool() == true)
                return true;
        }

        return false;
    }

    /// <summary>
    /// val is a button index, so it is the skill constant minus one.
    /// </summary>
    public void SetButtonEnable(int val)
    {
        button_list[val].Init(true);
    }

    /// <summary>
    /// Loops over skill_list's count, so script_skill_list must hold at least as many entries,
    /// eight here.
    /// </summary>
    public void Unlock()
    {
        for (int i = 0; i < skill_list.Count; ++i)
        {
            if (i == SKILL_TAP)
                continue;
            script_skill_list[i].Unlock();
        }
    }

    /// <summary>
    /// Refreshes every skill script first, then asks PlayManager to update the tap state.
    /// </summary>
    public void UpdateScriptSkill()
    {
        for (int i = 0; i < script_skill_list.Length; ++i)
            script_skill_list[i].UpdateData();

        PlayManager.Instance.UpdateTap();
    }

    /// <summary>
    /// Levels return to 1 for tap and 0 for the rest, each saved to DataBaseManager. Then the
    /// scripts are re-initialised and the buttons set up with false.
    /// </summary>
    public void SkillReset()
    {
        for (int i = 0; i < skill_list.Count; ++i)
            skill_list[i].ResetLevel(i);

        for (int i = 0; i < script_skill_list.Length; ++i)
            script_skill_list[i].Init();

        for (int i = 0; i < button_list.Length; ++i)
            button_list[i].Init(false);
    }

    public int GetLevel(int val)
    {
        return skill_list[val].GetLevel();
    }

    public BigInteger GetAtk(int val)
    {
        return skill_list[val].GetAtk();
    }

    public string GetTitle(int val)
    {
        return skill_list[val].GetTitle();
    }

    public string GetNote(int val)
    {
        return skill_list[val].GetNote();
    }

    public Sprite GetSprite(int val)
    {
        return skill_list[val].GetSprite();
    }

    public int GetUnlock(int val)
    {
        return skill_list[val].GetUnlock();
    }

    /// <summary>
    /// Gain in attack value from raising the skill by level steps. For Marisa at level 2 with level
    /// 1: 10180 - 10120 = 60; from level 0 the first step gives the whole 10060.
    /// </summary>
    public BigInteger GetAtkPlus(int val, int level)
    {
        return skill_list[val].CalcAtk(skill_list[val].GetLevel() + level) - skill_list[val].GetAtk();
    }

    /// <summary>
    /// type is a skill constant and val the number of levels to add; the entry saves the new level
    /// itself.
    /// </summary>
    public void AddLevel(int type, int val)
    {
        skill_list[type].AddLevel(val);
    }

    void Update()
    {
        // Knives are thrown only while the Sakuya button reports its skill as running.
        if (GetSkill(SKILL_SAKUYA) == false)
            return;

        sakuya_time -= Time.deltaTime;
        // The timer is reset to 0.2 rather than having 0.2 added to it, so the time it overshot is
        // dropped. This gives at most one knife per frame.
        if (sakuya_time <= 0)
        {
            sakuya_time = 0.2f;

            ScriptKnife s = PrefabsCache.Prefab.Knife.GetInstance().GetComponent<ScriptKnife>();
            s.SetData(knife_count % 4);

            knife_count++;
        }
    }

    List<SkillData> skill_list = new List<SkillData>();                //スキルデータ一覧
    int pre_arrow = -1;

    /// <summary>
    /// Holds one skill's level and the attack value derived from it. Every change to the level
    /// recalculates atk and saves the level.
    /// </summary>
    public class SkillData
    {
        int skill;                                              //スキル効果
        int level;                                              //レベル
        BigInteger atk;                                         //ダメージ
        string title;                                           //スキル名
        string note;                                            //説明
        Sprite sprite;                                          //アイコン
        int unlock;                                             //解禁フロア

        public int GetSkill() { return skill; }
        public int GetLevel() { return level; }
        public BigInteger GetAtk() { return atk; }
        public string GetTitle() { return title; }
        public string GetNote() { return note; }
        public Sprite GetSprite() { return sprite; }
        public int GetUnlock() { return unlock; }

        public void AddLevel(int val)
        {
            level += val;
            atk = CalcAtk(level);

            DataBaseManager.Instance.SetSkill(skill, level);
        }

        public void ResetLevel(int val)
        {
            // Tap restarts at level 1 and every other skill at 0, matching the base each formula
            // in CalcAtk expects. The argument is not read.
            level = skill == 0 ? 1 : 0;
            atk = CalcAtk(level);

            DataBaseManager.Instance.SetSkill(skill, level);
        }

        public SkillData(int skill, int level, string title, string note, Sprite sprite, int unlock)
        {
            this.skill = skill;
            this.level = level;
            this.atk = CalcAtk(level);

            this.title = title;
            this.note = note;
            this.sprite = sprite;
            this.unlock = unlock;

            // The button is enabled while the object is still being built, so
            // SkillManager.Instance must already be findable when Init runs.
            if (skill != 0 && level > 0)
                SingletonMonoBehaviour<SkillManager>.Instance.SetButtonEnable(skill-1);
        }


        //ダメージ量は小数点以下切り捨て
        public BigInteger CalcAtk(int val)
        {
            // Each case returns 0 for level 0 except tap. All results are whole numbers, because
            // BigInteger division truncates.
            BigInteger a = 0;
            switch (skill)
            {
                case SKILL_TAP:
                    // level - 1 plus the truncated value of 1.03 to the power of the level. Level
                    // 1 gives 0 + 1 = 1, and level 100 gives 99 + 19 = 118.
                    a = val - 1 + (BigInteger)(System.Math.Pow(1.03, val));

                    if(DataManager.Instance.GetTensei() > 0)
                        a += (a * DataManager.Instance.GetTensei()) / 100;

                    // Any value longer than 28 digits is capped at twenty-eight nines.
                    if (a.ToString().Length > 28)
                        a = BigInteger.Parse("9999999999999999999999999999");

                    break;
                case SKILL_MARISA:
                    a = 0;
                    if (val != 0)
                    {
                        // Levels 1 and up give 10000 + 60 per level; SKILL_YOUMU uses the same
                        // formula.
                        a = 10000;
                        a += val * 60;
                    }
                    break;
                case SKILL_SAKUYA:
                    a = 0;
                    if (val != 0)
                    {
                        a = 500;
                        a += val * 3;
                    }
                    break;
                case SKILL_MEIRIN:
                    a = 0;
                    if (val != 0)
                    {
                        a = 5000;
                        a += val * 30;

                    }
                    break;
                case SKILL_AYA:
                    a = 0;
                    for (int i = 0; i < val; ++i)
                    {
                        // Each level adds a 500th of the remaining gap to 7366, truncated. Gains
                        // shrink from 14 and stop at 6867, once the gap is under 500. With the
                        // 1000 below, level 1 gives 1014 and the value never exceeds 7867. The
                        // loop runs once per level.
                        a += (7366 - a) / 500;
                    }
                    if (val != 0)
                    {
                        a += 1000;
                    }
                    break;
                case SKILL_TEI:
                    a = 0;
                    for (int i = 0; i < val; ++i)
                    {
                        // Same approach toward 4736: the first step adds 9 and growth stops at
                        // 4237. With the 500 below, level 1 gives 509 and the top is 4737.
                        a += (4736 - a) / 500;
                    }
                    if (val != 0)
                    {
                        a += 500;
                    }
                    break;
                case SKILL_NAZU:
                    a = 0;
                    if (val != 0)
                    {
                        a = 5000;
                        a += val * 30;
                    }
                    break;
                case SKILL_YOUMU:
                    a = 0;
                    if (val != 0)
                    {
                        a = 10000;
                        a += val * 60;
                    }
                    break;
            }

            return a;
        }
    }
}
