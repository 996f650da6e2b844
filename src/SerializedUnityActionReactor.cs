/*
 * Abstract MonoBehaviour base that SerializedUnityAction resolves GameObject targets to.
 */
using UnityEngine;

public abstract class SerializedUnityActionReactor : MonoBehaviour
{
}
