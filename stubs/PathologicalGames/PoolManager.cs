// Stand-in for PathologicalGames (PoolManager): the project only imports the namespace.
namespace PathologicalGames {
	public static class PoolManager { }
}
