using UnityEngine;

/// <summary>
/// Marks a tk2dButton that steps the UI back.
/// </summary>
public class HH_BackButton : MonoBehaviour
{
	public bool HasOnlySoundNoAction;
	public bool HasCloseWindowSound;
}
