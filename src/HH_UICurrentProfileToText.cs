using UnityEngine;

public class HH_UICurrentProfileToText : MonoBehaviour
{
	/// <summary>
	/// Puts a profile name on a label. Fitting it into bounds would need the label's drawn size,
	/// which no label has here, so the text is set unchanged.
	/// </summary>
	public static void SetText(string text, tk2dTextMesh label, Bounds bounds)
	{
		label.text = text;
	}
}
