// Stand-in for FXMaker's NcCurveAnimation: only the delay the game shortens; it animates nothing.
using UnityEngine;

public class NcCurveAnimation : MonoBehaviour
{
	public float m_fDelayTime;
}
