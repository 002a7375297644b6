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
    }
}
