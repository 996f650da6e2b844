/*
 * Builds curves from child BezierTriple objects placed at given world points, runs Init, and
 * checks the measured length, the split into segments and the points GetInterpolatedPoint gives at
 * distances along the curve. The last test calls the private OnDrawGizmos by reflection and
 * requires that it leaves Length and those points as Init left them.
 */
using System.Reflection;
using Antares;
using UnityEngine;
using Xunit;

public class BezierTests : GameTest
{
	/// <summary>
	/// Children are added in the order of the points and Init runs only after all are placed; the
	/// second test shows that three points give two segments in that child order.
	/// </summary>
	static BezierCurve Curve(params Vector3[] points)
	{
		BezierCurve curve = new GameObject("curve", typeof(BezierCurve)).GetComponent<BezierCurve>();
		foreach (Vector3 p in points)
			Scenes.Object("p", curve.transform, typeof(BezierTriple)).transform.position = p;
		curve.Init();
		return curve;
	}

	[Fact]
	public void AStraightSegmentIsMeasuredAndItsPointsSitEvenly()
	{
		BezierCurve curve = Curve(new Vector3(0, 0, 0), new Vector3(100, 0, 0));

		Assert.Equal(100f, curve.Length, 1);
		for (int d = 0; d < 100; d += 25)
			Assert.Equal(d, curve.GetInterpolatedPoint(d).x, 0);
		// Past the end the distance is asserted to wrap: 110 on a curve of length 100 lands at x
		// 10.
		Assert.Equal(10f, curve.GetInterpolatedPoint(110f).x, 0);
	}

	[Fact]
	public void ACurveIsAsLongAsItsSegmentsAndItsPointsFollowThemInChildOrder()
	{
		BezierCurve curve = Curve(new Vector3(0, 0, 0), new Vector3(100, 0, 0), new Vector3(100, 50, 0));

		Assert.Equal(2, curve.Segments.Length);
		Assert.Equal(150f, curve.Length, 1);
		Assert.Equal(100f, curve.Segments[1].beforeLen, 1);
		// 125 is 25 past the second segment's start at 100, so on the run from (100,0) to (100,50)
		// it lands at (100,25).
		Vector3 p = curve.GetInterpolatedPoint(125f);
		Assert.Equal(100f, p.x, 0);
		Assert.Equal(25f, p.y, 0);
	}

	[Fact]
	public void TheEditorsGizmoDrawLeavesTheCurveAsInitBuiltIt()
	{
		BezierCurve curve = Curve(new Vector3(0, 0, 0), new Vector3(100, 0, 0), new Vector3(100, 50, 0));
		// Moving a handle and running Init again gives the gizmo draw a curve whose length and
		// points it could visibly alter.
		curve.GetComponentsInChildren<BezierTriple>()[1].forwardPoint = new Vector3(30, 0, 0);
		curve.Init();
		float length = curve.Length;
		Vector3 p = curve.GetInterpolatedPoint(125f);

		typeof(BezierCurve).GetMethod("OnDrawGizmos", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(curve, null);

		Assert.Equal(length, curve.Length);
		Assert.Equal(p, curve.GetInterpolatedPoint(125f));
	}
}
