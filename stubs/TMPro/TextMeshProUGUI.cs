// Stand-in for TMPro.TextMeshProUGUI (TextMesh Pro): a UI label with rich-text tags and a font size.
using UnityEngine.UI;

namespace TMPro
{
	public class TextMeshProUGUI : Graphic
	{
		public string text = "";
		public float fontSize = 36f;
	}
}
