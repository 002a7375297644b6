// Stand-in for the Branch deep-linking SDK (an outside service): logs a line per call. A session opens with no link clicked, unless
// the environment variable BRANCH_LINK holds the link that brought this install: the install's first session then reports it
// clicked, with the link's query parameters. The first session's parameters are kept as the install's referring parameters.
using System;
using System.Collections.Generic;

public delegate void BranchCallbackWithParams(Dictionary<string, object> parameters, string error);

public static class Branch
{
    private static Dictionary<string, object> s_FirstReferringParams;

    public static void initSession(bool isReferrable, BranchCallbackWithParams callback)
    {
        UnityEngine.Debug.Log("[Branch] initSession referrable=" + isReferrable);
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        string link = Environment.GetEnvironmentVariable("BRANCH_LINK");
        bool clicked = isReferrable && !string.IsNullOrEmpty(link);
        parameters["+clicked_branch_link"] = clicked;
        parameters["+is_first_session"] = isReferrable;
        if (clicked)
        {
            UnityEngine.Debug.Log("[Branch] install came through " + link);
            string query = new Uri(link).Query.TrimStart('?');
            foreach (string pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=', 2);
                parameters[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
            }
        }
        if (isReferrable || s_FirstReferringParams == null)
        {
            s_FirstReferringParams = parameters;
        }
        if (callback != null)
        {
            callback(new Dictionary<string, object>(parameters), null);
        }
    }

    // The parameters of the link that brought the install (empty before a session).
    public static Dictionary<string, object> getFirstReferringParams()
    {
        return new Dictionary<string, object>(s_FirstReferringParams ?? new Dictionary<string, object>());
    }

    public static void setIdentity(string userId)
    {
        UnityEngine.Debug.Log("[Branch] setIdentity " + userId);
    }
}
