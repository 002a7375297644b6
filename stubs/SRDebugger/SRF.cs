// Stand-in for SRDebugger's SRF namespace: IntegrateSRDebugger imports it and uses nothing from it.
namespace SRF
{
    internal static class NamespaceMarker
    {
    }
}
