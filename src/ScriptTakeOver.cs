/// <summary>
/// A small menu popup that opens on the FR canvas with a sound and a scale bounce. It offers two
/// choices: each loads its prefab from Resources (Prefab/TakeOverA or Prefab/TakeOverB),
/// instantiates it and then closes this menu.
/// </summary>
public class ScriptTakeOver : UnityEngine.MonoBehaviour
{
    private void Start()
    {
        base.transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform, false);
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_open");
        TransformExtension.SetLocalPosY(base.transform, 0f);
        TransformExtension.DoScaleUpDown(base.transform, 1.1f);
    }
    public void OnA()
    {
        UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefab/TakeOverA"));
        OnClose();
    }
    public void OnB()
    {
        UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefab/TakeOverB"));
        OnClose();
    }
    public void OnClose()
    {
        // Slides off upward and is destroyed after 0.2 seconds, once the tween ends.
        DG.Tweening.TweenSettingsExtensions.SetEase(DG.Tweening.ShortcutExtensions.DOLocalMoveY(base.transform, 1920f, 0.2f), DG.Tweening.Ease.InOutBack);
        DG.Tweening.DOVirtual.DelayedCall(0.2f, delegate
        {
            UnityEngine.Object.Destroy(base.gameObject);
        });
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_close");
    }
    private void Update()
    {
    }
}
