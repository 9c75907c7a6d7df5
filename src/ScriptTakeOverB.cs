/*
 * Lets the player enter an account takeover code and password pasted from the clipboard, and
 * submits them to RankingManager.TakeOver. The panel attaches itself to the PlayManager FR canvas
 * on Start with the submit button disabled. Either paste handler fills its field and enables the
 * button. OnInput disables the button again and either shows a local message or starts the request
 * with Error as the failure callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScriptTakeOverB : MonoBehaviour {
	public Button button_paste;
	public Button button_paste_psw;
	public Button button_input;
	public Text text_error;
	public InputField input_field_output_code;
	public InputField input_field_output_code_psw;
	public Text text_input_code;
	public Text text_input_code_psw;

	// Use this for initialization
	void Start () {
		transform.SetParent (SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform, false);
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_open",0);
		transform.SetLocalPosY (0f);
		transform.DoScaleUpDown (1.1f);
		// The submit button stays disabled until one of the paste handlers calls OnInputCode.
		button_input.SetEnable (false);
	}

	public void OnPaste(){
		button_paste.GetComponent<Image>().Spread(1.2f, 0.5f);
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_ok",0);
		// The code is read from the Text fields, not the InputFields, when submitting.
		input_field_output_code.text = UniClipboard.GetText ();
		OnInputCode ();
	}

	public void OnPastePsw(){
		button_paste_psw.GetComponent<Image>().Spread(1.2f, 0.5f);
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_ok",0);
		input_field_output_code_psw.text = UniClipboard.GetText ();
		OnInputCode ();
	}

	public void OnInput(){
		if (text_input_code.text != "") {
			button_input.GetComponent<Image> ().Spread (1.2f, 0.5f);
			button_input.SetEnable (false);
			// A code equal to the one saved under TAKEOVERCODE gets a message instead of a server
			// request.
			if (PlayerPrefs.GetString ("TAKEOVERCODE") == text_input_code.text) {
				text_error.text = "同じ端末から発行された引継ぎアカウントです。";
			} else {
				RankingManager.Instance.TakeOver (text_input_code.text, text_input_code_psw.text, Error);
			}
		}
	}

	public void Error(){
		text_error.text = "不正なアカウント、もしくは既に引継ぎ済みです。";
	}

	public void OnInputCode(){
		// The button is enabled whatever was pasted; OnInput ignores an empty code.
		button_input.SetEnable (true);
	}


	public void OnClose(){
		// The panel slides up to y 1920 over 0.2 s and is destroyed after a 0.2 s delayed call.
		transform.DOLocalMoveY(1920f, 0.2f).SetEase(Ease.InOutBack);
		DOVirtual.DelayedCall (0.2f, ()=> {
			Destroy(gameObject);
		});
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_close",0);
	}

	// Update is called once per frame
	void Update () {
	
	}
}
