/*
 * Opens a Facebook app-request dialog limited to friends who don't use the app, then reports the
 * number of recipients as a GameAnalytics design event when the dialog returns.
 */
using Facebook.Unity;
using GameAnalyticsSDK;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FBInvitesHandler : MonoBehaviour
{
    public string _InviteMessage;

    void Start()
    {
        
    }

    public void InviteFBFriends()
    {
        string friendsInvite = _InviteMessage;
        List<object> filters = new List<object>();
        filters.Add("app_non_users");
        FB.AppRequest(friendsInvite, null, filters, null, null, null, "Its more fun with friends !", invitesCallback);
    }

    private void invitesCallback(IAppRequestResult result)
    {
        // Nothing is reported when the result or its recipient list is null.
        if (result != null && result.To != null)
        {
            int invites = result.To.ToList().Count;
            GameAnalytics.NewDesignEvent("FB:InvitesSent", invites);
        }
    }

    void Update()
    {
        
    }
}
