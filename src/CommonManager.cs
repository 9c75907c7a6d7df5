/*
 * Shared helpers kept alive across scenes as one instance: random draws, child cleanup, 2D touch
 * hit tests, sprite loading and compact number text with Japanese unit suffixes. It also holds two
 * pieces of input state. One is a button cooldown that IsButton starts and Update counts down. The
 * other is an input-ok flag that InputOk raises and the WaitInputOk coroutine consumes. Update
 * also spawns a hit effect wherever a new touch begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CommonManager : SingletonMonoBehaviour<CommonManager>
{
    float is_button = 0f;
    bool is_input_ok = false;

    void Awake()
    {
        //シーン遷移で破棄対象としない。シングルトンの複数持ちを防ぐ
        if (this != SingletonMonoBehaviour<CommonManager>.Instance)
        {
            Destroy(this);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Returns true with probability num/all: Range(0, all) yields 0..all-1, and num of those
    /// values are at most num-1. Example: num 1 and all 4 give 25%.
    /// </summary>
    public bool GetRandom(int num, int all)
    {  
        if(Random.Range(0,all) <= num - 1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Draws from start..end inclusive and skips not when it lies in that range. In that case one
    /// fewer value is drawn, and results at or above not shift up by one. Example: 1, 5, not 3
    /// draws 1..4 and maps 3 to 4 and 4 to 5, giving 1, 2, 4 or 5.
    /// </summary>
    public int GetRandomRange(int start, int end, int not=-1)
    {
        int val = start;

        if(start <= not && not <= end)
        {
            val = UnityEngine.Random.Range(start, end);
            if(val >= not)
            {
                ++val;
            }
        }
        else
        {
            val = UnityEngine.Random.Range(start, end+1);
        }

        return val;
    }

    public void DestroyChildObject(Transform parent_trans)
    {
        // Indexing by i stays valid because Destroy is deferred to the end of the frame, so
        // childCount does not shrink during the loop.
        for (int i=0; i < parent_trans.childCount; i++)
        {
            Destroy(parent_trans.GetChild(i).gameObject);
        }
    }

    public Collider2D getTouchCollider2D(float touch_x, float touch_y)
    {
        return UnityEngine.Physics2D.OverlapPoint(UnityEngine.Camera.main.ScreenToWorldPoint(new Vector2(touch_x, touch_y)));
    }

    public Sprite GetSprite(string fileName, string spriteName)
    {
        return System.Array.Find(Resources.LoadAll<Sprite>(fileName), (Sprite sprite) => sprite.name.Equals(spriteName));
    }
    
    public Sprite GetSprite(string fileName)
    {
        return Resources.Load<Sprite>(fileName); 
    }

    /// <summary>
    /// Values up to 9999 print as plain digits. Larger values keep the 1 to 4 leading digits, two
    /// more digits after a point, and the unit character for each group of four digits, or ∞ past
    /// the end of the unit table. Example: 123456 has 6 digits, so tmp is 5 and tmp2 is 2, giving
    /// 12.34 plus the character at index 1, 万.
    /// </summary>
    public string GetText(System.Numerics.BigInteger val)
    {
        string result = "";

        string temp = "";
        if(val <= 9999)
        {
            result = val.ToString("0");
        }
        else
        {
            temp = val.ToString("0");

            //万億兆京垓
            string num = " 万億兆京垓杼穣溝澗正載極恒阿那不無矜伽最摩婆多界普禰弥毘僧薩贍盛素訶薄擔称持異顛末伺周高妙泥理動蒲魯達陀懺調離勃怛鉢尸翳諦偈歩計細睥謎娑契母野羯迷者駄烏演";
            int tmp = temp.Length-1;
            int tmp2 = (temp.Length-1)%4 + 1;
            
            result = temp.Substring(0,tmp2);
            result += "." + temp.Substring(tmp2, 2);
            if(tmp/4 >= num.Length)
            {
                result = "∞";
            }
            else
            {
                result += num.Substring(tmp/4, 1);
            }
        }

        return result;
    }

    /// <summary>
    /// Returns true while a cooldown is running. Otherwise it starts a cooldown of val seconds and
    /// returns false, so the first press passes and repeats within val seconds are rejected.
    /// </summary>
    public bool IsButton(float val=0f)
    {
        if(is_button > 0f)
        {
            return true;
        }
        else
        {
            is_button = val;
            return false;
        }
    }

    public void NotButton()
    {
        is_button = 0f;
    }

    public IEnumerator WaitInputOk()
    {
        while(!is_input_ok)
        {
            yield return null;
        }

        // The flag is cleared only after the half-second delay, so the next wait blocks until
        // InputOk is called again.
        yield return new WaitForSeconds(0.5f);
        is_input_ok = false;
    }

    public void InputOk()
    {
        is_input_ok = true;
    }

    /// <summary>
    /// Completes on the frame the primary mouse button is pressed.
    /// </summary>
    public IEnumerator WaitTap()
    {
        while(true)
        {
            if(Input.GetMouseButtonDown(0))
            {
                break;
            }
            yield return null;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Counts the cooldown down by frame time and clamps it at 0, so IsButton accepts input
        // again.
        if(is_button > 0f)
        {
            is_button -= Time.deltaTime;
            if(is_button < 0f)
            {
                is_button = 0f;
            }
        }

        // タップ可視化
        for(int i=0; i<Input.touchCount; ++i)
        {
            if (Input.touches[i].phase == TouchPhase.Began) 
            {
                var hit_pos = Camera.main.ScreenToWorldPoint( Input.touches[i].position );
                PrefabsCache.PrefabsCacheExtensions.GetInstance(PrefabsCache.Prefab._3D_Hit_03, new Vector3(hit_pos.x, hit_pos.y, 0f), 1f);
            }
        }
    }
}
