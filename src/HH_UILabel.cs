using UnityEngine;

/// <summary>
/// Text label on a tk2dTextMesh of the same object.
/// </summary>
public class HH_UILabel : MonoBehaviour
{
	public void Set(int value)
	{
		Set(value.ToString());
	}

	public void Set(string value)
	{
		GetComponent<tk2dTextMesh>().text = value;
	}
}
