/*
 * Transform helpers for 2D and UI work. The SetPos family overwrites single axes through Vector2
 * temporaries, so each write also sets z to zero. The DO*From* methods snap to a start value and
 * return the DOTween tweener so callers can chain or kill it. The remaining methods build looping
 * or one-shot scale, rotation and jump effects.
 */
using DG.Tweening;
using UnityEngine;

public static class TransformExtension
{
    /// <summary>
    /// World mode zeroes world position and rotation, then divides local scale by lossy scale so
    /// the world scale becomes about one. E.g. under a parent scaled 2, a local scale of 1 becomes
    /// 0.5.
    /// </summary>
    public static void Reset(this Transform transform, bool isLocal = false)
    {
        if (isLocal)
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }
        else
        {
            transform.position = Vector3.zero;
            transform.rotation = Quaternion.identity;
            transform.localScale = new Vector3(transform.localScale.x / transform.lossyScale.x, transform.localScale.y / transform.lossyScale.y, transform.localScale.z / transform.lossyScale.z);
        }
    }

    public static void SetPos(this Transform me, Vector2 val)
    {
        me.transform.position = val;
    }
    public static void SetPosX(this Transform me, float val)
    {
        Vector2 temp = me.transform.position;
        temp.x = val;
        me.transform.position = temp;
    }
    public static void SetPosY(this Transform me, float val)
    {
        Vector2 temp = me.transform.position;
        temp.y = val;
        me.transform.position = temp;
    }
    public static void SetPosXY(this Transform me, float val, float val2)
    {
        Vector2 temp = me.transform.position;
        temp.x = val;
        temp.y = val2;
        me.transform.position = temp;
    }

    public static void SetLocalPosX(this Transform me, float val)
    {
        Vector2 temp = me.transform.localPosition;
        temp.x = val;
        me.transform.localPosition = temp;
    }
    public static void SetLocalPosY(this Transform me, float val)
    {
        Vector2 temp = me.transform.localPosition;
        temp.y = val;
        me.transform.localPosition = temp;
    }
    public static void SetLocalPosXY(this Transform me, float val, float val2)
    {
        Vector2 temp = me.transform.localPosition;
        temp.x = val;
        temp.y = val2;
        me.transform.localPosition = temp;
    }

    /// <summary>
    /// The current local x is read first as the destination, then the transform jumps to from. E.g.
    /// at x 100 with from -200, it appears at -200 and slides back to 100. During any delay it
    /// waits at from.
    /// </summary>
    public static Tweener DOLocalMoveFromX(this Transform me, float from, float time, float delay = 0)
    {
        float to = me.transform.localPosition.x;
        me.transform.SetLocalPosX(from);
        return me.transform.DOLocalMoveX(to, time).SetDelay(delay);
    }
    public static Tweener DOLocalMoveFromY(this Transform me, float from, float time, float delay = 0)
    {
        float to = me.transform.localPosition.y;
        me.transform.SetLocalPosY(from);
        return me.transform.DOLocalMoveY(to, time).SetDelay(delay);
    }

    public static Tweener DOLocalMoveFromToX(this Transform me, float from, float to, float time, float delay = 0)
    {
        // The start value is applied immediately, before any delay.
        me.transform.localPosition = new Vector2(from, me.transform.localPosition.y);
        return me.transform.DOLocalMoveX(to, time).SetDelay(delay);
    }
    public static Tweener DOLocalMoveFromToY(this Transform me, float from, float to, float time, float delay = 0)
    {
        me.transform.localPosition = new Vector2(me.transform.localPosition.x, from);
        return me.transform.DOLocalMoveY(to, time).SetDelay(delay);
    }

    public static Tweener DOScaleFromTo(this Transform me, float from, float to, float time, float delay = 0)
    {
        // The start is uniform on x and y, and the tween then drives every axis to to.
        me.transform.localScale = new Vector2(from, from);
        return me.transform.DOScale(to, time).SetDelay(delay);
    }
    public static Tweener DOScaleFromToX(this Transform me, float from, float to, float time, float delay = 0)
    {
        me.transform.localScale = new Vector2(from, me.transform.localScale.y);
        return me.transform.DOScaleX(to, time).SetDelay(delay);
    }

    public static void DoRotateLoop(this Transform me, float z = 2f, float time = 2f)
    {
        // Offsets by +z first, then yoyos toward an absolute rotation of (0, 0, -z). An unrotated
        // transform therefore swings between z and -z degrees, each leg taking time. The loop is
        // infinite and stops only when the tween is killed.
        me.transform.Rotate(new Vector3(0, 0, z));
        me.transform.DORotate(new Vector3(0, 0, -z), time, RotateMode.Fast).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
    }

    public static void DoScaleUpDown(this Transform me, float scale = 1.2f)
    {
        // Pops from zero up to scale in 0.2 s, then settles at 1 in 0.2 s, regardless of the
        // earlier scale.
        me.transform.DOScaleFromTo(0, scale, 0.2f).OnComplete(() =>
        {
            me.transform.DOScale(1, 0.2f);
        });
    }
    public static void DoScaleUpDownNow(this Transform me, float scale = 1.2f)
    {
        // Captured before tweening so the return leg goes back to the original size. E.g. scale 2
        // with factor 1.2 goes to 2.4 and back to 2.
        Vector2 now_scale = me.transform.localScale;
        me.transform.DOScale(now_scale * scale, 0.2f).OnComplete(() =>
        {
            me.transform.DOScale(now_scale, 0.2f);
        });
    }

    /// <summary>
    /// Squashes to (x, y) and back over 0.2 s. After a 0.1 s delay it rises power local units and
    /// falls back, over 0.4 s in total. Only the movement tweener is returned, so killing it leaves
    /// the squash running.
    /// </summary>
    public static Tweener Jump(this Transform me, float power = 30, float x = 1.2f, float y = 0.8f)
    {
        me.DOScale(new Vector3(x, y), 0.1f).SetLoops(2, LoopType.Yoyo);
        return me.DOLocalMoveY(power, 0.2f).SetRelative().SetLoops(2, LoopType.Yoyo).SetDelay(0.1f);
    }
}
