/*
 * Announces a friend joining the stage with a cut-in of about two seconds. The name, the rank and
 * the floor-based backdrop come from RankingManager's friend data, and a random character is
 * shown. The cut-in slides in, stamps a shaking label with a sound and a flash, then collapses.
 * Last, it creates a FriendPlayer with the same character number and frees itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using PrefabsCache;
/// <summary>
/// ステージ参加時のカットイン
/// </summary>

public class ScriptFriend : MonoBehaviour
{
    public CanvasGroup canvas_group;
    public Image image_cutin;
    public Image image_chara;
    public Text text_name;
    public Text text_rank;
    public Text text_sansen;
    void Start()
    {
        // Start runs before the first frame, so the cut-in is moved under the FR canvas before it
        // is shown.
        transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform,false);
    }
    public void SetData()
    {
        StartCoroutine(MoveCoroutine());
    }

    IEnumerator MoveCoroutine()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_cutin");
        // The label stays hidden until the stamp phase one second later.
        text_sansen.gameObject.SetActive(false);
        canvas_group.alpha = 1.0f;
        transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 3f));
        transform.localPosition = Vector2.zero;
        image_cutin.transform.localScale = new Vector2(1, 0);
        image_cutin.transform.DOScaleY(1, 0.3f);
        text_name.text = RankingManager.Instance.GetFriendData().name;
        // A rankNum of 3 gives "by 3位".
        text_rank.text ="by "+ RankingManager.Instance.GetFriendData().rankNum.ToString()+"位";
        // Picked once and passed on to FriendPlayer, so both show the same character.
        int chara_no = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(1, 110);
        image_chara.sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite(chara_no);
        image_chara.DoFadeFromTo(0, 1, 0.3f);
        image_cutin.sprite = SingletonMonoBehaviour<StageManager>.Instance.GetSprite(RankingManager.Instance.GetFriendData().floor);
        text_name.transform.DOLocalMoveFromToX(-1000, -50f, 0.2f,0);
        image_chara.transform.DOLocalMoveFromToX(1000, 360, 0.2f, 0);
        text_rank.transform.DOLocalMoveFromToX(1000, 360, 0.2f, 0);
        yield return new WaitForSeconds(0.2f);
        // These drifts last 2 seconds, but only 1 second is waited, so they keep moving through
        // the stamp and the collapse.
        text_name.transform.DOLocalMoveX(0, 2f).SetEase(Ease.Linear);
        image_chara.transform.DOLocalMoveX(320, 2f).SetEase(Ease.Linear);
        text_rank.transform.DOLocalMoveX(320, 2f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(1f);
        text_sansen.gameObject.SetActive(true);
        // The label shrinks from 4 times to full size in 0.2 seconds, then shakes for 0.8 seconds.
        text_sansen.transform.DOScaleFromTo(4f, 1f, 0.2f,0).OnComplete(()=> {
            text_sansen.transform.DOShakePosition(0.8f, 30, 100, 90f, false, true);
        });
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_door_close");
        PrefabsCache.Prefab.flashA.GetInstance(Vector2.zero, 2f);
        yield return new WaitForSeconds(0.7f);

        // The label goes to zero height while widening, and it closes with the band.
        text_sansen.transform.DOScale(new Vector2(5f,0), 0.1f);
        image_cutin.transform.DOScaleY(0, 0.1f).SetEase(Ease.InBack);

        yield return new WaitForSeconds(0.1f);
        // Loaded and instantiated from Resources rather than the prefab cache; the new object
        // destroys itself when its attacks end.
        GameObject obj = Instantiate(Resources.Load<ScriptFriendPlayer>("Prefab/FriendPlayer")).gameObject;
        obj.GetComponent<ScriptFriendPlayer>().SetData(chara_no);
        Prefab.FreeInstance(this.gameObject);
    }
}
