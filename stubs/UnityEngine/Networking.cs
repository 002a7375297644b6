// Stand-in for UnityEngine.Networking (Unity engine): GreedyGamesController imports the namespace and uses nothing from it.
namespace UnityEngine.Networking
{
    internal static class NamespaceMarker
    {
    }
}
