/*
 * Controls a pooled flying treasure that crosses the FW canvas and gives a reward when tapped.
 * Init is run each time the object is reused: it resets the visuals, restarts the crossing and
 * bobbing tweens, and picks the treasure type from a per-instance counter, random rolls and
 * whether a friend or a movie is available. OnTap starts TapCoroutine once, which stops the
 * movement, plays the reward for the chosen type, fades the object out and calls DestroyFunc.
 * DestroyFunc is also reached when the crossing tween ends untapped; it notifies TimeManager and
 * returns the object to PrefabsCache.
 */
using PrefabsCache;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScriptTreasure : MonoBehaviour {
	/// <summary>
	/// Counts Init calls on this instance; because the object is pooled the count carries over
	/// between appearances and drives the every-third and every-tenth choices.
	/// </summary>
	private int count;
	/// <summary>
	/// Blocks a second tap from starting another reward coroutine.
	/// </summary>
	private bool is_open;
	private const int TYPE_COIN = 0;
	private const int TYPE_DIA = 1;
	private const int TYPE_MOVIE = 2;
	private const int TYPE_TWITTER = 3;
	private const int TYPE_FRIEND = 4;

	private int treasure_type;
	/// <summary>
	/// Tweens are kept so that Init and TapCoroutine can kill them; a reused object would otherwise
	/// still run the previous appearance's tweens.
	/// </summary>
	private Tweener tween_move;
	private Tweener tween_move2;
	private Tweener tween_move3;
	private Tweener tween_wing1;
	private Tweener tween_wing2;

	public Image image_chara;
	public Text text_bonus;
	public GameObject effect_bonus;
	public Outline out_line;
	public GameObject group_wing;
	public GameObject wing_left;
	public GameObject wing_right;
	public CanvasGroup canvas_group;

	void Start(){
	}

	public void Init () {
		count++;

		if (!image_chara.gameObject.activeSelf) {
			image_chara.gameObject.SetActive (true);
		}
		// Colour, alpha and scale are reset here because an earlier appearance may have faded or
		// resized the object.
		image_chara.color = Color.white;
		is_open = false;
		transform.SetParent (SingletonMonoBehaviour<PlayManager>.Instance.GetFWCanvas ().transform, false);
		// Placed as the first sibling so it draws behind the other elements on the canvas.
		transform.SetAsFirstSibling ();

		if (tween_move!=null)tween_move.Kill();
		if (tween_move2!=null) tween_move2.Kill ();
		if (tween_move3!=null) tween_move3.Kill ();

		transform.SetLocalPosXY (-700f, 680f);
		// Crosses from x -700 to 700 in 40 s; reaching the end without a tap frees the object
		// through DestroyFunc.
		tween_move = transform.DOLocalMoveX (700.0f, 40).SetEase (Ease.Linear).OnComplete(()=>{
			DestroyFunc ();
		});
		// Bobs 20 units up and down from the start height every 0.6 s, looping with no end.
		tween_move2 = transform.DOLocalMoveY (20f, 0.6f).SetRelative ().SetEase (Ease.Linear).SetLoops (-1, LoopType.Yoyo);
		group_wing.gameObject.SetActive (false);
		canvas_group.alpha = 1.0f;

		// Friend has priority on every tenth call. Example: count 30 with FetchFriend false falls
		// through to the count % 3 check; count 10 with FetchFriend false goes to the coin or
		// diamond roll.
		if (count % 10 == 0 && RankingManager.Instance.FetchFriend ()) {
			treasure_type = TYPE_FRIEND;
			image_chara.sprite = SingletonMonoBehaviour<CommonManager>.Instance.GetSprite("Image/05");
			out_line.enabled = false;
			group_wing.gameObject.SetActive (true);
			if (tween_wing1 != null) {
				tween_wing1.Kill ();
			}
			if (tween_wing2 != null) {
				tween_wing2.Kill ();
			}
			// Wing rotation is reset before starting new tweens because a killed tween leaves the
			// wing at whatever angle it had reached.
			wing_left.transform.rotation = Quaternion.Euler (Vector3.zero);
			wing_right.transform.rotation = Quaternion.Euler (Vector3.zero);
			// Each wing swings to ±20 degrees over 0.6 s after a 0.6 s delay and swings back, with
			// no end.
			tween_wing1 = wing_left.transform.transform.DORotate (new Vector3 (0f, 0f, -20f), 0.6f).SetDelay (0.6f).SetLoops (-1, LoopType.Yoyo).SetEase (Ease.Linear);
			tween_wing2 = wing_right.transform.transform.DORotate (new Vector3 (0f, 0f, 20f), 0.6f).SetDelay (0.6f).SetLoops (-1, LoopType.Yoyo).SetEase (Ease.Linear);
			image_chara.transform.localScale = new Vector2 (0.7f, 0.7f);
			text_bonus.gameObject.SetActive (true);
			text_bonus.text = "フレンド\n<size=40>参戦!!</size>";
			effect_bonus.gameObject.SetActive (true);
		} else {
			// Every third call, if AdfuriManager reports a movie is ready, GetRandom(1, 5) chooses
			// the Twitter type, otherwise the movie type.
			if ((count % 3 == 0) && SingletonMonoBehaviour<AdfuriManager>.Instance.IsMovieReady ()) {
				if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom (1, 5)) {
					treasure_type = TYPE_TWITTER;
					image_chara.sprite = SingletonMonoBehaviour<CommonManager>.Instance.GetSprite("Image/twitter");
					group_wing.gameObject.SetActive (false);
				} else {
					treasure_type = TYPE_MOVIE;
					image_chara.sprite = SingletonMonoBehaviour<CommonManager>.Instance.GetSprite("Image/642ba018b2f81bafadaa933fa8cecf8a");
					group_wing.gameObject.SetActive (true);
					if (tween_wing1 != null) {
						tween_wing1.Kill ();
					}
					if (tween_wing2 != null) {
						tween_wing2.Kill ();
					}
					wing_left.transform.rotation = Quaternion.Euler (Vector3.zero);
					wing_right.transform.rotation = Quaternion.Euler (Vector3.zero);
					tween_wing1 = wing_left.transform.DORotate (new Vector3 (0f, 0f, -20f), 0.6f).SetDelay (0.6f).SetLoops (-1, LoopType.Yoyo).SetEase (Ease.Linear);
					tween_wing2 = wing_right.transform.DORotate (new Vector3 (0f, 0f, 20f), 0.6f).SetDelay (0.6f).SetLoops (-1, LoopType.Yoyo).SetEase (Ease.Linear);
				}
				out_line.enabled = true;
				image_chara.transform.localScale = new Vector2 (0.7f, 0.7f);
				text_bonus.gameObject.SetActive (true);
				text_bonus.text = "ボーナス\n<size=40>GET!!</size>";
				effect_bonus.gameObject.SetActive (true);
			} else {
				// For ordinary appearances the same GetRandom(1, 5) roll chooses diamonds,
				// otherwise coins, with no wings, outline or bonus text.
				if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom (1, 5)) {
					treasure_type = TYPE_DIA;
					image_chara.sprite = SingletonMonoBehaviour<CommonManager>.Instance.GetSprite("Image/tohosd_16", "tohosd_16_9");
				} else {
					treasure_type = TYPE_COIN;
					image_chara.sprite = SingletonMonoBehaviour<CommonManager>.Instance.GetSprite("Image/tohosd_16", "tohosd_16_8");
				}
				image_chara.transform.localScale = Vector2.one;
				text_bonus.gameObject.SetActive (false);
				effect_bonus.gameObject.SetActive (false);
				out_line.enabled = false;
				group_wing.gameObject.SetActive (false);
			}
		}
	}


	public void OnTap(){
		if (is_open) {
			return;
		}
		PrefabsCache.Prefab.Energy16.GetInstance (transform.position);
		// Only coin and diamond treasures play the treasure sound on tap.
		if (treasure_type == TYPE_COIN || treasure_type == TYPE_DIA) {
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_treasure", 0f);
		}
		is_open = true;
		StartCoroutine (TapCoroutine ());
	}

	private System.Collections.IEnumerator TapCoroutine(){
		tween_move.Kill ();
		tween_move2.Kill ();
		tween_move3.Kill ();
		switch (treasure_type) {
		case TYPE_COIN:
			// Coin and diamond treasures shake in place by 20 units every 0.2 s while the rewards
			// drop.
			tween_move3 = transform.DOLocalMoveY (20f, 0.2f).SetRelative ().SetLoops (-1, LoopType.Yoyo);
			yield return new WaitForSeconds (0.2f);
			// Spawns GetRandomRange(80, 120) coins, one every 0.05 s, each worth GetGetGold(),
			// with the sound on every second coin.
			int rd = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange (80, 120);
			var wait = new WaitForSeconds (0.05f);
			for (int i = 0; i < rd; i++) {
				yield return wait;
				if (i % 2 == 0) {
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_coin_out", 0);
				}
				PrefabsCache.Prefab.Coin.GetInstance ().GetComponent<ScriptCoin> ().SetValueAndPosition (SingletonMonoBehaviour<DataManager>.Instance.GetGetGold (), transform.position);
			}
			break;
		case TYPE_DIA:
			tween_move3 = transform.DOLocalMoveY (20f, 0.2f).SetRelative ().SetLoops (-1, LoopType.Yoyo);
			yield return new WaitForSeconds (0.2f);
			// Diamonds drop one every 0.5 s, each worth 1, in a count from GetRandomRange(1, 5).
			rd = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange (1, 5);
			wait = new WaitForSeconds (0.5f);
			for (int i = 0; i < rd; i++) {
				yield return wait;
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_dia_out", 0);
				PrefabsCache.Prefab.Dia.GetInstance ().GetComponent<ScriptDia>().SetValueAndPosition ( 1, transform.position);
			}
			break;
		case TYPE_MOVIE:
			image_chara.Spread (1.8f,0.5f);
			// The movie and Twitter types open the same Movie prefab and differ only in the flag
			// passed to SetData.
			PrefabsCache.Prefab.Movie.GetInstance ().GetComponent<ScriptMovie> ().SetData (true);
			break;
		case TYPE_TWITTER:
			image_chara.Spread (1.8f,0.5f);
			PrefabsCache.Prefab.Movie.GetInstance ().GetComponent<ScriptMovie> ().SetData (false);
			break;
		case TYPE_FRIEND:
				PrefabsCache.Prefab.Friend.GetInstance ().GetComponent<ScriptFriend> ().SetData ();
			break;
		default:
			break;
		}
		effect_bonus.gameObject.SetActive (false);

		// The whole group fades to 0 in 0.2 s; Init puts the alpha back to 1 on the next
		// appearance.
		canvas_group.DOFade (0f, 0.2f);
		yield return new WaitForSeconds (0.2f);

		if (tween_move3 != null) {
			tween_move3.Kill ();
		}

		DestroyFunc ();
	}

	private void DestroyFunc(){
		// TimeManager is told the treasure is gone before the object is returned to the pool.
		SingletonMonoBehaviour<TimeManager>.Instance.SetTreasure ();
		PrefabsCache.Prefab.FreeInstance (gameObject);
	}
}
