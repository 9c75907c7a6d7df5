/*
 * A diamond pickup carries an int value. It needs two "Tap" trigger hits, or it collects itself
 * after 4 to 6 seconds. The first hit only plays an effect and a scale pulse. Collecting it
 * credits diamonds through PlayManager and always flies to the diamond position before freeing
 * itself; the effect setting controls only the floating text and the particle. Placement through
 * SetValueAndPosition resets the value, the tap count, the timers and the scale for reuse.
 */
using UnityEngine;
using DG.Tweening;
using PrefabsCache;

public class ScriptDia : MonoBehaviour
{
    int dia = 1;

    /// <summary>
    /// Counts "Tap" trigger hits since the last placement.
    /// </summary>
    int tap = 0;
    float del_time;
    float rotate_time;
    bool is_get = false;

    Transform _transform = null;
    void Jump()
    {
        _transform.DOJump(SingletonMonoBehaviour<RangeManager>.Instance.RandomCoinRange(), 5, 1, 0.5f);
    }
    private void Awake()
    {
        _transform = transform;
    }
    public void OnGet()
    {
        if (is_get) { return; }
        SingletonMonoBehaviour<PlayManager>.Instance.UpdateDia(dia, 0.3f);
        // Only the text and the particle depend on this setting; the flight below runs either way.
        if (SingletonMonoBehaviour<DataManager>.Instance.GetEffectCoin() == 1)
        {
            var text = PrefabsCache.Prefab.TextBlack.GetInstance(Vector2.zero, 0.5f);
            text.transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFWCanvas().transform, false);
            text.transform.position = _transform.position;
            text.GetComponent<TMPro.TextMeshProUGUI>().text = "+" + dia.ToString();
            text.GetComponent<TMPro.TextMeshProUGUI>().MoveUp(new Color(0.3f, 0.8f, 1.0f), 60, 0.3f);
            PrefabsCache.Prefab.Energy7.GetInstance(_transform.position);
        }
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_dia_get");
        // Set before the flight starts, so later hits and Update ignore the object while it moves.
        is_get = true;


        // From x = -0.5 the first waypoint falls between -2.5 and -1.5, curving outward before it
        // heads to the diamond position.
        if (_transform.position.x < 0)
        {
            var path = new Vector3[] { new Vector3(_transform.position.x + UnityEngine.Random.Range(-2.0f, -1f), _transform.position.y + UnityEngine.Random.Range(-0.5f, 2.5f)),
            SingletonMonoBehaviour<RangeManager>.Instance.GetPositionDia()};
            // The 0.4-second path frees the object when it completes.
            _transform.DOPath(path, 0.4f, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.InOutCubic).OnComplete(() =>
            {
                PrefabsCache.Prefab.FreeInstance(this.gameObject);
            });
        }
        else
        {
            var path = new Vector3[] { new Vector3(_transform.position.x + UnityEngine.Random.Range(1f, 2.0f), _transform.position.y + UnityEngine.Random.Range(-0.5f, 2.5f)),
            SingletonMonoBehaviour<RangeManager>.Instance.GetPositionDia()};
            _transform.DOPath(path, 0.4f, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.InOutCubic).OnComplete(() =>
            {
                PrefabsCache.Prefab.FreeInstance(this.gameObject);
            });
        }


        _transform.DOScale(0.6f, 0.3f);
    }
    public void SetValue(int val)
    {
        SetValueAndPosition(val, new Vector2(-1.5f, 0f));
    }
    public void SetValueAndPosition(int val, Vector2 pos)
    {
        // Restores the full size after OnGet shrank the diamond to 0.6.
        _transform.localScale = Vector2.one;
        is_get = false;
        dia = val;
        tap = 0;
        // The rotation delay of 1 to 3 seconds is always shorter than this 4 to 6, so a spin
        // normally happens before the diamond collects itself.
        del_time = UnityEngine.Random.Range(4.0f, 6.0f);
        rotate_time = UnityEngine.Random.Range(1.0f, 3.0f);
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
            tap++;
            // First hit: tap = 1, so only the pulse and the particle play. Second hit: tap = 2, so
            // the diamond is collected.
            if (tap <= 1)
            {
                PrefabsCache.Prefab.Energy5.GetInstance(_transform.position);
                _transform.DoScaleUpDownNow(1.2f);
            }
            if (2 <= tap)
            {
                OnGet();
            }
        }
    }

    void Update()
    {
        if (is_get) { return; }
        del_time -= Time.deltaTime;
        rotate_time -= Time.deltaTime;
        if (del_time < 0f)
        {
            del_time = 10f;
            OnGet();
            return;
        }

        if (0f > rotate_time)
        {
            // Ten seconds is longer than any remaining del_time, so the diamond spins at most once
            // per placement.
            rotate_time = 10f;
            _transform.DORotate(new Vector3(0, 180, 0), 0.3f).SetRelative();
        }
    }
}
