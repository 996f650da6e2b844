// Stand-in for UnityEngine.ParticleSystem and the legacy ParticleEmitter: no particles are drawn.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public Color startColor { get; set; }
	}

	public class ParticleEmitter : Component
	{
	}
}
