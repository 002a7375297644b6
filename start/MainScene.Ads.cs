// The part of the main scene for issue 7: ads and rewarded videos.
using UnityEngine;

public static partial class MainScene
{
    static void BuildAds()
    {
    }
}
