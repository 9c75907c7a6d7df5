/*
 * Fills one ranking row: SetData writes each value into its Text, adds the rank suffix and passes
 * atk to SetText. When self is true the frame turns white. Otherwise it keeps the prefab's colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScriptRankingDetail : MonoBehaviour
{

    public Image image_frame;

    public Text text_rank;
    public Text text_name;
    public Text text_floor;
    public Text text_tensei;
    public Text text_chara;
    public Text text_other;
    public Text text_atk;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void SetData(int rank, string name, int floor, int tensei, int chara, int other, System.Numerics.BigInteger atk, bool self = false)
    {
        text_rank.text = rank.ToString() + "<size=25>位</size>";
        text_name.text = name;
        text_floor.text = floor.ToString();
        text_tensei.text = tensei.ToString();
        text_chara.text = chara.ToString();
        text_other.text = other.ToString();
        text_atk.SetText(atk);

        if (self)
        {
            image_frame.color = Color.white;
        }
    }

}
