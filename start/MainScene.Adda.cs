// The part of the main scene for the adda's own screen. The info screen with its
// leaderboard panels, the boost (nitro) store, the notes store and the winner screen, under the
// lobby's "Addas" root, reached through MultiplayerModeHandler._AddaInfoScreen.
using System;
using System.Reflection;
using PelviVex.Core.UI;
using PelviVex.Stock.UI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class MainScene
{
    /// <summary>
    /// The leaderboard has this many rows, AddaPlayerPanel0 to AddaPlayerPanel4; the winner
    /// screen's _WinnerText and _WinnerSubText hold five entries each, one per place, so the two
    /// counts go together.
    /// </summary>
    public const int AddaPlayerPanels = 5;

    // Called by Build after BuildLobby, whose "Addas" root and MultiplayerModeHandler it uses.
    static void BuildAdda()
    {
        // GameObject.Find and FindObjectOfType look only at active objects, so the Addas root and
        // the MultiplayerModeHandler must be active when this runs, or the later steps get null.
        GameObject root = GameObject.Find("Addas");
        MultiplayerModeHandler handler = Object.FindObjectOfType<MultiplayerModeHandler>();

        // The info screen is a lobby window directly under the Addas root, and every control built
        // below is parented to it.
        AddaInfoScreen info = LobbyWindow("AddaInfoScreen", root).AddComponent<AddaInfoScreen>();
        GameObject screen = info.gameObject;
        // Each LobbySet call names its target member by a string, so renaming that member on the
        // component means changing the string here as well.
        LobbySet(info, "_NoteButton", AddaNotesButtonIn("AddaInfoNotesButton", screen));
        // _PlayButton gets the button's GameObject rather than the Button, as _NextChallengeButton
        // does, while _LeaveButton and _BackButton get the Button itself.
        GameObject play = MakeButton("AddaPlayButton", screen, () => info.OnPlayButtonClicked()).gameObject;
        LobbySet(info, "_PlayButton", play);
        LobbySet(info, "_LeaveButton", MakeButton("AddaLeaveButton", screen, () => info.OnLeaveAddaClicked()));
        LobbySet(info, "_BackButton", MakeButton("AddaInfoBackButton", screen, () => info.OnBackButtonClicked()));
        LobbySet(info, "_NextChallengeButton", MakeButton("AddaNextChallengeButton", screen, () => info.OnNextChallengeButtonClicked()).gameObject);
        // The refresh button is not stored on the screen; it works only through its click.
        MakeButton("AddaRefreshInfoButton", screen, () => info.OnRefreshButtonClicked());
        LobbySet(info, "_PokeIconAnimObj", Make("PokeIconAnimator", screen, typeof(RectTransform), typeof(Image)).AddComponent<PokeIconAnimator>());
        LobbySet(info, "_ChallengeIconHolder", AddaChallengeIcons(screen));
        LobbySet(info, "_WinnerWaitTime", 1f);
        LobbySet(info, "_WinnerHighlight", Color.yellow);
        LobbySet(info, "_PlayerHighlight", Color.green);
        LobbySet(info, "_NonPlayerHighlight", Color.white);
        AddaPlayerPanel[] panels = new AddaPlayerPanel[AddaPlayerPanels];
        // Each row is built under the info screen with an indexed name, e.g. i = 2 gives
        // "AddaPlayerPanel2".
        for (int i = 0; i < panels.Length; i++)
            panels[i] = AddaPlayerPanelIn("AddaPlayerPanel" + i, screen);
        LobbySet(info, "_PlayerPanels", panels);
        // The poke tutorial's overlay and its animated text, off until the tutorial shows them.
        GameObject overlay = Make("TutorialOverlayScreen", screen, typeof(RectTransform));
        // The overlay and its text are built while the overlay is still active and are only
        // switched off afterwards.
        LobbySet(info, "_TutorialOverlayScreen", overlay);
        LobbySet(info, "_TutorialOverlayText", Make("TutorialText", overlay, typeof(Animator)).AddComponent<Text>());
        overlay.SetActive(false);
        // The three stores hang under the Addas root, beside the info screen rather than inside
        // it, while the winner screen is built inside the info screen.
        LobbySet(info, "_PokeStore", BuildPokeStore(root));
        LobbySet(info, "_BoostStore", BuildBoostStore(root));
        LobbySet(info, "_NotesStore", BuildNotesStore(root));
        LobbySet(info, "_WinnerIsScreen", BuildWinnerScreen(screen));
        // Handing the screen to the handler comes last, so the handler never holds a half-built
        // info screen.
        handler._AddaInfoScreen = info;
    }

    // One leaderboard row: rank, name, score, the picture in its frame (Frame/Mask/Pic), two poke
    // slots, the poke icon and its highlight (the poke tutorial copies them); a tap on it goes to
    // the row's click (poke or invite).
    static AddaPlayerPanel AddaPlayerPanelIn(string name, GameObject parent)
    {
        GameObject row = Make(name, parent, typeof(RectTransform));
        AddaPlayerPanel panel = row.AddComponent<AddaPlayerPanel>();
        LobbySet(panel, "_TxtPlayerRank", Make("Rank", row).AddComponent<Text>());
        LobbySet(panel, "_TxtPlayerName", Make("Name", row).AddComponent<Text>());
        LobbySet(panel, "_TxtPlayerScore", Make("Score", row).AddComponent<Text>());
        GameObject frame = Make("Frame", row, typeof(RectTransform), typeof(Image));
        // The Image goes on the innermost object, Pic, inside Mask inside Frame; Frame and Mask
        // carry no Image of their own here.
        LobbySet(panel, "_ImgPlayerPic", Make("Pic", Make("Mask", frame, typeof(RectTransform)), typeof(RectTransform)).AddComponent<Image>());
        Image[] pokes = new Image[2];
        for (int i = 0; i < pokes.Length; i++)
            pokes[i] = Make("Icon", Make("Poke" + i, row, typeof(RectTransform)), typeof(RectTransform)).AddComponent<Image>();
        LobbySet(panel, "_Pokes", pokes);
        LobbySet(panel, "_animatorRef", Make("PokeIcon", row, typeof(RectTransform), typeof(Image)).AddComponent<Animator>());
        LobbySet(panel, "_PokeHighlight", Make("PokeHighlight", row, typeof(RectTransform)).AddComponent<Image>());
        // The row's button is named after the row, e.g. "AddaPlayerPanel0Button", so the rows'
        // buttons stay distinct.
        MakeButton(name + "Button", row, () => panel.OnClicked());
        return panel;
    }

    static AddaNotesButton AddaNotesButtonIn(string name, GameObject parent)
    {
        // The Text made next is also named "Notes" and is placed under the button object.
        AddaNotesButton notes = LobbyTapButton(name, parent, "Notes").gameObject.AddComponent<AddaNotesButton>();
        LobbySet(notes, "_NoteText", Make("Notes", notes.gameObject).AddComponent<Text>());
        // The two frames, Frame0 and Frame1, are plain objects under the button with no components
        // added here.
        LobbySet(notes, "_Frames", new[] { Make("Frame0", notes.gameObject), Make("Frame1", notes.gameObject) });
        return notes;
    }

    static AddaChallengeIconDropper AddaChallengeIcons(GameObject parent)
    {
        return ChallengeIcons(Make("AddaChallengeIcons", parent, typeof(RectTransform)));
    }

    // The nitro store: a boost for 50 notes (or a video when short), at most 3; a replay for 20
    // notes or a video once the free play is used.
    static AddaBoostStore BuildBoostStore(GameObject root)
    {
        AddaBoostStore store = LobbyWindow("AddaBoostStore", root).AddComponent<AddaBoostStore>();
        GameObject window = store.gameObject;
        LobbySet(store, "_TxtGetBoost", Make("GetBoostText", window).AddComponent<Text>());
        // This takes the first Text found from the window down, inactive objects included, and
        // sets it to "Get"; a Text that LobbyWindow itself adds would be found before
        // GetBoostText.
        store.GetComponentInChildren<Text>(true).text = "Get";
        LobbySet(store, "_BtnGetBoost", MakeButton("BoostGetButton", window, () => store.OnGetButtonClicked()));
        LobbySet(store, "_BtnPlay", MakeButton("BoostPlayButton", window, () => store.OnPlayButtonClicked()));
        LobbySet(store, "_BtnReplayVideo", MakeButton("BoostReplayVideoButton", window, () => store.OnReplayWithVideoClicked()));
        LobbySet(store, "_BtnReplayNotes", MakeButton("BoostReplayNotesButton", window, () => store.OnReplayWithNotesClicked()));
        MakeButton("BoostStoreCloseButton", window, () => store.OnCloseButtonClicked());
        LobbySet(store, "_ImgNumBoosts", Make("NumBoosts", window, typeof(RectTransform), typeof(TransitionScale)));
        LobbySet(store, "_NotesButton", AddaNotesButtonIn("BoostStoreNotesButton", window));
        LobbySet(store, "_Cost", 50);
        LobbySet(store, "_MaxAllowedBoosts", 3);
        LobbySet(store, "_ReplayWithNotesCost", 20);
        LobbySet(store, "_ReplayWithNotesText", "Replay for {0}");
        LobbySet(store, "_VideoNotAvailable", "No video right now");
        LobbySet(store, "_NormalDescription", "A nitro boost for the run");
        LobbySet(store, "_LimitReachedDesciption", "That is all the boosts you can take");
        LobbySet(store, "_DisabledColor", Color.grey);
        LobbySet(store, "_EnabledColorVideo", Color.green);
        LobbySet(store, "_EnabledColorNotes", Color.yellow);
        return store;
    }

    // The notes store: a free pack for a video, then two packs paid through the store's billing.
    static AddaNotesStore BuildNotesStore(GameObject root)
    {
        AddaNotesStore store = LobbyWindow("AddaNotesStore", root).AddComponent<AddaNotesStore>();
        // The three configs line up with the three panels below by index: entry 0 has cost 0 and
        // an empty SKU and belongs to panel 0's free button, and entries 1 and 2 carry the SKUs of
        // the paid packs.
        LobbySet(store, "_androidPanelConfig", new[]
        {
            new AddaNotesStoreUtils.AddaNotesPanelConfig { _Cost = 0, _Notes = 20, _skuID = "" },
            new AddaNotesStoreUtils.AddaNotesPanelConfig { _Cost = 10, _Notes = 100, _skuID = "com.game.notes100" },
            new AddaNotesStoreUtils.AddaNotesPanelConfig { _Cost = 40, _Notes = 500, _skuID = "com.game.notes500" },
        });
        AddaNotesPanel[] panels = new AddaNotesPanel[3];
        for (int i = 0; i < panels.Length; i++)
        {
            panels[i] = Make("NotesPanel" + i, store.gameObject, typeof(RectTransform)).AddComponent<AddaNotesPanel>();
            // A for-loop's variable is shared by every lambda that captures it, so without this
            // copy each pack button would run after the loop and call OnBuyButtonClicked(3); with
            // it, the buttons pass 1 and 2.
            int pack = i;
            // Panel 0 gets the free, video-based button and no pack index, so OnBuyButtonClicked
            // is only wired for packs 1 and 2.
            if (i == 0)
                MakeButton("NotesFreeButton", panels[i].gameObject, () => store.OnBuyFreeClicked());
            else
                MakeButton("NotesPackButton" + i, panels[i].gameObject, () => store.OnBuyButtonClicked(pack));
        }
        LobbySet(store, "_panels", panels);
        LobbySet(store, "_VideoNotAvailable", "No video right now");
        MakeButton("NotesStoreCloseButton", store.gameObject, () => store.OnCloseButtonClicked());
        return store;
    }

    // The winner screen, over the info screen: crown, rank texts, the claim and the picture that
    // flies to the player's row.
    static AddaWinnerScreen BuildWinnerScreen(GameObject parent)
    {
        // The TransitionFadeIn is added when the window is created, before the AddaWinnerScreen
        // component goes on.
        GameObject window = Make("AddaWinnerScreen", parent, typeof(RectTransform), typeof(TransitionFadeIn));
        AddaWinnerScreen winner = window.AddComponent<AddaWinnerScreen>();
        LobbySet(winner, "_NotesButton", AddaNotesButtonIn("WinnerNotesButton", window));
        LobbySet(winner, "_ClaimButton", MakeButton("WinnerClaimButton", window, () => winner.Claim()));
        MakeButton("WinnerCloseButton", window, () => winner.Close());
        LobbySet(winner, "_WinnerPicAnimator", Make("WinnerPicAnimator", window, typeof(RectTransform), typeof(Image)).AddComponent<WinnerPicAnimator>());
        LobbySet(winner, "_ConfettiLeft", LobbyConfetti("WinnerConfettiLeft", window));
        LobbySet(winner, "_ConfettiRight", LobbyConfetti("WinnerConfettiRight", window));
        // Both text arrays are indexed by place from 0, e.g. a second-place finish uses index 1:
        // "Second!" with "So close".
        LobbySet(winner, "_WinnerText", new[] { "You won!", "Second!", "Third!", "Fourth", "Fifth" });
        LobbySet(winner, "_WinnerSubText", new[] { "The adda's champion", "So close", "On the podium", "Next time", "Next time" });
        // The window is hidden only after all its parts are built, and it stays hidden until the
        // winner screen is shown.
        window.SetActive(false);
        return winner;
    }
}
