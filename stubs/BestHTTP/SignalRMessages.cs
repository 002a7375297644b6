// Stand-in for BestHTTP's BestHTTP.SignalR.Messages namespace: AddaListingScreen imports it and uses nothing from it.
namespace BestHTTP.SignalR.Messages
{
    internal static class NamespaceMarker
    {
    }
}
