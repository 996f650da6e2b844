/*
 * An empty MonoBehaviour base that HH_Entity derives from without adding members.
 */
using UnityEngine;

public class HH_InteractiveObjectBase : MonoBehaviour {
}
