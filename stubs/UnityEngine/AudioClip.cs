// Stand-in for UnityEngine.AudioClip: a silent clip.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}
}
