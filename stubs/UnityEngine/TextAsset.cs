// Stand-in for UnityEngine.TextAsset: a text file loaded through Resources.
namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal TextAsset(string text, byte[] bytes)
		{
			this.text = text;
			this.bytes = bytes;
		}

		public string text { get; private set; }
		public byte[] bytes { get; private set; }
	}
}
