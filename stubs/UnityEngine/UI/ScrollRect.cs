// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): a scroll view's position (1 = top).
namespace UnityEngine.UI
{
	public class ScrollRect : MonoBehaviour
	{
		public float verticalNormalizedPosition = 1f;
	}
}
