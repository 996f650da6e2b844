// Stand-in for UnityEngine.Collider (the base of the physics shapes).
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;

		// Distance along the ray to the entry point; a ray starting inside the shape does not hit it, as in the engine.
		internal virtual bool Intersect(Ray ray, out float distance)
		{
			distance = 0f;
			return false;
		}
	}
}
