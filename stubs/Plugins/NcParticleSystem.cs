// Stand-in for FXMaker's NcParticleSystem: only the start delay the game shortens; it emits nothing.
using UnityEngine;

public class NcParticleSystem : MonoBehaviour
{
	public float m_fStartDelayTime;
}
