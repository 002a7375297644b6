using UnityEngine;
using PelviVex.Core.UI;

/// <summary>
/// The adda lobby's link to the adda's own screen (AddaInfoScreen, issue 11): entering an adda
/// opens it, and the forced-create screen reaches it. Out of the build until AddaInfoScreen joins
/// it; until then ShowAdda marks the adda entered and opens nothing.
/// </summary>
public partial class MultiplayerModeHandler
{
    public AddaInfoScreen _AddaInfoScreen;

    public static AddaInfoScreen GetAddaInfoScreenRef()
    {
        return _Instance._AddaInfoScreen;
    }

    static partial void ShowAddaInfoScreen(AddaAPIModel.Details details, string playerId, UIWindow[] history)
    {
        _Instance._AddaInfoScreen.Show(details, GetAddaAPIManager(), playerId, history);
    }
}
