/*
 * Drives one party character in battle. SetData loads its stored state and ability totals, and
 * UpdateData turns them into attack, attack interval, crit values and DPS. Update runs a small
 * state machine: while idle it counts speed_rest down and then starts AttackCoroutine, which hits
 * the enemy through PlayManager.DamageEnemy and returns the character to idle. Touching an "Enemy"
 * collider calls Damage, which cancels a running attack and knocks the character down until a
 * "Tap" collider, the damage_rest timer or Heal restores it. SetStop freezes the state machine,
 * and the setters save their changes through DataBaseManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using static AbilityManager;

public class ScriptPlayer : MonoBehaviour
{
    /// <summary>
    /// Filled from DataBaseManager in SetData. Its atk, speed, crit and rare totals feed UpdateData
    /// and GetAtkPlus.
    /// </summary>
    private AbilityTotalData ability_total_data = new AbilityTotalData();

    /// <summary>
    /// Values for type. Update acts only on IDLE and DAMAGE. ATTACK is held while AttackCoroutine
    /// runs, and that coroutine sets IDLE when it ends.
    /// </summary>
    private const int TYPE_NONE = 0;
    private const int TYPE_IDLE = 1;
    private const int TYPE_ATTACK = 2;
    private const int TYPE_DAMAGE = 3;
    /// <summary>
    /// SetData and AddCount clamp count to this value, which also bounds the per-copy attack bonus.
    /// </summary>
    public const int MAX_COUNT = 100000;

    private bool is_stop;
    private int type;
    private int no;
    private int level;
    private int count;
    private System.Numerics.BigInteger atk;
    private float speed;
    private int cri_scale;
    private int cri_percent;
    private int rare;
    private System.Numerics.BigInteger dps;
    private int visible;
    private int favorite;
    private int target;
    public Image image_chara;
    /// <summary>
    /// Update counts this down only in IDLE and fires an attack once it drops below 1. It then adds
    /// speed - 1, so with speed 6 and a value of 0.99 it becomes 5.99 and the next attack comes
    /// after 6 idle seconds.
    /// </summary>
    private float speed_rest;
    private IEnumerator attack_coroutine;
    private DG.Tweening.Tweener tween1;
    private DG.Tweening.Tweener tween2;
    private DG.Tweening.Sequence sequence1;
    /// <summary>
    /// Seconds left before a downed character heals by itself. Damage sets it and Update counts it
    /// down.
    /// </summary>
    private float damage_rest;

    private Transform _transform;
    void Start()
    {
        _transform = transform;
        Init();
    }

    private void Init()
    {
        type = TYPE_IDLE;

        // The random delay staggers both the entry jump and the first attack. delay * 3 pushes the
        // first attack back by up to 0.9 s.
        float delay = Random.Range(0f, 0.3f);
        speed_rest = speed + 0.5f + delay * 3;

        // Starts off to the right at x 8, then jumps into a random player spot once the delay has
        // passed.
        _transform.position = new Vector2(8f, 0f);
        StartCoroutine(SetPositionCoroutine(delay));

        // An endless yoyo squash on Y used as an idle bob. The random start delay keeps characters
        // out of step with each other.
        _transform.DOScaleY(0.98f, 1f).SetLoops(-1, DG.Tweening.LoopType.Yoyo).SetDelay(Random.Range(0f, 0.6f));
    }

    private IEnumerator SetPositionCoroutine(float time)
    {
        yield return new WaitForSeconds(time);
        _transform.DOJump(SingletonMonoBehaviour<RangeManager>.Instance.RandomPlayerRange(), 1f, 1, 0.3f);
    }

    public void SetData(int no, int level, int count, int visible, int favorite, int target)
    {
        this.no = no;
        this.level = level;
        this.count = count;
        if (this.count > MAX_COUNT)
        {
            this.count = MAX_COUNT;
        }
        this.visible = visible;
        this.favorite = favorite;
        // This inverts the stored flag: 0 becomes 1 and anything else becomes 0. SetTarget stores
        // it through SetCharaTarget, which inverts it the same way, so the flag loads as it was set.
        this.target = target == 0 ? 1 : 0;

        // A visible value of 1 shows the sprite, and any other value hides it. SetVisible follows
        // the same rule.
        image_chara.sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite(no);
        if (visible == 1)
        {
            image_chara.enabled = true;
        }
        else
        {
            image_chara.enabled = false;
        }

        // The ability list has to be loaded before UpdateData, because every derived stat reads
        // its totals.
        ability_total_data.SetList(SingletonMonoBehaviour<DataBaseManager>.Instance.GetAbilityList(no));
        UpdateData();
    }

    public void SetVisible(int val)
    {
        visible = val;
        if (visible == 1)
        {
            image_chara.enabled = true;
        }
        else
        {
            image_chara.enabled = false;
        }

        SingletonMonoBehaviour<DataBaseManager>.Instance.SetCharaVisible(no, val);
    }

    public void SetFavorite(int val)
    {
        favorite = val;
        SingletonMonoBehaviour<DataBaseManager>.Instance.SetCharaFavorite(no, val);
    }

    public void SetTarget(int val)
    {
        target = val;
        SingletonMonoBehaviour<DataBaseManager>.Instance.SetCharaTarget(no, val);
    }

    public void SetStop(bool val, bool jump = true)
    {
        is_stop = val;
        // Only stopping with jump set starts the loop. Clearing is_stop starts nothing, and the
        // running loop ends on its next check.
        if(is_stop & jump)
        {
            StartCoroutine(StopCoroutine());
        }
    }


    private IEnumerator StopCoroutine()
    {
        // Heal acts only on a downed character. The second call, 3 to 4 s later, also restores one
        // that was knocked down during the wait, because triggers still run while stopped.
        Heal();
        yield return new WaitForSeconds(Random.Range(3f,4f));
        Heal();
        while (is_stop)
        {
            _transform.Jump(30f, 1.2f, 0.8f);
            yield return new WaitForSeconds(1f);
        }
    }

    public int GetNo()
    {
        return no;
    }

    public int GetLevel()
    {
        return level;
    }

    public int GetCount()
    {
        return count;
    }

    public System.Numerics.BigInteger GetAtk()
    {
        return atk;
    }

    public float GetSpeed()
    {
        return speed;
    }

    public int GetCriScale()
    {
        return cri_scale;
    }

    public int GetCriPercent()
    {
        return cri_percent;
    }

    public int GetRare()
    {
        return rare;
    }

    public int GetVisible()
    {
        return visible;
    }

    public int GetFavorite()
    {
        return favorite;
    }

    public int GetTarget()
    {
        return target;
    }

    public System.Numerics.BigInteger GetDPS()
    {
        return dps;
    }

    public System.Numerics.BigInteger GetAtkPlus(int val)
    {
        // Uses the same formula as UpdateData, but at level + val, and returns the gain over the
        // current atk. Example: level 1, val 1, no ability atk, count 1 gives 2 + 5 = 7 against
        // the current 5, so it returns 2. The result is only correct while atk is up to date.
        System.Numerics.BigInteger _atk = (level + val) * 2 - 2 + (System.Numerics.BigInteger)(5 * System.Math.Pow(1.03, (level + val)));
        if (ability_total_data.GetAtk() > 0)
        {
            // Ability atk is an integer percentage and the bonus truncates.
            _atk += _atk * ability_total_data.GetAtk() / 100;
        }
        if (count > 1)
        {
            // Each copy beyond the first adds 1 %, so a count of 11 adds 10 %.
            _atk += _atk * (count - 1) / 100;
        }
        _atk -= atk;
        return _atk;
    }


    public AbilityTotalData GetAbilityTotalData()
    {
        return ability_total_data;
    }

    public AbilityData GetAbilityData(int id)
    {
        return ability_total_data.GetAbilityData(id);
    }


    public void AddLevel(int val)
    {
        // Recomputes the stats before saving so that atk matches the new level.
        level += val;
        UpdateData();
        SingletonMonoBehaviour<DataBaseManager>.Instance.SetChara(no, level);
    }

    public void AddCount(int val)
    {
        count += val;
        if (count > MAX_COUNT)
        {
            count = MAX_COUNT;
        }
        UpdateData();
        SingletonMonoBehaviour<DataBaseManager>.Instance.SetCharaCount(no, count);
    }

    public void ResetLevel()
    {
        level = 1;
        UpdateData();
        SingletonMonoBehaviour<DataBaseManager>.Instance.SetChara(no, level);
    }

    public void UpdateData()
    {
        // Example: level 10 gives 18 + (int)(5 × 1.03^10 ≈ 6.72) = 24. With ability atk 50 this
        // becomes 36, and a count of 3 then adds 36 × 2 / 100, which truncates to 0.
        atk = level * 2 - 2 + (System.Numerics.BigInteger)(5 * System.Math.Pow(1.03, level));
        if (ability_total_data.GetAtk() > 0)
        {
            atk += atk * ability_total_data.GetAtk() / 100;
        }
        if (count > 1)
        {
            atk += atk * (count - 1) / 100;
        }
        SingletonMonoBehaviour<CharactorManager>.Instance.SetAtk(atk);

        // speed is the attack interval in seconds: 6 minus ability speed / 100, never below 1.
        // Ability speed 250 gives 3.5 s.
        speed = Mathf.Max(1f, 6f - ability_total_data.GetSpeed() / 100f);
        cri_scale = 3 + ability_total_data.GetCriScale();
        // Crit chance starts at 3 % and is capped at 100. The crit multiplier starts at 3.
        cri_percent = Mathf.Min(100, 3 + ability_total_data.GetCriPercent());
        rare = ability_total_data.GetRare();

        // Expected damage per hit: the non-crit share plus the crit share times cri_scale. With
        // atk 36, 3 % chance and scale 3 this is 34 + 3 = 37.
        dps = (atk * (100 - cri_percent) / 100 + atk * cri_scale * cri_percent / 100);
        // Divides by the interval in tenths, and the cast truncates, so 3.55 s counts as 35.
        // Continuing the example with speed 6: 370 / 60 = 6.
        dps = dps * 10 / (System.Numerics.BigInteger)(speed * 10);

        // Tiny atk can truncate to 0, so DPS is floored at 1.
        if(dps == 0)
        {
            dps = 1;
        }
    }


    private void Attack()
    {
        // The coroutine is kept so that Damage can stop it mid-attack.
        StartCoroutine(attack_coroutine = AttackCoroutine());
    }

    private IEnumerator AttackCoroutine()
    {
        yield return new WaitForSeconds(Random.Range(0f, 0.1f));
        image_chara.transform.DOScale(new Vector3(1.1f, 0.9f), 0.1f).SetLoops(2, DG.Tweening.LoopType.Yoyo);
        yield return new WaitForSeconds(0.1f);

        // Jumps to a random enemy spot, waits 0.3 s, then jumps back to a random player spot.
        // tween1 and tween2 add a recoil and a tilt at 0.5 s, the moment of impact.
        sequence1 = _transform.DOJump(SingletonMonoBehaviour<RangeManager>.Instance.RandomEnemyRange(), 0.5f, 1, 0.3f).AppendInterval(0.3f).OnComplete(
            delegate (){ _transform.DOJump(SingletonMonoBehaviour<RangeManager>.Instance.RandomPlayerRange(), 0.5f, 1, 0.3f); }
        );
        tween1 = _transform.DOMoveX(-0.1f, 0.1f).SetRelative().SetDelay(0.5f);
        tween2 = _transform.DORotate(new Vector3(0f, 0f, 5f), 0.1f).SetRelative().SetLoops(2, DG.Tweening.LoopType.Yoyo).SetDelay(0.5f);

        System.Numerics.BigInteger damage = GetAtk();
        // Skill 3 adds GetAtk(3) in hundredths of a percent: a value of 2500 adds 25 %, and 10000
        // doubles the damage.
        if(SingletonMonoBehaviour<SkillManager>.Instance.GetSkill(3))
        {
            damage += damage * SingletonMonoBehaviour<SkillManager>.Instance.GetAtk(3) / 10000;
        }

        bool is_cri = false;
        // Skill 5 adds GetAtk(5) / 100 to the crit chance. That sum is not capped at 100 here.
        int cri_plus = SingletonMonoBehaviour<SkillManager>.Instance.GetSkill(5) ? (int)(SingletonMonoBehaviour<SkillManager>.Instance.GetAtk(5) / 100) : 0;
        string se;
        if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(cri_percent + cri_plus, 100)) {
            // A crit multiplies the whole hit, including any skill 3 bonus, by cri_scale.
            damage *= GetCriScale();
            se = "se_attack_cri";
            is_cri = true;
        } else {
            se = "se_attack" + SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(1, 3);
        }

        // 0.6 s equals the sequence's 0.3 s jump plus its 0.3 s interval, so the damage lands just
        // before the return jump.
        yield return new WaitForSeconds(0.6f);

        // Hit effects spawn one unit to the left of the character.
        Vector2 effect_position = new Vector2(_transform.position.x - 1f, _transform.position.y);
        SingletonMonoBehaviour<PlayManager>.Instance.DamageEnemy(damage, effect_position, is_cri);

        if (SingletonMonoBehaviour<DataManager>.Instance.GetEffectAttack() == 1)
        {
            if(is_cri)
            {
                PrefabsCache.PrefabsCacheExtensions.GetInstance(PrefabsCache.Prefab.e_lightning_hit_1, effect_position, 0.5f);
            }
            else if(SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(1, 2))
            {
                PrefabsCache.PrefabsCacheExtensions.GetInstance(PrefabsCache.Prefab.punch_1, effect_position, 0.5f);
            }
            else
            {
                PrefabsCache.PrefabsCacheExtensions.GetInstance(PrefabsCache.Prefab.punch_2, effect_position, 0.5f);
            }
        }

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(se);

        yield return new WaitForSeconds(0.2f);
        image_chara.transform.DOScale(new Vector3(1.05f, 0.95f), 0.05f).SetLoops(2, DG.Tweening.LoopType.Yoyo);
        yield return new WaitForSeconds(0.1f);
        // Returning to IDLE restarts the speed_rest countdown. The time spent attacking is not
        // counted toward the interval.
        type = TYPE_IDLE;
    }

    public void Damage()
    {
        // Killing sequence1 also drops its OnComplete return jump, so the character stays where
        // the hit caught it.
        if (attack_coroutine != null)
        {
            StopCoroutine(attack_coroutine);
            if (sequence1 != null)
            {
                sequence1.Kill();
            }
            if (tween1 != null)
            {
                tween1.Kill();
            }
            if (tween2 != null)
            {
                tween2.Kill();
            }
        }
        // Because the stopped coroutine never reaches its final line, only Heal brings the
        // character back to IDLE.
        type = TYPE_DAMAGE;
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_damage");

        if (SingletonMonoBehaviour<DataManager>.Instance.GetEffectHeal() == 1)
        {
            PrefabsCache.PrefabsCacheExtensions.GetInstance(PrefabsCache.Prefab.e_fire_hit_1, _transform.position, 0.5f);
        }

        // A small hop 0.2 to the right, then the character is moved first among its siblings, half
        // faded and turned -90° to show it is down.
        _transform.DOJump(new Vector2(0.2f, 0f), 0.3f, 1, 0.3f).SetRelative();
        _transform.SetAsFirstSibling();
        image_chara.DOFade(0.5f, 0.3f);
        _transform.DORotate(new Vector3(0f, 0f, -90f), 0.3f);

        // The character heals on its own after 5 to 15 s unless it is tapped first.
        damage_rest = Random.Range(5f,15f);
    }

    public void Heal()
    {
        // Does nothing unless the character is down. The zero relative jump is a hop in place, and
        // the fade and rotation undo what Damage did.
        if (type == TYPE_DAMAGE)
        {
            _transform.DOJump(Vector2.zero, 0.3f, 1, 0.3f).SetRelative();
            image_chara.DOFade(1f, 0.3f);
            _transform.DORotate(new Vector3(0f, 0f, 0f), 0.3f);
            type = TYPE_IDLE;
            damage_rest = 0f;
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        // A tap only heals a downed character, and an enemy only damages one that is not already
        // down, so repeated contact does not restart the knockdown.
        if(type == TYPE_DAMAGE && col.gameObject.tag == "Tap")
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_heal");
            if(SingletonMonoBehaviour<DataManager>.Instance.GetEffectHeal() == 1)
            {
                PrefabsCache.PrefabsCacheExtensions.GetInstance(PrefabsCache.Prefab._2D_PickItem_03, _transform.position, 1f);
            }
            Heal();
            return;
        }
        if (type != TYPE_DAMAGE && col.gameObject.tag == "Enemy")
        {
            Damage();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Freezes both timers while stopped. Triggers still run in this state.
        if (is_stop)
        {
            return;
        }

        if (type == TYPE_IDLE)
        {
            speed_rest -= Time.deltaTime;
            if (speed_rest < 1f)
            {
                if (SingletonMonoBehaviour<SkillManager>.Instance.GetSkill(4))
                {
                    // Skill 4 shortens the interval by GetAtk(4) / 10000 of speed. With speed 6
                    // and a value of 2000 this adds 6 - 1.2 - 1 = 3.8.
                    speed_rest += GetSpeed() - GetSpeed() * (float)SingletonMonoBehaviour<SkillManager>.Instance.GetAtk(4) / 10000 - 1f;
                }
                else
                {
                    speed_rest += speed - 1f;
                }

                type = TYPE_ATTACK;
                Attack();
                return;
            }
        }
        else if (type == TYPE_DAMAGE)
        {
            damage_rest -= Time.deltaTime;
            if(damage_rest < 0f)
            {
                Heal();
            }
        }
    }

}
