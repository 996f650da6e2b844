// Stand-in for UnityEngine.Physics: ray casts against the sphere and box colliders in the scene.
namespace UnityEngine
{
	public static class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}

		// Nearest hit among enabled colliders on active objects whose layer is in the mask.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in EngineDriver.ActiveComponents<Collider>())
			{
				float d;
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.Intersect(ray, out d) || d > maxDistance)
					continue;
				if (found && d >= hitInfo.distance)
					continue;
				hitInfo = new RaycastHit { collider = c, point = ray.origin + ray.direction * d, distance = d };
				found = true;
			}
			return found;
		}
	}
}
