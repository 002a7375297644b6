// The part of the main scene for issue 5: the store.
using UnityEngine;

public static partial class MainScene
{
    static void BuildStore()
    {
    }
}
