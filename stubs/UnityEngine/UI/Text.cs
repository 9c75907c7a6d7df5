// Stand-in for UnityEngine.UI.Text (Unity UI): a label.
namespace UnityEngine.UI
{
	public class Text : Graphic
	{
		public string text = "";
	}
}
