using UnityEngine;

namespace Antares
{
	/// <summary>
	/// The cubic between two control points: from start.Pos through start.ForwardPoint and
	/// end.BackwardPoint to end.Pos. Recalculate measures it in lengthPrecission straight steps;
	/// t in the lookups is a fraction of that length, so equal steps of t are equal distances.
	/// </summary>
	public class BezierCurveSegment
	{
		public int lengthPrecission = 100;
		public float length;
		public float beforeLen;
		public float fullLen;

		BezierTriple start;
		BezierTriple end;
		// Length of the curve from its start to each of the measuring steps.
		float[] lengths;

		public BezierCurveSegment(BezierTriple start, BezierTriple end)
		{
			this.start = start;
			this.end = end;
		}

		public void Recalculate()
		{
			lengths = new float[lengthPrecission + 1];
			length = 0;
			Vector3 prev = GetPoint(0);
			for (int i = 1; i <= lengthPrecission; i++)
			{
				Vector3 p = GetPoint((float)i / lengthPrecission);
				length += Vector3.Distance(prev, p);
				lengths[i] = length;
				prev = p;
			}
		}

		/// <summary>
		/// The curve parameter at the fraction t of the length, found between two measuring steps.
		/// </summary>
		float GetParameter(float t)
		{
			float dist = Mathf.Clamp01(t) * length;
			int lo = 0;
			int hi = lengthPrecission;
			while (hi - lo > 1)
			{
				int mid = (lo + hi) / 2;
				if (lengths[mid] < dist)
				{
					lo = mid;
				}
				else
				{
					hi = mid;
				}
			}
			float step = lengths[hi] - lengths[lo];
			float inStep = step > 0 ? (dist - lengths[lo]) / step : 0;
			return (lo + inStep) / lengthPrecission;
		}

		Vector3 GetPoint(float u)
		{
			float v = 1 - u;
			return v * v * v * start.Pos + 3 * v * v * u * start.ForwardPoint + 3 * v * u * u * end.BackwardPoint + u * u * u * end.Pos;
		}

		public Vector3 GetInterpolatedPoint(float t)
		{
			return GetPoint(GetParameter(t));
		}

		public void GetInterpolatedValues(float t, out Vector3 pos, out Vector3 vel)
		{
			Vector3 acc;
			GetInterpolatedValues(t, out pos, out vel, out acc);
		}

		/// <summary>
		/// vel and acc are the first and second derivatives along the curve parameter.
		/// </summary>
		public void GetInterpolatedValues(float t, out Vector3 pos, out Vector3 vel, out Vector3 acc)
		{
			float u = GetParameter(t);
			float v = 1 - u;
			Vector3 p0 = start.Pos;
			Vector3 p1 = start.ForwardPoint;
			Vector3 p2 = end.BackwardPoint;
			Vector3 p3 = end.Pos;
			pos = GetPoint(u);
			vel = 3 * v * v * (p1 - p0) + 6 * v * u * (p2 - p1) + 3 * u * u * (p3 - p2);
			acc = 6 * v * (p2 - 2 * p1 + p0) + 6 * u * (p3 - 2 * p2 + p1);
		}

		public void DrawSegmentGizmo(int subdivisions)
		{
			Vector3 prev = GetInterpolatedPoint(0);
			for (int i = 1; i <= subdivisions; i++)
			{
				Vector3 p = GetInterpolatedPoint((float)i / subdivisions);
				Gizmos.DrawLine(prev, p);
				prev = p;
			}
		}
	}
}
