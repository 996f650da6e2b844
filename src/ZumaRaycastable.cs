using UnityEngine;

/// <summary>
/// Something the mini-game's laser can hit; the controller finds it on the hit collider or its
/// parents and passes the gun's current colour.
/// </summary>
public abstract class ZumaRaycastable : MonoBehaviour
{
	public abstract void OnRaycast(int colorType);
}
