/*
 * Spins its object one degree about the Z axis every frame while the coroutine runs, so the speed
 * follows the frame rate; StopGlow ends the spin.
 */
using UnityEngine;
using System.Collections;

public class GlowRotation : MonoBehaviour
{
    Coroutine _glowRoutine;

    IEnumerator Glow()
    {
        while(true)
        {
            transform.Rotate(0f, 0f, 1f);
            yield return null;
        }
    }

    public void StartGlow()
    {
        _glowRoutine = StartCoroutine(Glow());
    }

    public void StopGlow()
    {
        if (_glowRoutine != null)
        {
            StopCoroutine(_glowRoutine);
            _glowRoutine = null;
        }
    }
}
