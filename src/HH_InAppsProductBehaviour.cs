using UnityEngine;

/// <summary>
/// This script should be putted on any object which is carrying any link to a
/// IAP product
/// </summary>
public class HH_InAppsProductBehaviour : MonoBehaviour {
	/// <summary>
	/// Serialized field that names the product this object refers to.
	/// </summary>
	public HH_InAppsProductType productType;
}
