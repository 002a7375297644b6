// Stand-in for the Branch deep-linking SDK (an outside service): logs a line per call; a session opens with no link clicked.
using System.Collections.Generic;

public delegate void BranchCallbackWithParams(Dictionary<string, object> parameters, string error);

public static class Branch
{
    public static void initSession(bool isReferrable, BranchCallbackWithParams callback)
    {
        UnityEngine.Debug.Log("[Branch] initSession referrable=" + isReferrable);
        if (callback != null)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["+clicked_branch_link"] = false;
            parameters["+is_first_session"] = isReferrable;
            callback(parameters, null);
        }
    }

    public static void setIdentity(string userId)
    {
        UnityEngine.Debug.Log("[Branch] setIdentity " + userId);
    }
}
