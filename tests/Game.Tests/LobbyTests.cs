/*
 * Drives the multiplayer lobby from the start against GameServer: each Start loads the program on
 * a new data folder, so each call is a different player, and the steps click named buttons and
 * type on the virtual keyboard. Server state is read straight from GameServer.Current and the
 * client's from MultiplayerModeHandler. Refusals are checked through analytics events posted on
 * SimpleEventManager, whose payload is a dictionary keyed by ANALYTICS_EVENT_PARAMETERS. The
 * inherited RunUntil keeps framing for up to ten seconds, counted both in frames and in real time,
 * so server answers have time to arrive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Game.SimpleEventSystem;
using Xunit;
using Object = UnityEngine.Object;

// The multiplayer lobby, from the start, against the game-server stand-in: profile, create, join,
// list and leave an adda, and the gateway.
public class LobbyTests : ServerScene
{
    // A program started with its own data folder, by a returning player of the given rank; the
    // mode selector is up.
    static void Start(int rank = 2)
    {
        // A new folder on each call means no profile or adda from an earlier Start carries over,
        // so a second Start in one test acts as another player.
        StartAt(NewFolder(), rank);
        Assert.True(Active("AddaModeSelectorScreen"));
    }

    static void JoinWithCode(string code)
    {
        // Type, from ServerScene, clicks one key per character and then KeyAccept.
        Click("AddaJoinButton");
        Type(code);
    }

    static AddaAPIModel.Details Details(string addaId)
    {
        AddaAPIModel.Details details = null;
        // The callback's error is ignored; if d stays null, RunUntil runs out of time and its
        // assertion fails the test.
        MultiplayerModeHandler.GetAddaAPIManager().GetAddaDetails(addaId, (err, d) => details = d);
        RunUntil(() => details != null);
        return details;
    }

    // The listing's rows, top to bottom.
    static string[] ListedAddas()
    {
        // Only rows active in the hierarchy count; a larger anchored y is higher on screen, and
        // each row's text is read from its AddaName child.
        return Object.FindObjectsOfType<AddaListPanel>().Where(p => p.gameObject.activeInHierarchy)
            .OrderByDescending(p => p.GetComponent<RectTransform>().anchoredPosition.y)
            .Select(p => p.transform.Find("AddaName").GetComponent<Text>().text).ToArray();
    }

    [Fact]
    public void BackFromTheListingShowsTheModeSelectorAgain()
    {
        Start();
        OpenListing();
        Click("AddaListingBackButton");

        Assert.True(Active("AddaModeSelectorScreen"));
        Assert.True(Active("SingleplayerButton"));
        Assert.False(Active("AddaListingScreen"));
    }

    [Fact]
    public void ANewPlayerMakesAProfileWithANameAndASelfie()
    {
        Start();
        OpenListing();
        Click("AddaCreateButton");
        MakeProfile("RAVI");

        GameServer.AddaPlayer player = GameServer.Current.AddaPlayers[MultiplayerModeHandler.GetActivePlayerId()];
        Assert.Equal("RAVI", player.GivenName);
        Assert.Equal("RAVI", MultiplayerModeHandler.GetActivePlayerName());
        // The selfie taken in MakeProfile reaches the server as non-empty Jpg bytes.
        Assert.True(player.Jpg.Length > 0);
        Assert.True(Active("AddaSummaryScreen"));
    }

    [Fact]
    public void CreatingAnAddaShowsItsCode()
    {
        Start();
        OpenListing();
        string code = CreateAdda("RAVI", "GANG");

        // Single also asserts that exactly one adda exists on the server.
        GameServer.Adda adda = GameServer.Current.Addas.Single();
        Assert.Equal(adda.Code, code);
        Assert.Equal(6, code.Length);
        Assert.Equal("GANG", adda.Name);
        Assert.True(MultiplayerModeHandler.HasPlayerEverCreatedOrJoinedAdda());
    }

    [Fact]
    public void ASecondPlayerJoinsWithTheCodeAndBothAreInTheAdda()
    {
        Start();
        OpenListing();
        string code = CreateAdda("RAVI", "GANG");

        Start();
        OpenListing();
        JoinWithCode(code);
        // The joining player has no profile yet, so the join leads to the profile screen before
        // the adda is entered.
        RunUntil(() => Active("AddaUserInputScreen"));
        MakeProfile("MEERA");
        Click("AddaSummaryOkButton");
        RunUntil(() => MultiplayerModeHandler.GetNumberOfAddas() == 1);

        AddaAPIModel.Details details = Details(GameServer.Current.Addas.Single().Id);
        // Names are sorted so the check does not depend on the server's member order; MEERA sorts
        // before RAVI.
        Assert.Equal(new[] { "MEERA", "RAVI" }, details.Participants.Select(p => p.GivenName).OrderBy(n => n));
        Assert.True(details.CurrentChallenge.IsActive);
    }

    [Fact]
    public void AStartThroughAnInviteLinkOffersTheAddaAndJoinsIt()
    {
        Start();
        OpenListing();
        string code = CreateAdda("RAVI", "GANG");
        Click("AddaSummaryOkButton");
        RunUntil(() => Active("AddaInfoScreen"));
        Click("AddaPlayerPanel1Button");
        // The invite link is the last space-separated word of the text shared from the player
        // panel.
        string link = PhoneApps.Shares.Last().Text.Split(' ').Last();
        try
        {
            // Set before Start, so the start that follows sees the link and opens the invite
            // popup.
            Environment.SetEnvironmentVariable("BRANCH_LINK", link);
            Start();
            Assert.True(Active("AddaDeeplinkPopup"));
            Assert.Equal("RAVI invited you to the adda " + code, TextOf("AddaDeeplinkPopup/_deeplinkMainText"));
            Click("DeeplinkContinueButton");
            RunUntil(() => Active("AddaUserInputScreen"));
            MakeProfile("MEERA");
            Click("AddaSummaryOkButton");
            RunUntil(() => MultiplayerModeHandler.GetNumberOfAddas() == 1);
            Assert.Equal(2, GameServer.Current.Addas.Single().Members.Count);

            // Swapping the code for ZZZZZZ keeps the link's form but names no adda, so continuing
            // shows the error toast.
            Environment.SetEnvironmentVariable("BRANCH_LINK", link.Replace(code, "ZZZZZZ"));
            Start();
            Click("DeeplinkContinueButton");
            RunUntil(() => Active("Toast"));
            Assert.Equal("There is no adda with that code", TextOf("ToastText"));
            // This start used a new folder and no profile was made, so there is still no active
            // player.
            Assert.Null(MultiplayerModeHandler.GetActivePlayerId());
        }
        finally
        {
            // Cleared in finally so that later starts do not see an invite link.
            Environment.SetEnvironmentVariable("BRANCH_LINK", null);
        }
    }

    [Fact]
    public void TheListingShowsThePlayersAddasAndTheBotAdda()
    {
        Start();
        OpenListing();
        // Before any adda is made the listing holds only the bot adda, BHEEM.
        Assert.Equal(new[] { "BHEEM" }, ListedAddas());
        string code = CreateAdda("RAVI", "GANG");
        Click("AddaSummaryOkButton");
        Click("AddaInfoBackButton");
        Click("AddaRefreshButton");
        RunUntil(() => ListedAddas().Length == 2);

        // The new adda's row shows its code, below BHEEM.
        Assert.Equal(new[] { "BHEEM", code }, ListedAddas());

        // An adda whose details the server fails to send leaves the listing as it was.
        GameServer.Current.Route("GET", "/adda/details", request => GameServer.Response.Json(new Dictionary<string, object> { { "error", "Busy" } }, 503));
        // From here every details request answers 503; the row is clicked once it is active.
        RunUntil(() => Active("AddaRow_" + code));
        Click("AddaRow_" + code);
        RunUntil(() => ListedAddas().Length == 2);
        // After the failed details request the rows and their order are unchanged and no other
        // screen opened.
        Assert.Equal(new[] { "BHEEM", code }, ListedAddas());
        Assert.True(Active("AddaListingScreen"));
    }

    [Fact]
    public void AWrongCodeIsRefusedAsInvalid()
    {
        Start();
        OpenListing();
        CreateAdda("RAVI", "GANG");
        Click("AddaSummaryOkButton");
        List<object> failures = new List<object>();
        // failures.Add is the listener, so each posted event's payload is collected in order.
        SimpleEventManager.RegisterForEvent(GameEvents.MP_Listing_Join_Failure_Analytics, failures.Add);
        JoinWithCode("ZZZZZZ");
        RunUntil(() => failures.Count == 1);

        // The payload is cast to the analytics parameter dictionary, whose REASON entry names why
        // the join failed.
        Dictionary<ANALYTICS_EVENT_PARAMETERS, object> reason = (Dictionary<ANALYTICS_EVENT_PARAMETERS, object>)failures[0];
        Assert.Equal(ANALYTICS_STRINGS.WRONG_CODE.ToCustomStr(), reason[ANALYTICS_EVENT_PARAMETERS.REASON]);
        Assert.Single(GameServer.Current.Addas.Single().Members);
    }

    [Fact]
    public void AFullAddaIsRefused()
    {
        Start();
        OpenListing();
        string code = CreateAdda("RAVI", "GANG");
        // Capacity is lowered after creation, so the creator alone fills the adda.
        GameServer.Current.AddaCapacity = 1;

        Start();
        OpenListing();
        List<object> failures = new List<object>();
        SimpleEventManager.RegisterForEvent(GameEvents.MP_Listing_Join_Failure_Analytics, failures.Add);
        JoinWithCode(code);
        RunUntil(() => failures.Count == 1);

        Dictionary<ANALYTICS_EVENT_PARAMETERS, object> reason = (Dictionary<ANALYTICS_EVENT_PARAMETERS, object>)failures[0];
        Assert.Equal(ANALYTICS_STRINGS.ADDA_FULL.ToCustomStr(), reason[ANALYTICS_EVENT_PARAMETERS.REASON]);
        // The refused player, on a new folder, ends without a profile.
        Assert.Null(MultiplayerModeHandler.GetActivePlayerId());
    }

    [Fact]
    public void LeavingAnAddaRemovesItFromTheListing()
    {
        Start();
        OpenListing();
        string code = CreateAdda("RAVI", "GANG");
        Click("AddaSummaryOkButton");
        Click("AddaInfoBackButton");
        bool left = false;
        // Called directly on the handler rather than through the screens; the callback sets left
        // once the leave is done.
        MultiplayerModeHandler.LeaveAdda(GameServer.Current.Addas.Single().Id, () => left = true);
        RunUntil(() => left);
        Click("AddaRefreshButton");
        RunUntil(() => ListedAddas().Length == 1);

        Assert.Equal(new[] { "BHEEM" }, ListedAddas());
        // Once its only member has left, the adda is gone from the server too.
        Assert.Empty(GameServer.Current.Addas);
        Assert.Equal(0, MultiplayerModeHandler.GetNumberOfAddas());
    }

    [Fact]
    public void BelowRankTwoTheGatewayKeepsBheemsAddaLockedAndAtRankTwoItOpens()
    {
        Start(rank: 1);
        Click("MultiplayerButton");
        Button joinBheem = GameObject.Find("GatewayJoinBheemButton").GetComponent<Button>();
        // At rank 1 the button is locked and its text names the rank needed.
        Assert.False(joinBheem.interactable);
        Assert.Equal("Rank 2", GameObject.Find("JoinBheemText").GetComponent<Text>().text);
        // Click invokes onClick even on a non-interactable button, so this checks that the click
        // itself is refused: the gateway stays and no loading starts.
        Click("GatewayJoinBheemButton");
        Assert.True(Active("AddaGatewayPopup"));
        Assert.False(Active("AddaLoadingScreen"));

        // A new folder at rank 2 starts without the earlier player's state.
        Start(rank: 2);
        Click("MultiplayerButton");
        Assert.True(GameObject.Find("GatewayJoinBheemButton").GetComponent<Button>().interactable);
        Click("GatewayJoinBheemButton");
        Assert.False(Active("AddaGatewayPopup"));
        Assert.True(Active("AddaLoadingScreen"));
    }

    [Fact]
    public void OfflineMultiplayerShowsTheNoInternetPopupAndNoListing()
    {
        Start();
        // Set after Start and cleared in ServerScene's Dispose, so only the multiplayer click sees
        // the device offline.
        Environment.SetEnvironmentVariable("DEVICE_ONLINE", "0");
        Click("MultiplayerButton");

        Assert.True(Active("NoInternetPopUp"));
        Assert.False(Active("AddaListingScreen"));
    }

    [Fact]
    public void WhenTheServerCannotBeReachedNoProfileIsMadeAndTheCreateFails()
    {
        Start();
        OpenListing();
        // The server stops after the listing is open, so the listing loaded but the profile's
        // request cannot reach it.
        GameServer.Current.Stop();
        List<object> failures = new List<object>();
        SimpleEventManager.RegisterForEvent(GameEvents.MP_Create_Adda_Failure_Analytics, failures.Add);
        Click("AddaCreateButton");
        Type("RAVI");
        // The picture steps are clicked by hand, since MakeProfile would wait for a player id that
        // never comes.
        Click("PicTakeButton");
        RunFor(1f);
        Click("PicConfirmButton");
        // Thirty seconds instead of the default ten gives a failing request room to end.
        RunUntil(() => failures.Count == 1, 30f);

        Dictionary<ANALYTICS_EVENT_PARAMETERS, object> reason = (Dictionary<ANALYTICS_EVENT_PARAMETERS, object>)failures[0];
        Assert.Equal(ANALYTICS_STRINGS.REQUEST_FAILED.ToCustomStr(), reason[ANALYTICS_EVENT_PARAMETERS.REASON]);
        // The failure leaves no active player id behind and returns to the listing.
        Assert.Null(MultiplayerModeHandler.GetActivePlayerId());
        Assert.False(Active("AddaUserInputScreen"));
        Assert.True(Active("AddaListingScreen"));
    }
}
