/*
 * Spins the object about its up axis at 4 degrees per second, left, right or stopped, chosen by
 * three methods.
 */
using UnityEngine;

[AddComponentMenu("2D Toolkit/Demo/tk2dDemoButtonController")]
public class tk2dDemoButtonController : MonoBehaviour
{
    void Update() { transform.Rotate(Vector3.up, spinSpeed * Time.deltaTime); }

    void SpinLeft() { spinSpeed = 4.0f; }
    void SpinRight() { spinSpeed = -4.0f; }
    void StopSpinning() { spinSpeed = 0.0f; }

    float spinSpeed = 0.0f;
}
