// Stand-in for UnityEngine.UI.Image (Unity UI): shows a sprite, optionally filled partly.
namespace UnityEngine.UI
{
	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}
}
