using UnityEngine;

namespace Antares
{
	/// <summary>
	/// A control point of a BezierCurve with its two handles. The handles are kept in the point's
	/// local space, so they move and turn with it; ForwardPoint leads toward the next point and
	/// BackwardPoint toward the previous one.
	/// </summary>
	public class BezierTriple : MonoBehaviour
	{
		public bool isSmooth = true;
		public Vector3 forwardPoint;
		public Vector3 backwardPoint;

		public Vector3 Pos
		{
			get { return transform.position; }
		}

		public Vector3 ForwardPoint
		{
			get { return transform.worldToLocalMatrix.inverse.MultiplyPoint(forwardPoint); }
			set { forwardPoint = transform.worldToLocalMatrix.MultiplyPoint(value); }
		}

		public Vector3 BackwardPoint
		{
			get { return transform.worldToLocalMatrix.inverse.MultiplyPoint(backwardPoint); }
			set { backwardPoint = transform.worldToLocalMatrix.MultiplyPoint(value); }
		}
	}
}
