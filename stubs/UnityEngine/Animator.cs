// Stand-in for UnityEngine.Animator and AnimatorStateInfo: a state plays for one second, nothing moves.
using System;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string name;

		public bool IsName(string name) { return this.name != null && this.name == name; }
	}

	public sealed class Animator : Behaviour
	{
		[NonSerialized] string state;
		[NonSerialized] float left;

		public void Play(string stateName)
		{
			state = stateName;
			left = 1f;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { name = state }; }

		internal void Tick(float deltaTime)
		{
			if (state != null && (left -= deltaTime) <= 0f)
				state = null;
		}
	}
}
