/*
 * One row of the notifications list, showing a single message; Initialize only defers to the base
 * control.
 */
using UnityEngine;
using UnityEngine.UI;
using PelviVex.Core.UI;

using GameAnalyticsSDK;

public class AddaNotificationListPanel : UIControl
{
	[SerializeField] private Text _TxtNotificationMsg;

    public override void Initialize()
    {
        base.Initialize();
    }

    public void SetText(string txt)
    {
        _TxtNotificationMsg.text = txt;
    }
}
