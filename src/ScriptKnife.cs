/*
 * Runs one knife attack. SetData starts a coroutine that places the knife in one of four screen
 * bands, aims it at a random target, spins it and throws it with a trail. Damage lands part way
 * through the flight, and the object is freed at the end. Timing is fixed: a 0.5 s wind-up, damage
 * 0.2 s after the throw starts, and release 0.6 s after that.
 */
using System;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Collections;
using PrefabsCache;
using TMPro;

public class ScriptKnife : MonoBehaviour
{
    private const float POS_BASE = 0.5f;
    private const float POS_RANGE = 1.5f;
    public Image image_knife;

    /// <summary>
    /// Transform cached in Awake for use by the coroutine.
    /// </summary>
    private Transform _transform;
    public TrailRenderer trail;

    private void Awake()
    {
        _transform = transform;
    }

    public void SetData(int pos)
    {
        // The trail stays off while the knife is placed and spun and is switched on just before
        // the throw, so the jump to the start point draws no streak.
        trail.enabled = false;
        StartCoroutine(KnifeCoroutine(pos));
    }

    private IEnumerator KnifeCoroutine(int pos)
    {
        _transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFWCanvas().transform, false);
        _transform.SetAsLastSibling();

        Vector2 knife_pos = Vector2.zero;

        // pos picks the start band. y lies in 0.5..2.0 for 0, -2.5..-1.0 for 1, 2.0..3.5 for 2 and
        // -1.0..0.5 for 3. Bands 1 and 2 keep x within 80% of the screen maximum. Any other value
        // leaves the knife at the origin.
        switch (pos)
        {
            case 0:
                // 右
                knife_pos = new Vector2(UnityEngine.Random.Range(1, SingletonMonoBehaviour<RangeManager>.Instance.GetScreenMaxX()), UnityEngine.Random.Range(0, POS_RANGE) + POS_BASE);
                break;
            case 1:
                // 下左
                knife_pos = new Vector2(UnityEngine.Random.Range(1, SingletonMonoBehaviour<RangeManager>.Instance.GetScreenMaxX() * 0.8f), UnityEngine.Random.Range(-3, -1.5f) + POS_BASE);
                break;
            case 2:
                // 上左
                knife_pos = new Vector2(UnityEngine.Random.Range(1, SingletonMonoBehaviour<RangeManager>.Instance.GetScreenMaxX() * 0.8f), UnityEngine.Random.Range(POS_RANGE, 3) + POS_BASE);
                break;
            case 3:
                // 中
                knife_pos = new Vector2(UnityEngine.Random.Range(1, SingletonMonoBehaviour<RangeManager>.Instance.GetScreenMaxX()), UnityEngine.Random.Range(-1.5f, 0) + POS_BASE);
                break;
        }

        _transform.position = knife_pos;
        _transform.DOScaleFromToX(0, 1, 0.2f);

        // 目標角度
        Vector2 target_pos = new Vector2(-1.5f + UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-POS_BASE, POS_RANGE));

        // The target's x lies in -2.5..-0.5 and its y in -0.5..1.5; the knife is turned to face it
        // through GetAngle.
        var angle = GetAngle(_transform.position, target_pos);
        _transform.rotation = Quaternion.Euler(0f, 0f, angle);
        image_knife.Spread(2, 0.5f);
        // A full relative 360 degree spin, in a random direction, ends back at the aimed angle.
        if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(1, 2))
        {
            _transform.DORotate(new Vector3(0, 0, 360), 0.3f, RotateMode.FastBeyond360).SetRelative();
        }
        else
        {
            _transform.DORotate(new Vector3(0, 0, -360), 0.3f, RotateMode.FastBeyond360).SetRelative();
        }
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_knife_pre");
        yield return new WaitForSeconds(0.5f);
        trail.enabled = true;
        // Moves to target_pos - knife_pos * 3, well past the target. A knife at (2, 1) with a
        // target at (-1.5, 0.5) goes to (-7.5, -2.5).
        _transform.DOMove(target_pos - knife_pos * 3, 0.8f);

        yield return new WaitForSeconds(0.2f);
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_knife");
        // The hit point is a third of target minus start; the same pair gives about (-1.17,
        // -0.17).
        var attack_pos = (target_pos - knife_pos) / 3;

        // The hit effect appears only when the attack-effect setting is 1; damage is dealt either
        // way.
        if (SingletonMonoBehaviour<DataManager>.Instance.GetEffectAttack() == 1)
        {
            Prefab._2D_DarkHit_01.GetInstance(attack_pos, 2);
        }

        // Damage is GetAtk(2) scaled by GetAtk(0) as a percentage, for example 150 * 200 / 100 =
        // 300.
        SingletonMonoBehaviour<PlayManager>.Instance.DamageEnemy(SingletonMonoBehaviour<SkillManager>.Instance.GetAtk(2) * SingletonMonoBehaviour<SkillManager>.Instance.GetAtk(0) / 100, attack_pos, true, true, 120);

        yield return new WaitForSeconds(0.6f);
        // Freed at 1.3 s, the moment the 0.8 s move that began at 0.5 s ends.
        transform.gameObject.FreeInstance();
    }

    float GetAngle(Vector2 pos, Vector2 pos2)
    {
        Vector2 dt = pos - pos2;
        // Angle in degrees of the direction from the target to the knife, plus 90. A knife
        // straight to the right of its target gives atan2 0, so 90.
        float angle = Mathf.Atan2(dt.y, dt.x) * 180 / Mathf.PI + 90;
        return angle;
    }
}
