// Stand-in for UnityEngine.UI.Graphic (Unity UI): base of the drawn UI parts, with color and raycast flag.
namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;

		public RectTransform rectTransform => GetComponent<RectTransform>();
	}
}
