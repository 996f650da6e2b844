// Stand-in for UnityEngine.Animator and AnimatorStateInfo: nothing plays, so an animator is in no named state.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		public bool IsName(string name) { return false; }
	}

	public sealed class Animator : Behaviour
	{
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
	}
}
