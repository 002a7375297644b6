// Stand-in for GreedyGame SDK namespaces that files import and use nothing from (GOUIManager, GreedyAds, ReviewScript, RankUpScene, TutorialModeManager, StartScreenHandler).
namespace GreedyGame.Commons
{
    internal static class NamespaceMarker
    {
    }
}

namespace GreedyGame.Commons.Canvas
{
    internal static class NamespaceMarker
    {
    }
}

namespace GreedyGame.Commons.Framework
{
    internal static class NamespaceMarker
    {
    }
}

namespace GreedyGame.Interstitial
{
    internal static class NamespaceMarker
    {
    }
}

namespace GreedyGame.Runtime
{
    internal static class NamespaceMarker
    {
    }
}

namespace GreedyGameAds
{
    internal static class NamespaceMarker
    {
    }
}

namespace GreedyGames.Examples
{
    internal static class NamespaceMarker
    {
    }
}
