// Stand-in for UnityEngine.Rigidbody (no simulation; the flags are only kept).
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public bool useGravity = true;
		public bool isKinematic;
	}
}
