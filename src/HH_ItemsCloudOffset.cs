using UnityEngine;

/// <summary>
/// Where an item's picture sits in a bed's order cloud and on the nurse's tray.
/// </summary>
public class HH_ItemsCloudOffset : MonoBehaviour {

    public bool resize;
    public Vector3 centerItemOffset;
    public Vector3 leftItemOffset;
    public Vector3 rightItemOffset;
    public Vector3 trayItemOffset;
}
