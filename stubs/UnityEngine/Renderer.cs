// Stand-in for UnityEngine.Renderer and SkinnedMeshRenderer: nothing is drawn; materials are blank and keep their values.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] _materials;

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public Material material { get { return materials[0]; } }
		public Material[] materials { get { return _materials ?? (_materials = new Material[] { new Material() }); } }
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}
}
