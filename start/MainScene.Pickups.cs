// The part of the main scene for issue 4: laddoos, letters, ranks, mounts, boosts.
using UnityEngine;

public static partial class MainScene
{
    static void BuildPickups()
    {
    }
}
