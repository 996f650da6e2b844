// Stand-in for the engine namespaces UnityEngine.UI, UnityEngine.Serialization and UnityEngine.SceneManagement, which the code imports but uses nothing from.
namespace UnityEngine.UI
{
	// A namespace exists only with a type in it.
	internal static class Placeholder
	{
	}
}

namespace UnityEngine.Serialization
{
	// A namespace exists only with a type in it.
	internal static class Placeholder
	{
	}
}

namespace UnityEngine.SceneManagement
{
	// A namespace exists only with a type in it.
	internal static class Placeholder
	{
	}
}
