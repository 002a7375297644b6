// Stand-in for the BHLog logging package's namespace: AmplitudeManager imports it and uses nothing from it.
namespace BHLog
{
    internal static class NamespaceMarker
    {
    }
}
