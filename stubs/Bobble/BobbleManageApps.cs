// Stand-in for the Bobble SDK's BobbleManageApps namespace (the maker's own, not fetched): MainBobbleScript imports it and uses nothing from it.
namespace BobbleManageApps
{
    internal static class NamespaceMarker
    {
    }
}
