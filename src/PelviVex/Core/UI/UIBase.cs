using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Is the base for all UI stuff.
/// 
/// DO NOT USED DIRECTLY
/// </summary>

namespace PelviVex.Core.UI
{
    /// <summary>
    /// Shared base type for all UI components; not used directly.
    /// </summary>
    public abstract class UIBase : MonoBehaviour
    {
        // Read on every call rather than cached, so a cloned control never points at its
        // original's rect.
        public RectTransform GetRectTransform()
        {
            return GetComponent<RectTransform>();
        }

        // Calls step once now and then once per frame until it returns false. Runs as a
        // coroutine on this object, so deactivating or destroying it stops the loop.
        public void RunWhile(Func<bool> step)
        {
            StartCoroutine(RunWhileRoutine(step));
        }

        IEnumerator RunWhileRoutine(Func<bool> step)
        {
            while (step())
                yield return null;
        }
    }
}
