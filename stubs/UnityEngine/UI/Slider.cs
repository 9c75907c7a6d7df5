// Stand-in for UnityEngine.UI.Slider (Unity UI): a slider's value (the range is set up in the scene, not checked here).
namespace UnityEngine.UI
{
	public class Slider : MonoBehaviour
	{
		public float value;
	}
}
