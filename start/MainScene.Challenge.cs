/*
 * Builds every challenge-run screen and hangs it on the lobby's MultiplayerModeHandler and its
 * AddaChallengeModeHandler. BuildChallenge makes the HUD, the countdown and the game-over screen.
 * It moves the lobby's objective panel into the HUD and sets the panel up. Then it builds the
 * complete screen and the poke layer. Each screen is filled in before it is hidden, so nothing
 * shows until the handler turns it on. The poke handler must be added while its object is off, so
 * that its Awake sees the pokes from BuildPokes. BuildPokeStore builds the store under whatever
 * root it is given, and PokeTauntAnimation ends each taunt one second after it is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using PelviVex.Core.UI;
using Object = UnityEngine.Object;

// The challenge run's screens on the lobby's MultiplayerModeHandler: the run's HUD
// (clock, score, best, objective icon, boost button), the 3-2-1-GO countdown text, the game-over
// screen with its loading dots and the challenge-complete screen; the pokes a run is shown and
// the store they are bought in.
public static partial class MainScene
{
    // Called by Build after BuildAdda.
    static void BuildChallenge()
    {
        MultiplayerModeHandler handler = Object.FindObjectOfType<MultiplayerModeHandler>();
        // Both components must already be in the scene: the boost setup below calls into
        // challenges, and every handler field is written straight away.
        AddaChallengeModeHandler challenges = handler.GetComponent<AddaChallengeModeHandler>();

        GameObject hud = Make("MultiplayerUIElements", Canvas, typeof(RectTransform));
        MultiplayerTimerScript timer = hud.AddComponent<MultiplayerTimerScript>();
        // The countdown sits beside the HUD under the Canvas, not inside it, so it can be shown
        // while the HUD is still off; it is hidden on its own further down.
        handler._CountDownTimer = Make("ChallengeCountDownTimer", Canvas, typeof(RectTransform));
        timer._Timer = Make("ChallengeCountDown", handler._CountDownTimer, typeof(Text), typeof(Outline)).transform;
        timer._Clock = Make("ChallengeClock", hud, typeof(Text)).transform;
        timer._MinScale = 1f;
        timer._MaxScale = 0.5f;
        timer._TextColor = Color.white;
        // A straight line from (0,0) to (1,1), so the curve returns its input: at 0.5 it gives
        // 0.5.
        timer._AnimCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        handler._MultiplayerUIElements = hud;
        handler._Score = Make("ChallengeScore", hud).AddComponent<Text>();
        handler._HighestScore = Make("ChallengeHighestScore", hud).AddComponent<Text>();
        handler._ScoreLaddooImage = Make("ChallengeLaddooIcon", hud).AddComponent<Image>();
        handler._ScoreHighScoreImage = Make("ChallengeHighScoreIcon", hud).AddComponent<Image>();
        handler._ScoreMatkaImage = Make("ChallengeMatkaIcon", hud).AddComponent<Image>();

        GameObject boost = Make("ChallengeBoost", hud, typeof(RectTransform));
        // The boost's button, meter and count live under one holder inside the HUD, so they show
        // and hide with the HUD; pressing the button goes to challenges.ActivateBoost.
        challenges._BoostPowerUp = new BoostPowerUpHandler
        {
            _BoostButtonRef = MakeButton("ChallengeBoostButton", boost, () => challenges.ActivateBoost()),
            _BoostMeterRef = Make("BoostMeter", boost).AddComponent<Image>(),
            _NumBoostLeftRef = Make("BoostsLeft", boost).AddComponent<Text>(),
            _BoostDuration = 5f,
            _RefillDuration = 4f,
        };

        handler._MultiplayerGameOverScreen = Make("ChallengeGameOverScreen", Canvas, typeof(RectTransform));
        // There are three dots, Dot0 to Dot2, all children of the game-over screen; they are made
        // active and appear whenever that screen does.
        handler._Dots = new GameObject[3];
        for (int i = 0; i < handler._Dots.Length; i++)
            handler._Dots[i] = Make("Dot" + i, handler._MultiplayerGameOverScreen);

        // The objective panel the lobby made slides in at GO and out after a while; it is one of
        // the HUD's children, which GO switches on.
        AddaMissionPanel mission = handler._MissionPanel;
        // As a child of the HUD, the panel can only be seen while the HUD is active, which ties
        // its appearance to GO.
        mission.transform.SetParent(hud.transform);
        // GetComponents returns the transitions in the order they sit on the object. The panel
        // needs at least two of them: the first becomes the slide in and the second the slide out.
        // With fewer than two, the indexing throws.
        UITransition[] slides = mission.GetComponents<UITransition>();
        slides[0]._transitionType = TransitionType.Start;
        slides[1]._transitionType = TransitionType.Finish;
        foreach (UITransition slide in slides)
        {
            // Both slides take 0.25 on the same linear easing, so halfway through a slide it is
            // half done.
            slide._transitionTime = 0.25f;
            slide._transitionCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        }
        // The panel woke when the lobby made it, before these types were set.
        LobbySet(mission, "_SlideIn", slides[0]);
        LobbySet(mission, "_SlideOut", slides[1]);
        LobbySet(mission, "_MissionPanelText", Make("ChallengeObjective", mission.gameObject).AddComponent<Text>());
        // How long the objective stays between the slide in and the slide out.
        LobbySet(mission, "_StayTime", 2f);
        // One entry per challenge type, with its text taken from MultiplayerModeHandler's own
        // objective wording; each entry's image is a child of the panel, so it moves with the
        // panel.
        LobbySet(mission, "_ChallengeConfig", new[]
        {
            new AddaMissionPanelConfig.AddaChallengeMissionPanelConfig { _Challenge = AddaChallengeType.Laddoo_Collection, _MissionText = MultiplayerModeHandler.GetChallengeObjectiveForType(AddaChallengeType.Laddoo_Collection), _MissionImage = Make("LaddooMission", mission.gameObject).AddComponent<Image>() },
            new AddaMissionPanelConfig.AddaChallengeMissionPanelConfig { _Challenge = AddaChallengeType.High_Score, _MissionText = MultiplayerModeHandler.GetChallengeObjectiveForType(AddaChallengeType.High_Score), _MissionImage = Make("HighScoreMission", mission.gameObject).AddComponent<Image>() },
            new AddaMissionPanelConfig.AddaChallengeMissionPanelConfig { _Challenge = AddaChallengeType.Object_Collection, _MissionText = MultiplayerModeHandler.GetChallengeObjectiveForType(AddaChallengeType.Object_Collection), _MissionImage = Make("MatkaMission", mission.gameObject).AddComponent<Image>() },
        });

        // Hidden only after all their children exist; the objective panel goes dark too, now that
        // it sits under the HUD.
        hud.SetActive(false);
        handler._CountDownTimer.SetActive(false);
        handler._MultiplayerGameOverScreen.SetActive(false);

        handler._ChallengeCompleteScreen = BuildChallengeCompleteScreen();

        // The handler reads its pokes in Awake, so it is added while its object is off.
        GameObject handlerObject = handler.gameObject;
        // Switching the object off and on also runs OnDisable and OnEnable on every other
        // component already on it, including MultiplayerModeHandler.
        handlerObject.SetActive(false);
        // BuildPokes runs before the assignment, so the layer is complete when Awake runs on
        // reactivation; the layer itself sits under the Canvas, not under the handler.
        handlerObject.AddComponent<AddaPokeHandler>()._PokeGameObject = BuildPokes();
        handlerObject.SetActive(true);
    }

    // The result of a finished challenge run over the game-over screen: the titles, the player's
    // and the top score with their pictures, and the score submit's error with its retry.
    static AddaChallengeCompleteScreen BuildChallengeCompleteScreen()
    {
        AddaChallengeCompleteScreen screen = LobbyWindow("AddaChallengeCompleteScreen", Canvas).AddComponent<AddaChallengeCompleteScreen>();
        GameObject window = screen.gameObject;
        LobbySet(screen, "_TxtCongrats", Make("CompleteTitle", window).AddComponent<Text>());
        LobbySet(screen, "_TxtChallengeCompleteRef", Make("CompleteBody", window).AddComponent<Text>());
        LobbySet(screen, "_TxtScoreRef", Make("CompleteScore", window).AddComponent<Text>());
        // Both sides get a child named Score; their different parents tell them apart.
        GameObject left = Make("CompleteYou", window, typeof(RectTransform));
        GameObject right = Make("CompleteTop", window, typeof(RectTransform));
        LobbySet(screen, "_LeftPanel", left);
        LobbySet(screen, "_RightPanel", right);
        LobbySet(screen, "_YourLeftScore", Make("Score", left).AddComponent<Text>());
        LobbySet(screen, "_TopRightScore", Make("Score", right).AddComponent<Text>());
        LobbySet(screen, "_GlowComponent", Make("CompleteGlow", window, typeof(RectTransform), typeof(Image), typeof(GlowComponent)));
        LobbySet(screen, "_ErrorText", Make("CompleteError", window).AddComponent<Text>());
        Button tryAgain = MakeButton("CompleteTryAgainButton", window, () => screen.OnBtnTryAgainClick());
        LobbySet(screen, "_BtnTryAgain", tryAgain.gameObject);
        LobbySet(screen, "_BtnTryAgainText", Make("Label", tryAgain.gameObject).AddComponent<Text>());
        // The drop objects are an array of exactly one icon group.
        LobbySet(screen, "_dropObjects", new[] { ChallengeIcons(Make("CompleteChallengeIcons", window, typeof(RectTransform))) });
        LobbySet(screen, "_MinWaitTime", 2f);
        return screen;
    }

    // The pokes a run can be shown, a child each, off until shown; every one opens and closes
    // with a taunt.
    static GameObject BuildPokes()
    {
        // This single curve object is shared by the fog's in and out fields and the invert's
        // fields, so changing its keys changes all four.
        AnimationCurve linear = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        GameObject layer = Make("Pokes", Canvas, typeof(RectTransform));

        AddaTauntPoke taunt = Make("TauntPoke", layer, typeof(RectTransform)).AddComponent<AddaTauntPoke>();
        taunt._TextRef = Make("TauntText", taunt.gameObject).AddComponent<Text>();
        taunt._PicRef = Make("TauntPic", taunt.gameObject).AddComponent<Image>();
        // Added after AddaTauntPoke, so the GetComponent call in PokeTauntAnimation finds the
        // taunt on the same object.
        taunt.gameObject.AddComponent<PokeTauntAnimation>();

        AddaFogPoke fog = Make("FogPoke", layer, typeof(RectTransform)).AddComponent<AddaFogPoke>();
        fog._FogRectTrans = Make("Fog", fog.gameObject, typeof(Image)).AddComponent<RectTransform>();
        fog._MoveInAnimCurve = fog._MoveOutAnimCurve = linear;
        fog._MoveInDuration = fog._MoveOutDuration = 1f;
        fog._WaitDuration = 3f;
        fog._Coverage = 70;
        fog._StartTauntText = "Fog! Can you see the road?";
        fog._EndTauntText = "The fog lifts";

        // Tar and pitchkaari both carry TimerCallbacks and a splash child that starts inactive;
        // each is set to eight splashes sized between 0.5 and 1.5.
        AddaTarPoke tar = Make("TarPoke", layer, typeof(RectTransform), typeof(TimerCallbacks)).AddComponent<AddaTarPoke>();
        Make("TarSplash", tar.gameObject, typeof(RectTransform), typeof(Image)).SetActive(false);
        tar._SpawnTime = 2f;
        tar._FadeOutTime = 1f;
        tar._NumberOfSpashes = 8;
        tar._MinSize = 0.5f;
        tar._MaxSize = 1.5f;
        tar._StartTauntText = "Tar on your screen!";
        tar._EndTauntText = "Wiped clean";

        AddaPitchkaariPoke pitchkaari = Make("PitchkaariPoke", layer, typeof(RectTransform), typeof(TimerCallbacks)).AddComponent<AddaPitchkaariPoke>();
        GameObject splash = Make("PitchkaariSplash", pitchkaari.gameObject, typeof(RectTransform));
        Make("Colour", splash, typeof(RectTransform), typeof(Image));
        splash.SetActive(false);
        pitchkaari._SpawnTime = 2f;
        pitchkaari._FadeOutTime = 1f;
        pitchkaari._NumberOfSpashes = 8;
        pitchkaari._MinSize = 0.5f;
        pitchkaari._MaxSize = 1.5f;
        // Four colours are offered for the splashes.
        pitchkaari._Colors = new[] { Color.red, Color.green, Color.blue, Color.yellow };
        pitchkaari._StartTauntText = "Splash!";
        pitchkaari._EndTauntText = "All dry";

        AddaInvertPoke invert = Make("InvertPoke", layer, typeof(RectTransform)).AddComponent<AddaInvertPoke>();
        invert._InvertAnimCurve = invert._RevertAnimCurve = linear;
        invert._InvertTime = invert._RevertTime = 1f;
        invert._InvertWaitTime = 3f;
        invert._StartTauntText = "Upside down!";
        invert._EndTauntText = "Right way up";

        AddaEarthShakerPoke shaker = Make("EarthShakerPoke", layer, typeof(RectTransform)).AddComponent<AddaEarthShakerPoke>();
        // The curve rises from 0 to 1 at the midpoint and falls back to 0, so with a shake time of
        // 3 the full amplitude of 5 comes at 1.5.
        shaker._ShakeAnimCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
        shaker._ShakeAmplitude = 5f;
        shaker._ShakeTime = 3f;
        shaker._StartTauntText = "Earthquake!";
        shaker._EndTauntText = "The ground is still";

        // The loop walks only the layer's direct children, the five pokes, and switches each off
        // after it has been configured.
        foreach (Transform poke in layer.transform)
            poke.gameObject.SetActive(false);
        return layer;
    }

    // The poke store: a panel for each poke, its price in notes, the fog and tar also for a video.
    static AddaPokeStore BuildPokeStore(GameObject root)
    {
        AddaPokeStore store = LobbyWindow("AddaPokeStore", root).AddComponent<AddaPokeStore>();
        PokeStoreConfigUtils.PokeStoreConfig[] pokes =
        {
            new PokeStoreConfigUtils.PokeStoreConfig { _Type = PokeType.FogOfWar, _Cost = 30, _Name = "Fog", _VideoEnabled = true },
            new PokeStoreConfigUtils.PokeStoreConfig { _Type = PokeType.Tar, _Cost = 30, _Name = "Tar", _VideoEnabled = true },
            new PokeStoreConfigUtils.PokeStoreConfig { _Type = PokeType.Pitchkaari, _Cost = 40, _Name = "Pitchkaari" },
            new PokeStoreConfigUtils.PokeStoreConfig { _Type = PokeType.Invert, _Cost = 50, _Name = "Upside down" },
            new PokeStoreConfigUtils.PokeStoreConfig { _Type = PokeType.EarthShaker, _Cost = 50, _Name = "Earthquake" },
        };
        LobbySet(store, "_PokeConfig", pokes);
        AddaPokeStorePanel[] panels = new AddaPokeStorePanel[pokes.Length];
        for (int i = 0; i < panels.Length; i++)
        {
            // A fresh copy on each pass: a lambda that captured i itself would see its final
            // value, 5, on every panel. Panels are numbered from 1, so the first panel reports 1.
            int panelNum = i + 1;
            panels[i] = MakeButton("PokeStorePanel" + panelNum, store.gameObject, () => store.OnPokeSelected(panelNum)).gameObject.AddComponent<AddaPokeStorePanel>();
            // A format string for the cost: a cost of 30 shows as "30".
            LobbySet(panels[i], "_PokeCostText", "{0}");
            // The glow the poke tutorial copies onto the poke it asks for.
            LobbySet(panels[i], "_ImgHighlight", Make("Highlight", panels[i].gameObject, typeof(RectTransform), typeof(Image)));
        }
        LobbySet(store, "_PokeStorePanels", panels);
        LobbySet(store, "_NotesButton", AddaNotesButtonIn("PokeStoreNotesButton", store.gameObject));
        LobbySet(store, "_BackButton", MakeButton("PokeStoreBackButton", store.gameObject, () => store.OnCloseClicked()).gameObject);
        LobbySet(store, "_VideoNotAvailable", "No video right now");
        LobbySet(store, "_NotEnoughNotes", "Not enough notes");
        // The tutorial poke is the fog, the first entry in the store's list.
        LobbySet(store, "_PokeTutorialType", PokeType.FogOfWar);
        return store;
    }
}

// The editor's taunt animation: the blank clip's end event tells the taunt it has played.
public class PokeTauntAnimation : MonoBehaviour
{
    void OnEnable()
    {
        // OnEnable runs each time the poke is shown, so every showing starts a new one-second
        // wait.
        StartCoroutine(PlayClip());
    }

    System.Collections.IEnumerator PlayClip()
    {
        // Deactivating the object stops this coroutine, so a taunt hidden within the second never
        // reports AnimationComplete.
        yield return new WaitForSeconds(1f);
        GetComponent<AddaTauntPoke>().AnimationComplete();
    }
}
