/*
 * Builds a chain of Bezier segments from the BezierTriple children in hierarchy order, closing
 * back to the first point when IsClosed, and maps a distance along the chain to a position,
 * velocity or acceleration. Init (run in Awake) and OnDrawGizmos both rebuild Segments with the
 * cumulative beforeLen/fullLen values that the lookups read, so one of them must run first. In the
 * editor, Smooth can rewrite the handles before that rebuild.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;
using Antares;

public class BezierCurve : MonoBehaviour
{
	[HideInInspector]
	private BezierTriple[] _points;
	public bool IsClosed;
	public bool autoSmooth;
	
	[HideInInspector]
	public int Precision = 50;
	[HideInInspector]
	public int GizmoSubdivision = 20;
	[HideInInspector]
	public Color curveColor = Color.white;
	
	public bool inEditorClickModeOn;
	
	public bool inEditorShowGizmos = true;
	
	public BezierCurveSegment[] Segments;
	
	private float _length = 1f;
	
	public float TestValue;
	
	public float Length
	{
		get
		{
			return _length;
		}
	}
	
	/// <summary>
	/// Copies positions index by index, so other must have at least as many points, and both curves
	/// need _points filled by Init.
	/// </summary>
	public void Align(BezierCurve other)
	{
		for(int i = 0; i < _points.Length; i++)
		{
			_points[i].transform.position = other._points[i].transform.position;
		}
	}
	
	public void Init()
	{
		_length = 0;
		_points = GetComponentsInChildren<BezierTriple>();
		if (_points.Length < 2)
		{
			throw new Exception("Bezier curve must have two or more control points!");
		}
		
		// An open curve of 4 points has 3 segments; a closed one has 4, the last running from
		// point 3 back to point 0.
		Segments = new BezierCurveSegment[(IsClosed ? _points.Length : (_points.Length - 1))];
		for (int i = 0; i < (_points.Length - 1); i++)
		{
			Segments[i] = new BezierCurveSegment(_points[i], _points[i + 1]);
			Segments[i].lengthPrecission = Precision;
			Segments[i].Recalculate();
			// beforeLen and fullLen hold the running length at each segment's start and end: with
			// lengths 2 and 3 they are 0/2 and 2/5.
			Segments[i].beforeLen = _length;
			_length += Segments[i].length;
			Segments[i].fullLen = _length;
		}
		if (IsClosed)
		{
			int last = _points.Length - 1;
			Segments[last] = new BezierCurveSegment(_points[last], _points[0]);
			Segments[last].lengthPrecission = Precision;
			Segments[last].Recalculate();
			Segments[last].beforeLen = _length;
			_length += Segments[last].length;
			Segments[last].fullLen = _length;
		}
	}
	
	private void Awake()
	{
		Init();
	}

	/// <summary>
	/// Search cursor shared by GetInterpolatedPoint and GetSegmentAndT: if the wrapped distance is
	/// larger than on the previous call, the scan resumes at the segment last found; otherwise it
	/// restarts at 0.
	/// </summary>
	private int lastIndex;
	private float lastDist;
	
	public Vector3 GetInterpolatedPoint(float dist)
	{
		dist = Mathf.Repeat(dist, _length);
		int startIndex = 0;
		if (lastDist < dist)
			{ startIndex = lastIndex; }
		lastDist = dist;
		for(int i = startIndex ; i < Segments.Length; i++)
		{
			BezierCurveSegment s = Segments[i];			
			
			if( dist <= s.fullLen )
			{
				lastIndex = i;
				// With fullLen values 2 and 5, dist 3.5 picks segment 1, and t = (3.5 - 2) / 3 =
				// 0.5.
				float segmentT = ( dist - s.beforeLen ) / s.length;
				return s.GetInterpolatedPoint(segmentT);
			}
		}
		
		return Segments[Segments.Length - 1].GetInterpolatedPoint(1);
	}
	
	private void GetSegmentAndT(float dist , out int segmentIndex , out float segmentT )
	{
		dist = Mathf.Repeat(dist, _length);
		int startIndex = 0;
		if (lastDist < dist)
			{ startIndex = lastIndex; }
		lastDist = dist;
		for(int i = startIndex ; i < Segments.Length; i++)
		{
			BezierCurveSegment s = Segments[i];			
			
			if( dist <= s.fullLen )
			{
				lastIndex = i;
				
				segmentIndex = i;
				segmentT = ( dist - s.beforeLen ) / s.length;
				return;
			}
		}
		
		segmentIndex = Segments.Length - 1;
		segmentT = 1;
		return; 		
	}
	
	
	/// <summary>
	/// Samples this curve at the segment index and local t that baseCurve finds for the distance,
	/// which also moves baseCurve's cursor; this curve needs at least as many segments as
	/// baseCurve.
	/// </summary>
	public Vector3 GetInterpolatedPoint( float distOnBaseCurve , BezierCurve baseCurve )
	{
		int segmentIndex;
		float segmentT;

		baseCurve.GetSegmentAndT( distOnBaseCurve , out segmentIndex , out segmentT );
		return Segments[segmentIndex].GetInterpolatedPoint( segmentT );
	}
	
	/// <summary>
	/// Wraps dist into [0, Length) by repeated subtraction or addition, then finds the segment by
	/// summing lengths again rather than reading beforeLen.
	/// </summary>
	public void GetInterpolatedValues(float dist, out Vector3 pos, out Vector3 vel, out Vector3 acc)
	{	
		float lenSum = 0;
		float nextLenSum = 0;
		
		for(;dist >= Length; dist -= Length)	//for loop ends when dist is narrow to 0 - 1 * total length range
		{}
		for(;dist < 0; dist += Length)	//for loop ends when dist is narrow to 0 - 1 * total length range
		{}
		
		for(int i = 0 ; i < Segments.Length; i++)
		{
			BezierCurveSegment s = Segments[i];
			lenSum = nextLenSum;
			nextLenSum += s.length;
			
			if( dist <= nextLenSum )
			{
				float segmentT = ( dist - lenSum ) / Segments[i].length;
				Segments[i].GetInterpolatedValues(segmentT, out pos, out vel, out acc);
				return;
			}
		}
		
		Segments[Segments.Length - 1].GetInterpolatedValues(1f, out pos, out vel, out acc);
	}
	
	public void GetInterpolatedValues(float dist, out Vector3 pos, out Vector3 vel)
	{	
		float lenSum = 0;
		float nextLenSum = 0;
		
		for(;dist >= Length; dist -= Length)	//for loop ends when dist is narrow to 0 - 1 * total length range
		{}
		for(;dist < 0; dist += Length)	//for loop ends when dist is narrow to 0 - 1 * total length range
		{}
		
		for(int i = 0 ; i < Segments.Length; i++)
		{
			BezierCurveSegment s = Segments[i];
			lenSum = nextLenSum;
			nextLenSum += s.length;
			
			if( dist <= nextLenSum )
			{
				float segmentT = ( dist - lenSum ) / Segments[i].length;
				Segments[i].GetInterpolatedValues(segmentT, out pos, out vel);
				return;
			}
		}
		
		Segments[Segments.Length - 1].GetInterpolatedValues(1f, out pos, out vel);
	}
	
	void OnDrawGizmos()
	{
		if( ! inEditorShowGizmos )
			return;

		// Rebuilds _points and Segments on every gizmo pass, so moved children update the curve
		// and its length; fewer than two points draws nothing.
		_points = GetComponentsInChildren<BezierTriple>();
		if (_points.Length < 2)
		{
			return;
		}
		if(autoSmooth)
		{
			Smooth();
		}
		
		Segments = new BezierCurveSegment[(IsClosed ? _points.Length : (_points.Length - 1))];
		_length = 0;
		Gizmos.color = curveColor;
		for (int i = 0; i < (_points.Length - 1); i++)
		{
			Segments[i] = new BezierCurveSegment(_points[i], _points[i + 1]);
			Segments[i].lengthPrecission = Precision;
			Segments[i].Recalculate();
			Segments[i].beforeLen = _length;
			_length += Segments[i].length;
			Segments[i].fullLen = _length;
			Segments[i].DrawSegmentGizmo(GizmoSubdivision);
		}
		if (IsClosed)
		{
			int last = _points.Length - 1;
			Segments[last] = new BezierCurveSegment(_points[last], _points[0]);
			Segments[last].lengthPrecission = Precision;
			Segments[last].Recalculate();
			Segments[last].beforeLen = _length;
			_length += Segments[last].length;
			Segments[last].fullLen = _length;
			Segments[last].DrawSegmentGizmo(GizmoSubdivision);
		}
		
		Gizmos.color = Color.white;

		Vector3 pos, vel;
		// TestValue is a fraction of the length: 0.25 marks the point a quarter of the way along,
		// drawn as a 5 unit line along the velocity.
		GetInterpolatedValues(TestValue * Length, out pos, out vel);
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(pos, pos + vel.normalized * 5.0f);
		Gizmos.color = Color.white;
	}
	
	public Vector3[] GetCurvePoints()
	{
		List<Vector3> pList = new List<Vector3>();
		Init();
		// With 3 segments and GizmoSubdivision 20 there are 60 even steps and 61 samples; the
		// sample at d = Length wraps to 0 through Mathf.Repeat, which is why the open case below
		// replaces it.
		int maxIter = Segments.Length * GizmoSubdivision;	
		float delta = Length/maxIter;
		for(int iter = 0 ; iter <= maxIter; iter++)
		{	
			float d = iter * delta;
			pList.Add( GetInterpolatedPoint(d) );
		}
		
		//if the curve is closed don't draw last point, because it's the same as the first point thus causing a glitch
		//else, draw last point form last serction, becase in above code last section didn't end with last point
		if(!IsClosed)
			{ pList[pList.Count - 1] = Segments[Segments.Length - 1].GetInterpolatedPoint(1f); }

		return pList.ToArray();
	}

	/// <summary>
	/// Puts each point's handles a third of the way toward its neighbours; at the ends of an open
	/// curve the missing neighbour is the point itself, so that handle sits on the point.
	/// </summary>
	public void Smooth()
	{
		BezierTriple[] points = GetComponentsInChildren<BezierTriple>();
		for (int i = 0; i < points.Length; i++)
		{
			BezierTriple p = points[i];
			BezierTriple before;
			BezierTriple next;
			if (i > 0)
			{
				before = points[i - 1];
				if( i < points.Length - 1)
				{
					next = points[i + 1];
				}
				else if ( IsClosed)
				{
					next = points[0];
				}
				else
				{
					next = points[i];
				}
			}
			else if (i < points.Length - 1)
			{
				next = points[i + 1];
				if( i > 0)
				{
					before = points[i - 1];
				}
				else if ( IsClosed)
				{
					before = points[points.Length - 1];
				}
				else
				{
					before = points[i];
				}
			}
			else
			{
				//just one point?
				before = points[i - 1];
				next = points[i + 1];
			}
			
			const float divisor = 3f;
			
			Vector3 towardBefore = Vector3.Lerp( p.Pos , before.Pos , 1f/divisor );
			Vector3 towardNext= Vector3.Lerp( p.Pos , next.Pos , 1f/divisor );
			
			if(p.isSmooth)
			{
				// Both handles of a smooth point lie on one line parallel to the chord between the
				// two third-way points, each keeping its own third-way length, and are stored in
				// the point's local space.
				Vector3 dir = towardNext - towardBefore; 
				Vector3 fromBefore = p.Pos - towardBefore;
				Vector3 fromNext = p.Pos - towardNext;
				
				p.forwardPoint =  p.transform.worldToLocalMatrix.MultiplyPoint( p.Pos + dir.normalized * fromNext.magnitude) ;
				p.backwardPoint =  p.transform.worldToLocalMatrix.MultiplyPoint(p.Pos - dir.normalized * fromBefore.magnitude ) ;
			}
			else
			{
				p.BackwardPoint = Vector3.Lerp( p.Pos , before.Pos , 1f/divisor );
				p.ForwardPoint = Vector3.Lerp( p.Pos , next.Pos , 1f/divisor );
			}
		}
	}
}
