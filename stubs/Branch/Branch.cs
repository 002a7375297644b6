// Stand-in for the Branch deep-linking SDK (an outside service): logs a line per call; a session opens with no link clicked, and the first session's parameters are kept as the install's referring parameters.
using System.Collections.Generic;

public delegate void BranchCallbackWithParams(Dictionary<string, object> parameters, string error);

public static class Branch
{
    private static Dictionary<string, object> s_FirstReferringParams;

    public static void initSession(bool isReferrable, BranchCallbackWithParams callback)
    {
        UnityEngine.Debug.Log("[Branch] initSession referrable=" + isReferrable);
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters["+clicked_branch_link"] = false;
        parameters["+is_first_session"] = isReferrable;
        if (s_FirstReferringParams == null)
        {
            s_FirstReferringParams = parameters;
        }
        if (callback != null)
        {
            callback(new Dictionary<string, object>(parameters), null);
        }
    }

    // The parameters of the link that brought the install (none clicked here); empty before a session.
    public static Dictionary<string, object> getFirstReferringParams()
    {
        return new Dictionary<string, object>(s_FirstReferringParams ?? new Dictionary<string, object>());
    }

    public static void setIdentity(string userId)
    {
        UnityEngine.Debug.Log("[Branch] setIdentity " + userId);
    }
}
