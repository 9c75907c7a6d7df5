/*
 * Runs the rebirth confirmation panel and the rebirth sequence. Start places the panel on the FR
 * canvas, records the current floor and works out the diamond reward shown on the panel. OnOk
 * starts OkCoroutine unless CommonManager.IsButton(1.0f) is true or the game is in GAME_STOP. The
 * coroutine plays a timed scene: the flash fades in, the doors close, the panel switches to its
 * completion state, and PlayManager, DataManager, AudioManager, CharactorManager and SkillManager
 * are called in a fixed order before the doors open. OnOk2 closes the panel and shows a card for
 * the floor recorded in Start.
 */
using PrefabsCache;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScriptTensei : MonoBehaviour {
	public Image image_tensei;
	public Image image_chara;
	public Image image_flash;
	public Image image_dia;
	public Text text_title;
	public Text text_sub;
	public Button button_ok;
	public Button button_ok2;
	public Button button_cancel;
	public Text text_dia;
	public Image image_door_left;
	public Image image_door_right;

	/// <summary>
	/// Set once in Start, so OnOk2 uses the floor from before the rebirth even if later calls
	/// change the stored floor.
	/// </summary>
	private int last_floor;
	private int dia;

	public void OnOk(){
		//処理中タップはNG
		if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton (1.0f)) {
			return;
		}
		//処理中タップはNG
		if (SingletonMonoBehaviour<PlayManager>.Instance.game_type == PlayManager.eGameType.GAME_STOP) {
			return;
		}
		StartCoroutine (OkCoroutine ());
	}

	private System.Collections.IEnumerator OkCoroutine(){
		// The state is set to GAME_READY and characters are stopped before any animation starts.
		SingletonMonoBehaviour<PlayManager>.Instance.SetGameType (PlayManager.eGameType.GAME_READY);
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_charge", 0);
		SingletonMonoBehaviour<CharactorManager>.Instance.StopCharactor (true,false);
		float w;
		float h;
		// 576/1024 is the 9:16 reference aspect; w or h grows by how far the screen exceeds it.
		// Example: 1080x2340 is narrower (0.46 < 0.5625), so w = 1 and h = 2.1667 / 1.7778 ≈ 1.22;
		// 1536x2048 gives w = 0.75 / 0.5625 ≈ 1.33 and h = 1.
		if (1.0f * Screen.width / Screen.height < 576f / 1024f) {
			w = 1.0f;
			h = 1.0f * Screen.height / Screen.width / (16f / 9f);
		} else {
			w = 1.0f * Screen.width / Screen.height / (576f / 1024f);
			h = 1.0f;
		}
		image_flash.gameObject.SetActive (true);
		// The overlay's own size is multiplied, so each run of the coroutine enlarges it further.
		image_flash.GetComponent<RectTransform> ().sizeDelta = new Vector2 (w * image_flash.GetComponent<RectTransform> ().sizeDelta.x, h * image_flash.GetComponent<RectTransform> ().sizeDelta.y);
		Instantiate (Resources.Load<GameObject> ("Prefab/timeMagicReturn"));

		image_flash.DOFade (1, 2.0f).SetEase (Ease.InQuart);
		yield return new WaitForSeconds (2f);

		image_tensei.transform.localScale = Vector2.zero;
		image_door_left.gameObject.SetActive (true);
		image_door_left.GetComponent<RectTransform> ().sizeDelta = new Vector2 (w * image_door_left.GetComponent<RectTransform> ().sizeDelta.x, h * image_door_left.GetComponent<RectTransform> ().sizeDelta.y);
		// The doors start 4 world units off to either side and meet at x 0 in 0.3 s.
		image_door_left.transform.SetPosX (-4f);
		image_door_left.transform.DOMoveX (0f, 0.3f);
		image_door_right.gameObject.SetActive (true);
		image_door_right.GetComponent<RectTransform> ().sizeDelta = new Vector2 (w * image_door_right.GetComponent<RectTransform> ().sizeDelta.x, h * image_door_right.GetComponent<RectTransform> ().sizeDelta.y);
		image_door_right.transform.SetPosX (4f);
		image_door_right.transform.DOMoveX (0f, 0.3f);
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_door_close", 0);
		SingletonMonoBehaviour<CharactorManager>.Instance.HealCharactor ();
		yield return new WaitForSeconds (0.2f);

		// After the 0.2 s wait the doors have nearly closed, so the panel is swapped to its
		// completion layout behind them.
		PrefabsCache.Prefab.flashA.GetInstance (Vector2.zero, 2f);
		image_tensei.GetComponent<RectTransform> ().sizeDelta = new Vector2 (550f, 500f);
		if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom (1, 2)) {
			image_chara.sprite = SingletonMonoBehaviour<CommonManager>.Instance.GetSprite ("Image/tohosd_16", "tohosd_16_15");
		} else {
			image_chara.sprite = SingletonMonoBehaviour<CommonManager>.Instance.GetSprite ("Image/tohosd_16", "tohosd_16_13");
		}
		text_title.text = "転生完了";
		// Offsets are relative to the current positions, so they are meant to be applied once per
		// panel.
		text_title.transform.SetLocalPosY (text_title.transform.localPosition.y + 15f);
		text_sub.text = "転生おめでとう！\nカードを１枚あげるわ！";
		text_sub.transform.SetLocalPosY (text_sub.transform.localPosition.y - 20f);
		image_dia.gameObject.SetActive (false);
		button_ok.gameObject.SetActive (false);
		button_cancel.gameObject.SetActive (false);
		button_ok2.gameObject.SetActive (true);
		image_flash.gameObject.SetActive (false);

		yield return new WaitForSeconds (1.5f);
		// The rebirth itself and the gold reset run 1.5 s after the completion layout, while the
		// doors are still shut.
		SingletonMonoBehaviour<PlayManager>.Instance.TenseiStart ();
		SingletonMonoBehaviour<DataManager>.Instance.ResetGold ();

		yield return new WaitForSeconds (1.0f);

		SingletonMonoBehaviour<AudioManager>.Instance.StopBGM ();
		SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM ("bgm_play");
		// Drops the number of diamonds worked out in Start.
		SingletonMonoBehaviour<PlayManager>.Instance.DiaDrop (dia);
		image_tensei.transform.DoScaleUpDown (1.2f);
		PrefabsCache.Prefab._2D_Sing_01.GetInstance (Vector2.zero, 3f);

		// Each door slides back 4 units and is hidden once its move completes.
		image_door_left.transform.DOMoveX (-4f, 0.2f).OnComplete (() => {
			image_door_left.gameObject.SetActive (false);
		});
		image_door_right.transform.DOMoveX (4f, 0.2f).OnComplete (() => {
			image_door_right.gameObject.SetActive (false);
		});
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_door_open", 0);
		// Characters are restarted and the gold display refreshed only after the rebirth calls
		// above.
		SingletonMonoBehaviour<CharactorManager>.Instance.StopCharactor (false, true);
		SingletonMonoBehaviour<SkillManager>.Instance.SkillButtonReset ();
		SingletonMonoBehaviour<DataManager>.Instance.ResetGold ();
		SingletonMonoBehaviour<PlayManager>.Instance.UpdateGold ();
	}

	public void OnCancel(){
		// Cancel slides the panel off the top of the screen and destroys it when the tween
		// completes.
		transform.DOLocalMoveY (1920f, 0.2f).SetEase (Ease.InOutBack).OnComplete (() => {
			Destroy (gameObject);
		});
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_close", 0);
	}

	public void OnOk2(){
		transform.DOLocalMoveY (1920f, 0.2f).SetEase (Ease.InOutBack).OnComplete (() => {
			Destroy (gameObject);
		});
		PrefabsCache.Prefab.OtherGet.GetInstance().GetComponent<ScriptOtherGet>().SetData(SingletonMonoBehaviour<EnemyManager>.Instance.GetTenseiSprite(last_floor),true);
	}

	// Use this for initialization
	void Start () {
		image_chara.transform.DoRotateLoop (2f, 2f);
		transform.SetParent (SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform, false);
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_open",0);
		image_tensei.transform.DoScaleUpDown (1.2f);
		last_floor = SingletonMonoBehaviour<DataManager>.Instance.GetFloor ();
		// Integer division truncates toward zero. Example: floor 601 gives 600/20 = 30 plus 100/50
		// = 2, so 32; floor 501 gives 25 + 0 = 25.
		dia = (last_floor - 1) / 20;
		dia += (last_floor - 501) / 50;
		text_dia.text = "× " + dia.ToString ();
	}
}
