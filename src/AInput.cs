using UnityEngine;

/// <summary>
/// Reads the mouse only, and only its left button (index 0).
/// </summary>
public static class AInput {

    public static Vector3 ScreenPos() {
        return Input.mousePosition;
    }

    public static bool Down() {
        return Input.GetMouseButtonDown(0);
    }

    public static bool Pressed() {
        return Input.GetMouseButton(0);
    }
}
