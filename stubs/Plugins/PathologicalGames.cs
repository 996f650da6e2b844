// Stand-in for Path-o-logical's PoolManager: only the namespace, which HH_Constants imports but does not use.
namespace PathologicalGames
{
	// Placeholder so the namespace exists; nothing from it is used.
	internal static class Placeholder
	{
	}
}
