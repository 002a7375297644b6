// The part of the main scene for issue 8 and 9: social and the selfie head.
using UnityEngine;

public static partial class MainScene
{
    static void BuildSocial()
    {
    }
}
