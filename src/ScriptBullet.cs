/*
 * Shows a bullet in one colour by activating only the child at the given index in color; an index
 * outside the array hides them all.
 */
using UnityEngine;

public class ScriptBullet : MonoBehaviour
{
    public GameObject[] color;

    public void SetColor(int val)
    {
        for (int i = 0; i < color.Length; ++i)
        {
            if (i == val)
            {
                color[i].SetActive(true);
            }
            else
            {
                color[i].SetActive(false);
            }
        }
    }

    void Start()
    {

    }

    void Update()
    {
    }
}
