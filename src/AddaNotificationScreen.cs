/*
 * Opens the notifications window for a given array of Adda notifications. Show hides the
 * empty-state text and the scrollbar, then registers a focus callback that rebuilds the list from
 * the array. That callback adds one AddaNotificationListPanel row per notification, shows the
 * empty-state text when there are none, and binds a scrollbar to the list only when it needs
 * scrolling. Back and the close button both close the window and report the press.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using PelviVex.Core.UI;
using PelviVex.Stock.UI;
using AddaAPIModel;

public class AddaNotificationScreen : MonoBehaviour
{
    private UIWindow _winRef;
    [SerializeField] private Text _txtNoNotifications;
    [SerializeField] private ControlList _notificationList;
    [SerializeField] private ScrollBar _scrollBar;

    private UIWindow WindowRef
    {
        get
        {
            if (_winRef == null)
            {
                _winRef = GetComponent<UIWindow>();
            }
            return _winRef;
        }
    }

    public void Show(AddaAPIModel.Notification[] notifications)
    {
        _txtNoNotifications.gameObject.SetActive(false);

        if (_scrollBar != null)
        {
            _scrollBar.gameObject.SetActive(false);
        }

        // The list is rebuilt on each focus, and clearing the old rows first stops repeated
        // focuses from duplicating entries.
        WindowRef.SetOnFocusCallback(delegate ()
        {
            _notificationList.CleanupAllControls();
            if (notifications.Length <= 0)
            {
                _txtNoNotifications.gameObject.SetActive(true);
            }

            Array.ForEach<AddaAPIModel.Notification>(notifications, delegate(AddaAPIModel.Notification x) {
                _notificationList.AddControl().GetComponent<AddaNotificationListPanel>().SetText(x.Message);
            });

            // _scrollBar is optional; when it is unassigned, the list still fills but no scroll
            // position is mirrored.
            if(_notificationList.ShouldShowScroll() && _scrollBar != null)
            {
                _scrollBar.gameObject.SetActive(true);
                _notificationList.SetOnScrollCallback(delegate (float v) {
                    _scrollBar.SetScroll(v);
                });
            }
        });

        WindowRef.Show();
        WindowRef.SetOnBackButtonInterceptHandler(delegate ()
        {
            WindowRef.Close();
            CBHAAnalyticsHandler.ReportUIButtonPress("NotificationScreen", "Close");
        });

        CBHAAnalyticsHandler.ReportScreen("NotificationScreen");
    }

    public void OnCloseClicked()
    {
        CBHAAnalyticsHandler.ReportUIButtonPress("NotificationScreen", "Close");
        // Clears the flag that the mode selector sets when its notifications button opens this
        // panel.
        BackButtonHandler.IsNotificationPanelActive = false;
        WindowRef.Close();
    }
}
