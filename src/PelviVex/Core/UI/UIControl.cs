using UnityEngine;

/// <summary>
/// A UI Control. should be a child of a UIWindow instance.
/// </summary>

namespace PelviVex.Core.UI
{
    /// <summary>
    /// A control owned by a UIWindow; EnableControl does nothing here.
    /// </summary>
    public class UIControl : UIBase
    {

        public void EnableControl(bool state)
        {

        }
    }
}
