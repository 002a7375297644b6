using UnityEngine;

/// <summary>
/// The game's horizontal distances are laid out for a 16:9 screen; on other screens they stretch
/// or shrink with the game camera's width.
/// </summary>
public static class AspectRatioHandler
{
    const float DESIGN_ASPECT = 16.0f / 9.0f;

    public static float ScaleXToAspect(float x)
    {
        return x * CameraAssistant.GameCamera().aspect / DESIGN_ASPECT;
    }
}
