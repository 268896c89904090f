// Stand-in for TextMeshPro: a label and an input field that hold their text.
using UnityEngine;

namespace TMPro
{
	public class TMP_Text : MonoBehaviour
	{
		public string text { get; set; } = "";
	}

	public class TMP_InputField : MonoBehaviour
	{
		public string text { get; set; } = "";
	}
}
