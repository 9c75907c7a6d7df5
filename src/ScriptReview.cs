/*
 * Review prompt popup. Start attaches it to the FR canvas, spins the two characters in opposite
 * directions and pops up the two speech bubbles one after the other, the first mirrored on X at
 * 0.3 s and the second at 1 s, then slides the panel in. OnButton runs the chosen action and
 * slides the popup out before destroying it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScriptReview : MonoBehaviour
{

    public Image image_chara;
    public Image image_chara2;
    public Image image_hukidashi;
    public Image image_hukidashi2;


    // Start is called before the first frame update
    void Start()
    {
        transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform, false);
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_open");
        image_chara.transform.DoRotateLoop(2f);
        image_chara2.transform.DoRotateLoop(-2f);
        image_hukidashi.transform.localScale = Vector2.zero;
        image_hukidashi2.transform.localScale = Vector2.zero;
        // The -1 X scale makes the first bubble grow in mirrored.
        image_hukidashi.transform.DOScale(new Vector3(-1,1), 0.5f).SetEase(Ease.OutBack).SetDelay(0.3f);
        image_hukidashi2.transform.DOScale(new Vector3(1, 1), 0.5f).SetEase(Ease.OutBack).SetDelay(1f);
        transform.DOLocalMoveFromToY(1920, 30f, 0.2f);


    }

    public void OnButton(int val = 0)
    {
        // 0 opens the review, 1 only closes, and 2 also calls SetReview. Any other value just
        // closes, and case 0 plays no close sound.
        switch (val)
        {
            case 0:
                SingletonMonoBehaviour<SocialManager>.Instance.Review();
                break;
            case 1:
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_close");
                break;
            case 2:
                SingletonMonoBehaviour<DataManager>.Instance.SetReview();
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_close");
                break;
        }

        transform.DOLocalMoveY(1920, 0.2f).OnComplete(() => Destroy(gameObject));
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
