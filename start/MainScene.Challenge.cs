using UnityEngine;
using UnityEngine.UI;
using PelviVex.Core.UI;
using Object = UnityEngine.Object;

// The challenge run's screens (issue 12) on the lobby's MultiplayerModeHandler: the run's HUD
// (clock, score, best, objective icon, boost button), the 3-2-1-GO countdown text and the
// game-over screen with its loading dots.
public static partial class MainScene
{
    // Called by Build after BuildAdda; public so a test can add it to a scene built without it.
    static void BuildChallenge()
    {
        MultiplayerModeHandler handler = Object.FindObjectOfType<MultiplayerModeHandler>();
        AddaChallengeModeHandler challenges = handler.GetComponent<AddaChallengeModeHandler>();

        GameObject hud = Make("MultiplayerUIElements", Canvas, typeof(RectTransform));
        MultiplayerTimerScript timer = hud.AddComponent<MultiplayerTimerScript>();
        handler._CountDownTimer = Make("ChallengeCountDownTimer", Canvas, typeof(RectTransform));
        timer._Timer = Make("ChallengeCountDown", handler._CountDownTimer, typeof(Text), typeof(Outline)).transform;
        timer._Clock = Make("ChallengeClock", hud, typeof(Text)).transform;
        timer._MinScale = 1f;
        timer._MaxScale = 0.5f;
        timer._TextColor = Color.white;
        timer._AnimCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        handler._MultiplayerUIElements = hud;
        handler._Score = Make("ChallengeScore", hud).AddComponent<Text>();
        handler._HighestScore = Make("ChallengeHighestScore", hud).AddComponent<Text>();
        handler._ScoreLaddooImage = Make("ChallengeLaddooIcon", hud).AddComponent<Image>();
        handler._ScoreHighScoreImage = Make("ChallengeHighScoreIcon", hud).AddComponent<Image>();
        handler._ScoreMatkaImage = Make("ChallengeMatkaIcon", hud).AddComponent<Image>();

        GameObject boost = Make("ChallengeBoost", hud, typeof(RectTransform));
        challenges._BoostPowerUp = new BoostPowerUpHandler
        {
            _BoostButtonRef = MakeButton("ChallengeBoostButton", boost, () => challenges.ActivateBoost()),
            _BoostMeterRef = Make("BoostMeter", boost).AddComponent<Image>(),
            _NumBoostLeftRef = Make("BoostsLeft", boost).AddComponent<Text>(),
            _BoostDuration = 5f,
            _RefillDuration = 4f,
        };

        handler._MultiplayerGameOverScreen = Make("ChallengeGameOverScreen", Canvas, typeof(RectTransform));
        handler._Dots = new GameObject[3];
        for (int i = 0; i < handler._Dots.Length; i++)
            handler._Dots[i] = Make("Dot" + i, handler._MultiplayerGameOverScreen);

        // The objective panel the lobby made slides in at GO and out after a while.
        AddaMissionPanel mission = handler._MissionPanel;
        UITransition[] slides = mission.GetComponents<UITransition>();
        slides[0]._transitionType = TransitionType.Start;
        slides[1]._transitionType = TransitionType.Finish;
        foreach (UITransition slide in slides)
        {
            slide._transitionTime = 0.25f;
            slide._transitionCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        }
        // The panel woke when the lobby made it, before these types were set.
        LobbySet(mission, "_SlideIn", slides[0]);
        LobbySet(mission, "_SlideOut", slides[1]);
        LobbySet(mission, "_MissionPanelText", Make("ChallengeObjective", mission.gameObject).AddComponent<Text>());
        LobbySet(mission, "_StayTime", 2f);
        LobbySet(mission, "_ChallengeConfig", new[]
        {
            new AddaMissionPanelConfig.AddaChallengeMissionPanelConfig { _Challenge = AddaChallengeType.Laddoo_Collection, _MissionText = MultiplayerModeHandler.GetChallengeObjectiveForType(AddaChallengeType.Laddoo_Collection), _MissionImage = Make("LaddooMission", mission.gameObject).AddComponent<Image>() },
            new AddaMissionPanelConfig.AddaChallengeMissionPanelConfig { _Challenge = AddaChallengeType.High_Score, _MissionText = MultiplayerModeHandler.GetChallengeObjectiveForType(AddaChallengeType.High_Score), _MissionImage = Make("HighScoreMission", mission.gameObject).AddComponent<Image>() },
            new AddaMissionPanelConfig.AddaChallengeMissionPanelConfig { _Challenge = AddaChallengeType.Object_Collection, _MissionText = MultiplayerModeHandler.GetChallengeObjectiveForType(AddaChallengeType.Object_Collection), _MissionImage = Make("MatkaMission", mission.gameObject).AddComponent<Image>() },
        });

        hud.SetActive(false);
        handler._CountDownTimer.SetActive(false);
        handler._MultiplayerGameOverScreen.SetActive(false);
    }
}
