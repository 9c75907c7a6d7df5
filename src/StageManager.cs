using UnityEngine;

/// <summary>
/// Stage backgrounds: one stage per 100 floors, cycling through the sprites in Image/Stage.
/// </summary>
public class StageManager : SingletonMonoBehaviour<StageManager>
{
	private const int STAGE_FLOOR = 100;

	private Sprite[] sprite_list;

	void Awake()
	{
		//シーン遷移で破棄対象としない。シングルトンの複数持ちを防ぐ
		if (this != SingletonMonoBehaviour<StageManager>.Instance)
		{
			Destroy(this);
			return;
		}
		DontDestroyOnLoad(gameObject);

		sprite_list = Resources.LoadAll<Sprite>("Image/Stage");
	}

	//階層の背景(0は現在の階層)
	public Sprite GetSprite(int floor)
	{
		if (floor == 0)
		{
			floor = SingletonMonoBehaviour<DataManager>.Instance.GetFloor();
		}
		// Floors 1-100 are stage 0, 101-200 stage 1, and so on.
		return sprite_list[(floor - 1) / STAGE_FLOOR % sprite_list.Length];
	}
}
