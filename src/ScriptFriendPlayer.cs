/*
 * Runs a friend's burst of attacks after ScriptFriend's cut-in. SetData places it under the FW
 * canvas, sets the sprite and starts a coroutine. The coroutine hits 100 times about 0.1 seconds
 * apart, so about 10 seconds in all. Each hit lands at a random point near the left side, with the
 * character hopping from one side to the other. Each hit damages the enemy with the friend's
 * attack value, and then the object destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using PrefabsCache;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public class ScriptFriendPlayer : MonoBehaviour
{
    public Image image_chara;
    string player_name;
    /// <summary>
    /// Overwritten with the friend's atk when the coroutine starts.
    /// </summary>
    BigInteger atk = 5;
    int rank;
    int start_floor;
 
    void Start()
    {
    }

    public void SetData(int chara_no)
    {
        transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFWCanvas().transform, false);
        image_chara.sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite(chara_no);
        StartCoroutine(AttackCoroutine());
    }

    IEnumerator AttackCoroutine()
    {
        atk = RankingManager.Instance.GetFriendData().atk;
        // A single wait object is reused; two waits per hit make each cycle 0.1 seconds.
        var wait = new WaitForSeconds(0.05f);
        int i = 0;
        while (i < 100)
        {
            // Tilts 5 degrees and yoyos back over two 0.05-second loops, matching the two waits.
            transform.DORotate(new Vector3(0, 0, 5), 0.05f).SetRelative().SetLoops(2,LoopType.Yoyo);
            yield return wait;
            var pos = new Vector2(UnityEngine.Random.Range(-2.3f, -1.5f), UnityEngine.Random.Range(-1f, 1f));
            // With pos.x = -2, even hits stand at -1.5 facing normally, and odd hits stand at -2.5
            // mirrored by the negative x scale.
            if (i % 2 == 0)
            {
                transform.position = new Vector2(pos.x+0.5f, pos.y);
                transform.localScale = new Vector2(1, 1);
            }
            else
            {
                transform.position = new Vector2(pos.x-0.5f, pos.y);
                transform.localScale = new Vector2(-1, 1);
            }
            if (SingletonMonoBehaviour<DataManager>.Instance.GetEffectAttack() == 1)
            {
                // The hit effects cycle blue, yellow, orange, and they play only when the attack
                // effect setting is 1.
                switch (i % 3)
                {
                    case 0:
                        PrefabsCache.Prefab.hit_blue_2.GetInstance(pos, 1f);
                        break;
                    case 1:
                        PrefabsCache.Prefab.hit_yellow_2.GetInstance(pos, 1f);
                        break;
                    case 2:
                        PrefabsCache.Prefab.hit_orange_2.GetInstance(pos, 1f);
                        break;
                }
            }
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_tap");
            // Damage is applied on every hit, whatever the effect setting.
            SingletonMonoBehaviour<PlayManager>.Instance.DamageEnemy(atk, pos, false, true, 0);
            yield return wait;
            i++;
        }
        // Destroyed rather than freed to the cache, since ScriptFriend created it with
        // Instantiate.
        Destroy(gameObject);
    }

    void Update()
    {
    }
}
