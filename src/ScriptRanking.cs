/*
 * Ranking popup. Start attaches it to the FR canvas, clears both lists and asks RankingManager to
 * save the high score, with RankingCallback as the callback. RankingCallback builds one
 * RankingDetail row per entry, up to view_count, in content_all. It then builds one more row for
 * the player in content_self. OnView switches between 100 and 1000 rows and rebuilds from the
 * ranking already held by RankingManager, without a new save.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScriptRanking : MonoBehaviour
{
    public GameObject content_all;
    public GameObject content_self;

    public Text text_loading;
    public Button button_view;
    public Text text_view;

    /// <summary>
    /// The number of rows shown, switched between 100 and 1000 by OnView.
    /// </summary>
    private int view_count = 100;

    private void Start()
    {
        transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform, false);
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_open");
        transform.DoScaleUpDown(1.1f);
        // Clears rows left in the prefab or from earlier builds before new rows arrive.
        SingletonMonoBehaviour<CommonManager>.Instance.DestroyChildObject(content_all.transform);
        SingletonMonoBehaviour<CommonManager>.Instance.DestroyChildObject(content_self.transform);
        RankingManager.Instance.SaveHighScore(RankingCallback);
    }

    public void OnView()
    {
        // The label always names the other range, the one the next press will switch to. After
        // switching to 1000 it names 100.
        if(view_count == 100)
        {
            view_count = 1000;
            text_view.text = "1～100位\n<size=20>を</size>表示<size=20>する</size>";
        }
        else
        {
            view_count = 100;
            text_view.text = "1～1000位\n<size=20>を</size>表示<size=20>する</size>";
        }
        // Hidden during the rebuild. RankingCallback shows it again.
        button_view.gameObject.SetActive(false);
        SingletonMonoBehaviour<CommonManager>.Instance.DestroyChildObject(content_all.transform);
        SingletonMonoBehaviour<CommonManager>.Instance.DestroyChildObject(content_self.transform);
        RankingCallback();
    }

    private void RankingCallback()
    {
        text_loading.gameObject.SetActive(false);
        button_view.gameObject.SetActive(true);

        List<RankingData> ranking_list = new List<RankingData>(RankingManager.Instance.GetRanking());

        string target_id = SingletonMonoBehaviour<DataManager>.Instance.GetNcmbId();
        int rank = 1;
        GameObject rankingdetail;
        int self_rank = 0;
        // Stops at view_count or at the end of the list, whichever comes first. An empty list
        // still gets the self row below.
        for(int i = 0; i < view_count && i < ranking_list.Count; i++)
        {
            rank = i + 1;
            rankingdetail = Instantiate<GameObject>(Resources.Load<GameObject>("Prefab/RankingDetail"));
            rankingdetail.name = (i + 1).ToString();
            rankingdetail.GetComponent<RectTransform>().SetParent(content_all.transform, false);

            // The player's own entry is filled from local DataManager and manager values rather
            // than from the server record, and it is highlighted.
            if (ranking_list[i].objectid == target_id)
            {
                rankingdetail.GetComponent<ScriptRankingDetail>().SetData(
                    rank,
                    SingletonMonoBehaviour<DataManager>.Instance.GetName(),
                    SingletonMonoBehaviour<DataManager>.Instance.GetBestFloor(),
                    SingletonMonoBehaviour<DataManager>.Instance.GetTensei(),
                    SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerList().Count, SingletonMonoBehaviour<EnemyManager>.Instance.GetCardCount(),
                    SingletonMonoBehaviour<SkillManager>.Instance.GetAtk(0),
                    true);
                self_rank = rank;
            }
            else
            {
                rankingdetail.GetComponent<ScriptRankingDetail>().SetData(rank, ranking_list[i].name, ranking_list[i].floor, ranking_list[i].tensei, ranking_list[i].chara, ranking_list[i].other, ranking_list[i].atk);
            }
        }

        rankingdetail = Instantiate<GameObject>(Resources.Load<GameObject>("Prefab/RankingDetail"));
        rankingdetail.GetComponent<RectTransform>().SetParent(content_self.transform, false);
        // A self_rank of 0 means the player was not among the shown rows, so the rank comes from
        // RankingManager.GetRank instead.
        if(self_rank == 0)
        {
            self_rank = RankingManager.Instance.GetRank();
        }
        rankingdetail.GetComponent<ScriptRankingDetail>().SetData(
            self_rank,
            SingletonMonoBehaviour<DataManager>.Instance.GetName(),
            SingletonMonoBehaviour<DataManager>.Instance.GetBestFloor(),
            SingletonMonoBehaviour<DataManager>.Instance.GetTensei(),
            SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerList().Count, SingletonMonoBehaviour<EnemyManager>.Instance.GetCardCount(),
            SingletonMonoBehaviour<SkillManager>.Instance.GetAtk(0),
            true);
    }

    public void OnRankingClose()
    {
        transform.DOLocalMoveY(1920, 0.2f).SetEase(DG.Tweening.Ease.InOutBack);
        // Destroys the popup once the 0.2 s slide-out finishes. The delayed call ignores time
        // scale.
        DG.Tweening.DOVirtual.DelayedCall(0.2f, () => Destroy(gameObject), true);
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_close");
	}

    public void OnTwitter()
    {
        SingletonMonoBehaviour<SocialManager>.Instance.Twitter(5);
    }
}
