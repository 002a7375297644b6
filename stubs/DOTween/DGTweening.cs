// Stand-in for DOTween's DG.Tweening namespace: AddaListPanel imports it and uses nothing from it.
namespace DG.Tweening
{
    internal static class NamespaceMarker
    {
    }
}
