/*
 * A pickup coin carries a BigInteger gold value. Once placed, it jumps to a random point and turns
 * half a spin now and then, and it is collected either by touching a "Tap"-tagged trigger or on
 * its own after 3 to 5 seconds. Collecting it adds the value to gold through PlayManager and plays
 * a sound. When the coin effect setting is 1 it also shows floating text and flies on a curve to
 * the gold position before freeing itself; otherwise it is freed at once. The is_get flag is
 * shared by OnGet, the trigger and Update so that each placement pays out only once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Numerics;
using DG.Tweening;
using TMPro;
using PrefabsCache;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public class ScriptCoin : MonoBehaviour
{
    public UnityEngine.TrailRenderer trail;

    /// <summary>
    /// Amount added to gold on collection; replaced on every placement.
    /// </summary>
    BigInteger coin = 1;
    /// <summary>
    /// Seconds left before the coin collects itself; seeded to 3 to 5 on each placement.
    /// </summary>
    float del_time;
    float rotate_time;
    /// <summary>
    /// Becomes true on collection and is cleared only by SetValueAndPosition; while true, OnGet,
    /// the trigger and Update all do nothing.
    /// </summary>
    bool is_get = false;

    Transform _transform = null;

    /// <summary>
    /// Holds the latest spin so that the instant-free branch can jump it to its end before the
    /// object is released.
    /// </summary>
    Tweener tween_rotate = null;

    void Jump()
    {
        // Jump power 4, one bounce, 0.4 seconds, landing on a random point from RangeManager.
        _transform.DOJump(SingletonMonoBehaviour<RangeManager>.Instance.RandomCoinRange(), 4, 1, 0.4f);
    }

    public void OnGet()
    {
        if (is_get) { return; }

        // Gold is credited before either branch, so the value is paid even when no effect plays.
        SingletonMonoBehaviour<PlayManager>.Instance.UpdateGold(coin, 0.3f);
        if (SingletonMonoBehaviour<DataManager>.Instance.GetEffectCoin() == 1)
        {
            trail.enabled = true;
            var text = PrefabsCache.Prefab.TextBlack.GetInstance(Vector2.zero, 0.8f);
            if (text.transform.parent != SingletonMonoBehaviour<PlayManager>.Instance.GetFWCanvas())
            {
                text.transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFWCanvas().transform, false);
            }
            text.transform.SetAsLastSibling();
            // Set after reparenting, so the text appears at the coin's world position.
            text.transform.position = this.transform.position;
            text.GetComponent<TextMeshProUGUI>().SetText(coin, 40, "+");
            text.GetComponent<TextMeshProUGUI>().MoveUp(Color.yellow, 40, 0.3f);
            PrefabsCache.Prefab.Energy21.GetInstance(_transform.position, 0.4f);

            // The first waypoint pushes the curve outward on the coin's side: from x = -0.5 it
            // lands between -2.5 and -1.5, and its y is 0.5 below to 3.5 above, before the path
            // bends to the gold position.
            if (_transform.position.x < 0)
            {
                var path = new Vector3[] { new Vector3(_transform.position.x + UnityEngine.Random.Range(-2.0f, -1f), _transform.position.y + UnityEngine.Random.Range(-0.5f, 3.5f)),
                    SingletonMonoBehaviour<RangeManager>.Instance.GetPositionGold()};
                // The object is freed only when the 0.5-second path completes, so it stays alive
                // during the flight.
                _transform.DOPath(path, 0.5f, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.InOutCubic).OnComplete(() =>
                {
                    PrefabsCache.Prefab.FreeInstance(this.gameObject);
                });
            }
            else
            {
                var path = new Vector3[] { new Vector3(_transform.position.x + UnityEngine.Random.Range(1f, 2f), _transform.position.y + UnityEngine.Random.Range(-0.5f, 3.5f)),
                SingletonMonoBehaviour<RangeManager>.Instance.GetPositionGold()};
                _transform.DOPath(path, 0.5f, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.InOutCubic).OnComplete(() =>
                {
                    PrefabsCache.Prefab.FreeInstance(this.gameObject);
                });
            }
            // Shrinks to 0.6 over 0.4 seconds, finishing before the 0.5-second flight ends.
            _transform.DOScale(0.6f, 0.4f);
            // The trail is turned off after 0.33 seconds, before the coin arrives.
            DOVirtual.DelayedCall(0.33f, () =>
            {
                trail.enabled = false;
            });
        }
        else
        {
            if (tween_rotate != null)
            {
                tween_rotate.Complete();
            }
            PrefabsCache.Prefab.FreeInstance(this.gameObject);
        }
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_coin_get");
        // Set after the synchronous work so that the next Update returns early while the flight
        // tween runs.
        is_get = true;
    }

    public void SetValue(BigInteger val)
    {
        SetValueAndPosition(val, new Vector2(-1.5f, 0f));
    }
    public void SetValueAndPosition(BigInteger val, Vector2 pos)
    {
        trail.enabled = false;
        // Restores the full size after OnGet shrank the coin to 0.6.
        _transform.localScale = Vector2.one;
        is_get = false;
        del_time = UnityEngine.Random.Range(3.0f, 5.0f);
        rotate_time = UnityEngine.Random.Range(0.5f, 2f);
        coin = val;
        if (_transform.parent != SingletonMonoBehaviour<PlayManager>.Instance.GetFWCanvas())
        {
            _transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFWCanvas().transform, false);
        }
        _transform.position = pos;
        Jump();
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (is_get) { return; }
        if (col.gameObject.tag == "Tap")
        {
            OnGet();
        }
    }

    private void Awake()
    {
        _transform = transform;
    }

    void Update()
    {
        if (is_get) { return; }
        del_time -= Time.deltaTime;
        rotate_time -= Time.deltaTime;
        if (del_time < 0f)
        {
            // Pushed far ahead so the countdown cannot fire again before is_get takes effect.
            del_time = 10f;
            OnGet();
            return;
        }

        if (0f > rotate_time)
        {
            // Each spin is a relative 180 degrees about Y over 0.3 seconds, repeated every 0.5 to
            // 2 seconds.
            rotate_time = UnityEngine.Random.Range(0.5f, 2.0f);
            tween_rotate = _transform.DORotate(new Vector3(0, 180, 0), 0.3f).SetRelative();
        }
    }
}
