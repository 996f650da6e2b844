// Stand-in for UnityEngine.SphereCollider.
using System;

namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		public Vector3 center;

		// World centre and radius from the transform's position and lossy scale; rotation is ignored.
		internal override bool Intersect(Ray ray, out float distance)
		{
			distance = 0f;
			Vector3 s = transform.lossyScale;
			float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			Vector3 l = ray.origin - (transform.position + Vector3.Scale(center, s));
			float b = Vector3.Dot(l, ray.direction);
			float c = l.sqrMagnitude - r * r;
			if (c <= 0f || b > 0f)
				return false;
			float disc = b * b - c;
			if (disc < 0f)
				return false;
			distance = -b - (float)Math.Sqrt(disc);
			return true;
		}
	}
}
