// Stand-in for UnityEngine.UI.Button (Unity UI): a button; the start calls its handler as a click would.
namespace UnityEngine.UI
{
	public class Button : MonoBehaviour
	{
		public bool interactable = true;
	}
}
