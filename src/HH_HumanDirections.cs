/*
 * Singleton component giving the fixed Euler angles, in degrees, that HH_Human applies to its
 * rotation anchor for each facing.
 */
using UnityEngine;

public class HH_HumanDirections : MonoBehaviour {

    /// <summary>
    /// Set in Awake, with the last instance to wake winning; it must be set before any human
    /// changes direction.
    /// </summary>
    public static HH_HumanDirections Instance;

    public Vector3 TopRight;

    public Vector3 BottomRight;

    public Vector3 BottomLeft;

    public Vector3 TopLeft;

    void Awake() {
        Instance = this;
    }

    /// <summary>
    /// TopRight has no case of its own and takes the default branch.
    /// </summary>
    public Vector3 GetDirection(HH_Human.Direction direction) {
        switch(direction) {
                case HH_Human.Direction.BottomLeft:
                return new Vector3(21.5f, 77.1f, 324.7f);
                case HH_Human.Direction.BottomRight:
                return new Vector3(0,0,0);
                case HH_Human.Direction.TopLeft:
                return new Vector3(60.5f, 183, 1f);
                case HH_Human.Direction.Forward:
                return new Vector3(353.6f, 38.3f, 338.3f);
            case HH_Human.Direction.DoctorWaiting:
                return new Vector3(35.5f, 248.8f, 22.5f);
                default:
                return new Vector3(26.7f, 277, 30.4f);
        }
    }


}
