// Stand-in for UnityEngine.UI.Outline (Unity UI): the outline effect of a Text, with its color.
namespace UnityEngine.UI
{
	public class Outline : MonoBehaviour
	{
		public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
	}
}
