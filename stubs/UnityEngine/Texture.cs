// Stand-in for UnityEngine.Texture and Texture2D: blank images; nothing is drawn.
namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}
}
