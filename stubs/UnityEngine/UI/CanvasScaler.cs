// Stand-in for UnityEngine.UI.CanvasScaler (Unity UI): whether the canvas scales by width (0) or height (1).
namespace UnityEngine.UI
{
	public class CanvasScaler : MonoBehaviour
	{
		public float matchWidthOrHeight;
	}
}
