/*
 * Opens the help panel on the FR canvas with a sound and a scale bounce; OnClose slides it up and
 * destroys it.
 */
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

public class ScriptHelp : MonoBehaviour
{
    public ScrollRect scroll_rest;

    // Start is called before the first frame update
    IEnumerator Start()
    {
        transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform, false);
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_open");
        transform.SetLocalPosY(0);
        scroll_rest.gameObject.SetActive(false);

        transform.DoScaleUpDown(1.1f);

        // The scroll view stays inactive for the first frame. After one yield it is re-enabled and
        // scrolled to the top, which is 1 in ScrollRect's normalized range.
        yield return null;

        scroll_rest.gameObject.SetActive(true);
        scroll_rest.verticalNormalizedPosition = 1;
    }

    public void OnClose()
    {
        transform.DOLocalMoveY(1920, 0.2f).SetEase(Ease.InBack);
        // Destroy waits 0.2 s, the length of the slide-out tween, so the panel leaves the screen
        // before it is removed.
        DOVirtual.DelayedCall(0.2f, () =>
        {
            Destroy(gameObject);
        });
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_close");
    }

    // Update is called once per frame
    void Update()
    {

    }
}
