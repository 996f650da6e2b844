using UnityEngine;

/// <summary>
/// Marks a tray anchor of the nurse; its first child is the tray mesh.
/// </summary>
public class Helper_nurse_anchor : MonoBehaviour {
}
