// Stand-in for the Amplitude SDK's HotAmplitudePackage namespace: AmplitudeManager imports it and uses nothing from it.
namespace HotAmplitudePackage
{
    internal static class NamespaceMarker
    {
    }
}
