/*
 * Works out, one frame after startup, the world-space areas used to scatter coins, enemies and
 * player units, plus the screen's horizontal limits and two cached icon positions. Init reads the
 * main camera and the four assigned scene objects. The Random* methods then pick uniformly inside
 * the stored bounds, so before Init runs every bound is zero and they return the origin. Only the
 * first instance survives Start, and it persists across scene loads.
 */
using System.Collections.Generic;
using UnityEngine;

public class RangeManager : SingletonMonoBehaviour<RangeManager>
{
    public GameObject object_skill;
    public GameObject object_header;
    public GameObject object_gold;
    public GameObject object_dia;
    float min_x;
    float max_x;
    float coin_range_min_x;
    float coin_range_max_x;
    float coin_range_min_y;
    float coin_range_max_y;
    float enemy_range_min_x;
    float enemy_range_max_x;
    float enemy_range_min_y;
    float enemy_range_max_y;
    float player_range_min_x;
    float player_range_max_x;
    float player_range_min_y;
    float player_range_max_y;
    Vector3 position_gold;
    Vector3 position_dia;

    public Vector2 RandomCoinRange()
    {
        return new Vector2(Random.Range(coin_range_min_x, coin_range_max_x), Random.Range(coin_range_min_y, coin_range_max_y));
    }

    public Vector2 RandomEnemyRange()
    {
        return new Vector2(Random.Range(enemy_range_min_x, enemy_range_max_x), Random.Range(enemy_range_min_y, enemy_range_max_y));
    }

    public Vector2 RandomPlayerRange()
    {
        return new Vector2(Random.Range(player_range_min_x, player_range_max_x), Random.Range(player_range_min_y, player_range_max_y));
    }

    public Vector3 GetPositionGold()
    {
        return position_gold;
    }

    public Vector3 GetPositionDia()
    {
        return position_dia;
    }

    public void Start()
    {
        // DelayInit starts before the duplicate check, so Init runs one frame after Start and
        // reads object_skill, object_header, object_gold and object_dia where they stand on that
        // later frame.
        DelayInit();
        if (this != Instance)
        {
            Destroy(this);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
    }

    public float GetScreenMinX()
    {
        return min_x;
    }

    public float GetScreenMaxX()
    {
        return max_x;
    }

    void DelayInit()
    {
        StartCoroutine(DelayInitCoroutine());
    }

    System.Collections.IEnumerator DelayInitCoroutine()
    {
        yield return null;
        Init();
    }

    // 初期化
    void Init()
    {
        float myfloat = 1f * Screen.width / Screen.height;
        // 2D範囲座標
        min_x = Camera.main.ViewportToWorldPoint(Vector2.zero).x;
        // Horizontal limits are clamped to ±2.4 world units, so a camera whose left edge maps to
        // -2.8 still yields min_x = -2.4.
        if (min_x < -2.4f)
        {
            min_x = -2.4f;
        }
        max_x = Camera.main.ViewportToWorldPoint(Vector2.one).x;
        if (2.4f < max_x)
        {
            max_x = 2.4f;
        }
        // 0.5625 is 9:16 width over height. A 1080×2340 screen gives about 0.46 and takes the
        // first enemy range, while 1080×1920 gives exactly 0.5625 and takes the second.
        if (myfloat < 0.5625f)
        {
            enemy_range_min_x = -0.2f;
            enemy_range_max_x = 0.6f;
            enemy_range_min_y = -1.4f;
            enemy_range_max_y = 1.0f;
        }
        else
        {
            enemy_range_min_x = -0.5f;
            enemy_range_max_x = 0.3f;
            enemy_range_min_y = -1.5f;
            enemy_range_max_y = 1.3f;
        }

        coin_range_min_x = min_x;
        coin_range_max_x = max_x;
        // Coins use a 0.9-high band starting 0.6 above the skill object. With that object at y =
        // -3, the band runs from -2.4 to -1.5, and the player band starts at -1.3.
        coin_range_min_y = object_skill.transform.position.y + 0.6f;
        coin_range_max_y = coin_range_min_y + 0.9f;

        player_range_min_x = 0.5f;
        player_range_max_x = max_x;
        player_range_min_y = coin_range_max_y + 0.2f;
        player_range_max_y = object_header.transform.position.y - 1.1f;

        position_gold = object_gold.transform.position;
        position_dia = object_dia.transform.position;
    }
}
