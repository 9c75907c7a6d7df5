// Stand-in for UnityEngine.Events and UnityEngine.SceneManagement (Unity engine): UnityAction; SceneManager (namespace only).
namespace UnityEngine.Events
{
	public delegate void UnityAction();
}

namespace UnityEngine.SceneManagement
{
	// The game only imports this namespace; there is one scene here.
	public static class SceneManager { }
}
