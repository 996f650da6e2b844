using UnityEngine;

/// <summary>
/// Puts the localized text of key into the label on this object whenever it is enabled; disable it
/// to keep a text set from code.
/// </summary>
public class HH_LocalizableText : MonoBehaviour
{
	public string key;

	private void OnEnable()
	{
		GetComponent<tk2dTextMesh>().text = HH_LocalizationController.Get(key);
	}
}
