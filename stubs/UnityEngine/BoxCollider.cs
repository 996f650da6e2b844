// Stand-in for UnityEngine.BoxCollider.
using System;

namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		// Axis-aligned box from the transform's position and lossy scale; rotation is ignored.
		internal override bool Intersect(Ray ray, out float distance)
		{
			distance = 0f;
			Vector3 s = transform.lossyScale;
			Vector3 c = transform.position + Vector3.Scale(center, s);
			Vector3 h = Vector3.Scale(size, s) / 2f;
			float[] o = { ray.origin.x - c.x, ray.origin.y - c.y, ray.origin.z - c.z };
			float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] e = { Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z) };
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1E-08f)
				{
					if (o[i] < -e[i] || o[i] > e[i])
						return false;
					continue;
				}
				float t1 = (-e[i] - o[i]) / d[i], t2 = (e[i] - o[i]) / d[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			if (tmin > tmax || tmin < 0f)
				return false;
			distance = tmin;
			return true;
		}
	}
}
