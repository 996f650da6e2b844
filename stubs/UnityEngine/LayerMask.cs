// Stand-in for UnityEngine.LayerMask (a bit set of layers).
namespace UnityEngine
{
	public struct LayerMask
	{
		int mask;

		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int mask) { return new LayerMask { mask = mask }; }

		/// <summary>
		/// Only these two names resolve, unlike Unity.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			switch (layerName)
			{
				case "Default": return 0;
				case "Ignore Raycast": return 2;
				default: return -1;
			}
		}
	}
}
