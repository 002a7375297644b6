// Stand-in for Stan's Assets iOS Native SA.iOS.GameKit namespace: ModeSelectorScript imports it and uses nothing from it.
namespace SA.iOS.GameKit
{
    internal static class NamespaceMarker
    {
    }
}
