/// <summary>
/// A popup that shows a take-over code and password from RankingManager and copies them to the
/// clipboard. If a code already exists, it is shown at once with the copy buttons enabled.
/// Otherwise the player presses the output button, which asks RankingManager to make a code and
/// calls OutputCoroutine when done.
/// </summary>
public class ScriptTakeOverA : UnityEngine.MonoBehaviour
{
    public UnityEngine.UI.Button button_output;
    public UnityEngine.UI.Button button_copy;
    public UnityEngine.UI.Button button_copy_psw;
    public UnityEngine.UI.Text text_output_code;
    public UnityEngine.UI.Text text_output_code_psw;
    private void Start()
    {
        base.transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform, false);
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_open");
        TransformExtension.SetLocalPosY(base.transform, 0f);
        TransformExtension.DoScaleUpDown(base.transform, 1.1f);
        string takeOverCode = RankingManager.Instance.GetTakeOverCode();
        string takeOverPsw = RankingManager.Instance.GetTakeOverPsw();
        // When a code is already present, only copying is offered.
        if (takeOverCode != "")
        {
            UnityEngine.Debug.Log("aaa");
            text_output_code.text = takeOverCode;
            text_output_code_psw.text = takeOverPsw;
            ButtonExtension.SetEnable(button_copy, true);
            ButtonExtension.SetEnable(button_copy_psw, true);
            ButtonExtension.SetEnable(button_output, false);
        }
        else
        {
            ButtonExtension.SetEnable(button_copy, false);
            ButtonExtension.SetEnable(button_copy_psw, false);
            ButtonExtension.SetEnable(button_output, true);
        }
    }
    public void OnOutput()
    {
        // Proceeds only when IsButton(1f) returns false. The output button is disabled before the
        // request, so it cannot be pressed again.
        if (!SingletonMonoBehaviour<CommonManager>.Instance.IsButton(1f))
        {
            ImageExtension.Spread(button_output.GetComponent<UnityEngine.UI.Image>(), 1.2f, 0.5f);
            ButtonExtension.SetEnable(button_output, false);
            // OutputCoroutine is passed as the completion callback.
            RankingManager.Instance.MakeTakeOverCode(OutputCoroutine);
        }
    }
    public void OutputCoroutine()
    {
        string takeOverCode = RankingManager.Instance.GetTakeOverCode();
        string takeOverPsw = RankingManager.Instance.GetTakeOverPsw();
        // The fields are filled only when both values come back non-empty. The sound plays either
        // way, and the output button stays disabled.
        if (takeOverCode != "" && takeOverPsw != "")
        {
            text_output_code.text = takeOverCode;
            ButtonExtension.SetEnable(button_copy, true);
            text_output_code_psw.text = takeOverPsw;
            ButtonExtension.SetEnable(button_copy_psw, true);
        }
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_ok");
    }
    public void OnCopy()
    {
        // An empty field means no code has been produced yet, so nothing is copied.
        if (text_output_code.text != "")
        {
            ImageExtension.Spread(button_copy.GetComponent<UnityEngine.UI.Image>(), 1.2f, 0.5f);
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_ok");
            UniClipboard.SetText(text_output_code.text);
        }
    }
    public void OnCopyPsw()
    {
        if (text_output_code_psw.text != "")
        {
            ImageExtension.Spread(button_copy_psw.GetComponent<UnityEngine.UI.Image>(), 1.2f, 0.5f);
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_ok");
            UniClipboard.SetText(text_output_code_psw.text);
        }
    }
    public void OnClose()
    {
        // Closing is skipped while CommonManager.IsButton(0f) returns true; otherwise the popup
        // slides off and is destroyed after 0.2 seconds.
        if (!SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0f))
        {
            DG.Tweening.TweenSettingsExtensions.SetEase(DG.Tweening.ShortcutExtensions.DOLocalMoveY(base.transform, 1920f, 0.2f), DG.Tweening.Ease.InOutBack);
            DG.Tweening.DOVirtual.DelayedCall(0.2f, delegate
            {
                UnityEngine.Object.Destroy(base.gameObject);
            });
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_close");
        }
    }
    private void Update()
    {
    }
}
