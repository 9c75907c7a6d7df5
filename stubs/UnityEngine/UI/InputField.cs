// Stand-in for UnityEngine.UI.InputField (Unity UI): typed text, shown through its textComponent.
namespace UnityEngine.UI
{
	public class InputField : MonoBehaviour
	{
		public Text textComponent;
		string value = "";

		public string text
		{
			get { return value; }
			set
			{
				this.value = value ?? "";
				if (textComponent != null)
				{
					textComponent.text = this.value;
				}
			}
		}
	}
}
