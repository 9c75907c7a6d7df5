// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): the scene's input dispatcher; the start plays its part.
namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
	}
}
