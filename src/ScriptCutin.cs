/*
 * Plays a skill cut-in for the skill number given to SetData. A band opens vertically while the
 * title and the character slide in from opposite sides, drift slowly, then collapse, and the
 * object is freed after about one second. SetData starts a coroutine, so the object must be
 * active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using PrefabsCache;

public class ScriptCutin : MonoBehaviour
{
    public CanvasGroup canvas_group;
    public TextMeshProUGUI text_title;
    public Image image_cutin;
    public Image image_chara;

    public void SetData(int val)
    {
        StartCoroutine(MoveCoroutine(val));
    }

    IEnumerator MoveCoroutine(int val)
    {
        canvas_group.alpha = 1.0f;
        transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 3f));
        transform.localPosition = Vector2.zero;
        // The band starts at zero height and opens over 0.3 seconds.
        image_cutin.transform.localScale = new Vector2(1, 0);
        image_cutin.transform.DOScaleY(1, 0.3f);
        // Cleared before appending, so the title is always GetTitle(val) followed by "!!".
        text_title.text = "";
        text_title.transform.localScale = Vector2.one;
        text_title.text += SingletonMonoBehaviour<SkillManager>.Instance.GetTitle(val) + "!!";
        image_chara.DoFadeFromTo(0, 1, 0.3f);
        image_chara.sprite = SingletonMonoBehaviour<SkillManager>.Instance.GetSprite(val);
        text_title.transform.DOLocalMoveFromToX(-1000, -210f, 0.2f,0);
        image_chara.transform.DOLocalMoveFromToX(1000, 360, 0.2f,0 );
        // Each wait matches the tween before it, so the phases run one after another.
        yield return new WaitForSeconds(0.2f);
        text_title.transform.DOLocalMoveX(-180, 0.7f).SetEase(Ease.Linear);
        image_chara.transform.DOLocalMoveX(320, 0.7f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.7f);

        text_title.transform.DOScaleY(0, 0.1f).SetEase(Ease.InBack);
        image_chara.Spread(1.5f, 0.3f);
        image_cutin.transform.DOScaleY(0, 0.1f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.1f);

        // Runs after the 0.1-second collapse, at about 1.0 seconds in total.
        Prefab.FreeInstance(this.gameObject);
    }
}
