// The main scene, as the start lays it out: the one place that knows the objects the code finds by
// name or tag, the components that live on them, the values set on them in the editor and the
// buttons' listeners. Everything left empty is filled by the engine stand-in's scene stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public static partial class MainScene
{
    // The scene's main objects, for the parts of the scene laid out in the other MainScene.*.cs files.
    static GameObject Game, Player, Canvas, Prefabs, StartScreen, Hud, GameOverScreen;

    static readonly Regex ScreenName = new Regex("Screen|Panel|Popup|PopUp|Canvas|Layer|Window", RegexOptions.IgnoreCase);

    // As a splash scene would: the level data is loaded before the main scene wakes.
    public static void Load()
    {
        // The first scene holds only a ThreadingUtils object, created before terrain loading
        // starts so that it already exists while the terrains load.
        EngineLoop.LoadScene(() => new GameObject("ThreadingUtils").AddComponent<ThreadingUtils>());
        TerrainLoader.LoadGameTerrains();
        // Runs a frame and sleeps 1 ms per pass until TerrainLoader reports the terrains loaded.
        // If that never happens, the loop ends after 100000 passes, which is at least about 100
        // seconds of sleeping. The main scene is then built anyway.
        for (int i = 0; i < 100000 && !TerrainLoader.TerrainLoaded; i++)
        {
            EngineLoop.Frame();
            System.Threading.Thread.Sleep(1);
        }
        // Build runs as the second scene only once the wait above has ended.
        EngineLoop.LoadScene(Build);
    }

    /// <summary>
    /// Creates the object at the root when parent is null. Otherwise it becomes a child with
    /// worldPositionStays false, so it keeps its local identity transform under the parent rather
    /// than its world pose. Components are added in the order given.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, params Type[] components)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        foreach (Type type in components)
            go.AddComponent(type);
        return go;
    }

    /// <summary>
    /// Image is added before Button so the button has a graphic on the same object. The listener
    /// wraps onClick in a lambda, so a method group such as dropOff.OnSubmit can be passed as the
    /// Action.
    /// </summary>
    static Button MakeButton(string name, GameObject parent, Action onClick)
    {
        Button button = Make(name, parent, typeof(Image)).AddComponent<Button>();
        button.onClick.AddListener(() => onClick());
        return button;
    }

    /// <summary>
    /// The object is named after the enum value, for example "Mandir", and sits under holder. The
    /// listed components are added before SpawnableObject, whose _Type records the same value.
    /// </summary>
    static SpawnableObject Prefab(GameObject holder, SpawnableObjectType type, params Type[] components)
    {
        GameObject go = Make(type.ToString(), holder, components);
        SpawnableObject spawnable = go.AddComponent<SpawnableObject>();
        spawnable._Type = type;
        return spawnable;
    }

    /// <summary>
    /// The trigger collider and HitsRocksAndDies sit on a child named "Rock", not on the
    /// SpawnableObject's own object. The box is 4 by 4 around the child's origin.
    /// </summary>
    static SpawnableObject Rock(GameObject holder)
    {
        SpawnableObject rock = Prefab(holder, SpawnableObjectType.RockSmall);
        BoxCollider2D collider = Make("Rock", rock.gameObject).AddComponent<BoxCollider2D>();
        collider.isTrigger = true;
        collider.size = new Vector2(4, 4);
        collider.gameObject.AddComponent<HitsRocksAndDies>();
        return rock;
    }

    /// <summary>
    /// The text, renderer, outline, trigger collider and WordCollectable all share the "Letter"
    /// child. The parent carries only the SpawnableObject.
    /// </summary>
    static SpawnableObject Letter(GameObject holder)
    {
        SpawnableObject letter = Prefab(holder, SpawnableObjectType.Word);
        GameObject child = Make("Letter", letter.gameObject, typeof(MeshRenderer), typeof(TextMesh), typeof(TextMeshOutlineTest));
        child.AddComponent<BoxCollider2D>().isTrigger = true;
        child.AddComponent<WordCollectable>();
        return letter;
    }

    static SpawnableObject MountPickup(GameObject holder)
    {
        SpawnableObject pickup = Prefab(holder, SpawnableObjectType.Mount_Pickup);
        pickup.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        // Builds one MountPickupInfo per MountType value, each with two empty children of the
        // pickup: for a value X, "XPickup" and "XLost". Each gets an empty upgrade array, not
        // null.
        pickup.gameObject.AddComponent<Mount>()._MountPickups = Enum.GetValues(typeof(MountType)).Cast<MountType>().Select(type => new MountPickupInfo
        {
            _Type = type,
            _GameObject = Make(type + "Pickup", pickup.gameObject),
            _LoseMountObject = Make(type + "Lost", pickup.gameObject),
            _Upgrades = new UpgradeSpriteInfo[0],
        }).ToArray();
        return pickup;
    }

    /// <summary>
    /// Order matters throughout: FindObjectOfType lookups near the end only succeed for objects
    /// created earlier in this method, including those AddServices creates on Canvas.
    /// </summary>
    public static void Build()
    {
        GameObject camera = Make("Main Camera", null, typeof(Camera), typeof(CameraZoom), typeof(CameraAssistant));
        camera.tag = "MainCamera";
        camera.GetComponent<Camera>().orthographicSize = 42;
        camera.GetComponent<Camera>().orthographic = true;

        // The player
        GameObject bheem = Make("bheem");
        // The tag, and the layer looked up by the name "player", are set before any player
        // component is added.
        bheem.tag = "Player";
        bheem.layer = LayerMask.NameToLayer("player");
        bheem.transform.position = new Vector3(-50, -5, 0);
        Rigidbody2D body = bheem.AddComponent<Rigidbody2D>();
        // A kinematic body is not moved by gravity or forces. Its position changes only through
        // what the components below do.
        body.bodyType = RigidbodyType2D.Kinematic;
        BoxCollider2D box = bheem.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        // With size 6 by 10 and offset (0, 5), the trigger spans x from -3 to 3 and y from 0 to 10
        // around the player's position, so the box stands on that point rather than being centred
        // on it.
        box.size = new Vector2(6, 10);
        box.offset = new Vector2(0, 5);
        MovesOnTerrain moves = bheem.AddComponent<MovesOnTerrain>();
        // Every public float field set on air below is captured as a default by the loop after the
        // switcher. A new float value must be set before that loop to be restored by it.
        FliesInAir air = bheem.AddComponent<FliesInAir>();
        air._AirGravity = 150;
        air._MinInAirForwardSpeed = 30;
        air._MaxInAirDownwardSpeed = 150;
        air._WheelieSafeLandingRange = 70;
        air._StoppieSafeLandingRange = 50;
        air._StoppieRejumpRange = 30;
        air._FormDragQ1 = 20;
        air._FormDragQ2 = -20;
        air._FormDragQ3 = 90;
        air._FormDragQ4 = 90;
        air._BackwardAirDrag = 0.0005f;
        air._BackwardAirDragDelay = 0.3f;
        air._MinBackflipDPS = 270;
        air._MaxBackflipDPS = 540;
        air._BackflipDPSDelta = 540;
        air._BackflipUpwardAirDrag = 60;
        air._BackflipBackwardAirDrag = 0.001f;
        air._BackflipMinInAirForwardSpeed = 30;
        air._BackflipDelay = 0.1f;
        air._BackflipParamDelay = 0.1f;
        air._DoubleJumpImpulse = 60;
        air._DoubleJumpSpeed = 90;
        air._DoubleJumpResponseDelay = 0.1f;
        air._ShouldAllowInAirJump = true;
        BoostController boost = bheem.AddComponent<BoostController>();
        boost._BoostImpulse = 30;
        boost._BoostedMinForwardSpeed = 90;
        boost._BoostedMaxForwardSpeed = 150;
        boost._BoostedMinInAirForwardSpeed = 60;
        boost._BoostedMinInAirBackflipForwardSpeed = 60;
        boost._BoostedMinFSBoost = 200;
        boost._BoostDuration = 2;
        boost._InvulnerabilityAfterBoost = 1;
        StumblesOnObstacles stumble = bheem.AddComponent<StumblesOnObstacles>();
        stumble._RockHitStumbleForwardSpeed = 30;
        stumble._RockHitStumbleImpulse = 40;
        stumble._RockHitStumbleGravity = 150;
        stumble._StumbleRotationSpeed = 360;
        FallsOnGround falls = bheem.AddComponent<FallsOnGround>();
        falls._ResumeSpeed = 60;
        falls._SlideDamp = 60;
        falls._EnemySnapPoint = Make("EnemySnapPoint", bheem).transform;
        PlayerEnemySyncHelper sync = bheem.AddComponent<PlayerEnemySyncHelper>();
        sync._EnemyChaseCooldown = 3;
        sync._PlayerStrangleDuration = 1;
        sync._ResumeTimeOnEnemyDisabled = 1;
        bheem.AddComponent<PlayerEffectsHandler>();
        PlayerController player = bheem.AddComponent<PlayerController>();
        player._InvulnerabilityVFX = Make("InvulnerabilityVFX", bheem, typeof(Invulnerability));
        player._InitialVirtualSpacePosition = new Vector3(10, 0, 0);
        player._VirtualSpacePosition = player._InitialVirtualSpacePosition;
        player._UprightDirection = Vector3.up;
        player._InvulnerabilityDuration = 2;
        player._InvulnerabilityDurationForRevive = 3;
        player._EffectorGravityShortCircuitDuration = 0.3f;
        player._CharacterPauseInterval = 2;
        player._FlickerDelay = 0.1f;
        bheem.AddComponent<PlayerMountController>();
        bheem.AddComponent<PlayerParamsBooster>();
        // The editor's listener that puts the movers' tuning back to the values set here.
        PlayerParamsSwitcher switcher = bheem.AddComponent<PlayerParamsSwitcher>();
        // The PlayerParamsSet starts empty and gains one listener per mover in the loop.
        switcher._DefaultValues = new PlayerParamsSet();
        foreach (Component mover in new Component[] { moves, air })
        {
            // Snapshots each public float field of the mover with its current value. For example,
            // air._AirGravity is captured as 150. Fields of other types, such as the bool
            // _ShouldAllowInAirJump, are not captured. MovesOnTerrain gets no values in this
            // method, so its snapshot holds whatever values it has at this point.
            var defaults = mover.GetType().GetFields().Where(f => f.FieldType == typeof(float)).Select(f => (f, f.GetValue(mover))).ToList();
            // Each pass's lambda closes over its own mover and defaults list, so invoking the
            // listeners writes back every captured value, such as 150 into _AirGravity.
            switcher._DefaultValues.AddListener(() => defaults.ForEach(d => d.f.SetValue(mover, d.Item2)));
        }
        // One rig a character: the switcher turns the Animator's grandparent on and off.
        CharacterSwitcher characters = bheem.AddComponent<CharacterSwitcher>();
        // Each character's objects hang under this "Characters" child of the player.
        GameObject rigs = Make("Characters", bheem);
        characters._InAirRotateAroundPoint = Make("in-air-rotate-around", bheem);
        characters._PlayableCharacters = Enum.GetValues(typeof(PlayableCharacter)).Cast<PlayableCharacter>().Select(c =>
        {
            // The innermost Make runs first, giving the path Characters/XRig/Holder/X for a value
            // X. Animator, sprite and puppet components sit on X itself.
            GameObject rig = Make(c.ToString(), Make("Holder", Make(c + "Rig", rigs)), typeof(Animator), typeof(Puppet2D_GlobalControl), typeof(ShaktimaanPPHack), typeof(SpriteRenderer));
            // RotatePoint is a child of the rig object X. _ExtraProps is an empty array, not null.
            return new PlayableCharacterInfo { _CharacterType = c, _CharacterName = c.ToString(), _Animator = rig.GetComponent<Animator>(), _SpriteRenderer = rig.GetComponent<SpriteRenderer>(), _RotatePoint = Make("RotatePoint", rig), _ExtraProps = new GameObject[0], _IsPuppetAnimation = true };
        }).ToArray();

        Make("InputManager", null, typeof(InputManager));

        // The enemy is a root object, separate from the player, found through the "Enemy" tag.
        GameObject hidimbak = Make("hidimbak", null, typeof(SpriteRenderer));
        hidimbak.tag = "Enemy";
        hidimbak.AddComponent<FollowsPlayer>();
        hidimbak.AddComponent<EnemyController>();

        // Screens
        GameObject startScreen = Make("StartScreenCanvas", null, typeof(RectTransform));
        GameObject playHolder = Make("PlayButtonHolder", startScreen, typeof(RectTransform));
        GameObject hud = Make("UIElements", null, typeof(RectTransform));
        // These children are made by name so that the pause wiring below can find "PauseLayer" and
        // "CountDown" with transform.Find. Renaming them here breaks those lookups.
        foreach (string child in new[] { "MissionsPanel", "GameOverText", "PauseLayer", "CountDown" })
            Make(child, hud, typeof(RectTransform));
        GameObject gameOverScreen = Make("GameOverScreen", null, typeof(RectTransform));

        // The game
        GameObject game = Make("GameManager", null, typeof(RectTransform));
        SoundManager sound = game.AddComponent<SoundManager>();
        // Both entries use the background-music source and loop, one for the game's clip and one
        // for the interface's clip.
        sound._SoundEffectsInfo = new[]
        {
            new SoundManager.SoundEffectInfo { _EffectSource = EffexSource.BACKGROUND_MUSIC, _ClipID = SoundEffects.BG_MUSIC, _Volume = 1, _Loop = true },
            new SoundManager.SoundEffectInfo { _EffectSource = EffexSource.BACKGROUND_MUSIC, _ClipID = SoundEffects.UI_MUSIC, _Volume = 1, _Loop = true },
        };
        game.AddComponent<GangajalManager>()._InitialGangajalToNewUser = 2;
        game.AddComponent<TextPrompts>();
        game.AddComponent<TextPromptController>();
        game.AddComponent<LaddooController>();
        ScoreManager score = game.AddComponent<ScoreManager>();
        score._increaseScoreBy = 1;
        score._forEvery = 1;
        score._boostScore = new[]
        {
            new BoostScore { _type = BoostType.BackFlip, _score = 50 },
            new BoostScore { _type = BoostType.Milestone, _score = 100 },
            new BoostScore { _type = BoostType.Laddoo_Thali, _score = 50 },
        };

        // The terrain handler is handed the player object directly rather than finding it.
        GameTerrainHandler terrain = game.AddComponent<GameTerrainHandler>();
        terrain._PlayerGameObject = bheem;
        // The tree and other object types listed here, Tree3 and Mandir, also each have a prefab
        // in the spawnable list below.
        terrain._TreeTypes = new[] { SpawnableObjectType.Tree3 };
        terrain._OtherObjectTypes = new[] { SpawnableObjectType.Mandir };
        // A single profile whose rank limit is int.MaxValue covers every rank. Its curve rises
        // from 0 at time 0 to 3 at time 1.
        terrain._DifficultyProfiles = new[] { new DifficultyProfile { _ValidTillRank = int.MaxValue, _DifficultyCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 3)) } };
        terrain._movingObstalceTerrainRatios = new[]
        {
            new MovingObstacleTerrainProbability { _difficultyLevel = DifficultyLevel.Easy, _Ratio = 20 },
            new MovingObstacleTerrainProbability { _difficultyLevel = DifficultyLevel.Medium, _Ratio = 30 },
            new MovingObstacleTerrainProbability { _difficultyLevel = DifficultyLevel.Hard, _Ratio = 40 },
        };
        terrain._shadowScale = new Vector2(1.5f, 1.5f);
        terrain._shadowOffset = new Vector2(0, -8);

        GameObject prefabs = Make("Prefabs");
        // An inactive holder makes every prefab under it inactive in the hierarchy, so the
        // templates run no updates and never appear in ActiveScreens. This includes the
        // notification cards and projectile added later.
        prefabs.SetActive(false);
        // Nine templates, each created by Rock, Letter, MountPickup or Prefab with its
        // SpawnableObjectType.
        game.AddComponent<SpawnableObjectHandler>()._SpawnableObjectPrefabs = new[]
        {
            Rock(prefabs),
            Prefab(prefabs, SpawnableObjectType.Laddoo5, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(LaddooCollection)),
            Letter(prefabs),
            MountPickup(prefabs),
            Prefab(prefabs, SpawnableObjectType.TutorialTrigger),
            Prefab(prefabs, SpawnableObjectType.StartProjectileMode),
            Prefab(prefabs, SpawnableObjectType.EndProjectileMode),
            Prefab(prefabs, SpawnableObjectType.Tree3),
            Prefab(prefabs, SpawnableObjectType.Mandir),
        };

        TransitionHandler transition = game.AddComponent<TransitionHandler>();
        transition._endTime = 0.5f;
        transition._StartScreenCanvas = startScreen;
        transition._GameOverCanvas = gameOverScreen;
        transition._UIElements = hud;
        transition._PlayButton = playHolder;
        transition._Mall = Make("Mall", startScreen, typeof(Image), typeof(Button));
        // Mall and DailyReward are children of the start screen, so they show and hide with it.
        transition._DailyReward = Make("DailyReward", startScreen, typeof(Image), typeof(Button));

        GameManager manager = game.AddComponent<GameManager>();
        // The manager starts in the game-over state, with the start screen rather than a running
        // game.
        manager._IsGameOver = true;
        manager._StartScreenPlayerOffsset = 50;
        manager._bheem = bheem;
        manager._StartScreenCanvas = startScreen;
        manager._GameOverScreen = gameOverScreen;
        manager.UIElements = hud;
        manager._SettingsButtonForAnimation = Make("SettingsButton", startScreen, typeof(Animator));

        game.AddComponent<PlayLoop>();

        StartScreenHandler startHandler = startScreen.AddComponent<StartScreenHandler>();
        // The lambda reads startHandler, which is already assigned when a click can happen.
        startHandler._Play = MakeButton("PlayButton", playHolder, () => startHandler.Play());
        // The manager and the start screen handler share one Button instance.
        manager._Play = startHandler._Play;

        ReviveScreen revive = game.AddComponent<ReviveScreen>();
        revive._TimeInterval = 1;
        revive._CostOfEachGangajal = 1;
        revive._GameOverScreen = gameOverScreen;
        revive._UIElements = hud;
        GameObject revivePopup = Make("RevivePopup", null, typeof(RectTransform));
        // The revive popup is a root object made inactive, so all its panels stay hidden until
        // something activates it.
        revivePopup.SetActive(false);
        revive._OverlayPanel = revivePopup;
        revive._RevivePanel = Make("RevivePanel", revivePopup, typeof(RectTransform));
        revive._RevivePanelWithoutVideo = Make("RevivePanelWithoutVideo", revivePopup, typeof(RectTransform));
        revive._NotEnoughPanel = Make("NotEnoughPanel", revivePopup, typeof(RectTransform));
        // Within the popup, only the two revive panels are left active. The not-enough panel and
        // the buy-more popup start hidden.
        revive._NotEnoughPanel.SetActive(false);
        revive._PopUp = Make("BuyMorePopup", revivePopup, typeof(RectTransform));
        revive._PopUp.SetActive(false);
        // Each revive panel gets its own child named "SlideIn" that carries an Animator.
        Make("SlideIn", revive._RevivePanel, typeof(Animator));
        Make("SlideIn", revive._RevivePanelWithoutVideo, typeof(Animator));
        // The revive button sits on the popup root, not inside either panel.
        revive._ReviveButton = MakeButton("ReviveButton", revivePopup, () => revive.ReviveClicked());

        GameOverManager gameOver = game.AddComponent<GameOverManager>();
        gameOver._GameOver = gameOverScreen;
        // The score Text lives on a child of the game-over screen.
        gameOver.ScoreText = Make("ScoreText", gameOverScreen).AddComponent<Text>();
        gameOver._PlayAgain = MakeButton("PlayAgainButton", gameOverScreen, () => gameOver.RestartGame());
        gameOver._Home = MakeButton("GameOverHomeButton", gameOverScreen, () => gameOver.ShowHome());

        PauseLayer pause = game.AddComponent<PauseLayer>();
        pause._GameOverScreen = gameOverScreen;
        pause._UIElements = hud;
        // The pause button is on the HUD itself, while the other pause buttons go inside the pause
        // panel.
        pause._PauseButton = MakeButton("PauseButton", hud, () => pause.PauseFromUI());
        // Relies on the HUD children made by name earlier in this method.
        pause._panel = hud.transform.Find("PauseLayer").gameObject;
        pause._CountDownLayer = hud.transform.Find("CountDown").gameObject;
        pause._Music = MakeButton("MusicButton", pause._panel, () => pause.ToggleMusic());
        pause._SFX = MakeButton("SFXButton", pause._panel, () => pause.ToggleSFX());
        MakeButton("ResumeButton", pause._panel, () => pause.PerformResume());
        MakeButton("PauseHomeButton", pause._panel, () => pause.GoHome());
        // Hidden in the scene until a pause, so the HUD's saved layout (GameHUDHelper) keeps them hidden.
        pause._panel.SetActive(false);
        pause._CountDownLayer.SetActive(false);

        game.AddComponent<MissionUIHandler>();
        game.AddComponent<MissionSuccess>();
        // The ranks, in order, typed once in the game's Rank_Info.json (which AppConfigManager also reads).
        JsonSerializerOptions rankFields = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };
        // The JSON is an object whose "Rank_Info" member maps string keys to RankInfo values.
        // IncludeFields lets the serializer fill public fields, and the converter reads enum
        // values by name.
        game.AddComponent<RankAndMissionsHandler>()._Missions = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, RankInfo>>>(Resources.Load<TextAsset>("Rank_Info").text, rankFields)["Rank_Info"]
            .OrderBy(rank => int.Parse(rank.Key)).Select(rank => rank.Value).ToArray();
        game.AddComponent<RankUpScene>();
        game.AddComponent<SettingsPanelHandler>();
        game.AddComponent<NewStoreManager>();
        game.AddComponent<MountsHandler>();
        game.AddComponent<NotificationHandler>();
        game.AddComponent<TryMe>();
        // Canvas is a root object that holds every service object and the three experiment roots
        // below.
        Canvas = Make("Canvas", null, typeof(RectTransform));
        // Must run before the FindObjectOfType lookups for services further down, such as
        // PaymentsExperimentController and UnityBridge.
        AddServices(Canvas);
        // The drop-off survey, off until the server turns its experiment on.
        GameObject survey = Make("DropOffSurvey", Canvas, typeof(RectTransform));
        survey.SetActive(false);
        DropOffSurveyExperiment dropOff = survey.AddComponent<DropOffSurveyExperiment>();
        // A value of -1 is set as the survey's delay threshold.
        dropOff._DelayThreshold = -1;
        dropOff._Canvas = survey;
        // The question screen: the two options, each a button with its check image, Submit and Close;
        // then the thank-you screen.
        dropOff._Screen1 = Make("DropOffQuestionScreen", survey, typeof(RectTransform));
        dropOff._Screen1.SetActive(false);
        // The wallet button stays at the question screen's origin. The carrier button below is
        // moved 200 units to its right, so the two are apart.
        dropOff._Wallet = MakeButton("DropOffWalletButton", dropOff._Screen1, dropOff.OnWalletButtonClickped).gameObject;
        // Each check image is a child of its option's button object.
        dropOff._WalletCheck = Make("WalletCheck", dropOff._Wallet, typeof(Image)).GetComponent<Image>();
        dropOff._Carrier = MakeButton("DropOffCarrierButton", dropOff._Screen1, dropOff.OnCarrierButtonClicked).gameObject;
        // This is the carrier button's local offset of 200 units along x.
        dropOff._Carrier.transform.localPosition = new Vector3(200, 0, 0);
        dropOff._CarrierCheck = Make("CarrierCheck", dropOff._Carrier, typeof(Image)).GetComponent<Image>();
        dropOff._Submit = MakeButton("DropOffSubmitButton", dropOff._Screen1, dropOff.OnSubmit);
        dropOff._Close = MakeButton("DropOffCloseButton", dropOff._Screen1, dropOff.CloseButtonClick);
        dropOff._Screen2 = Make("DropOffThankYouScreen", survey, typeof(RectTransform));
        dropOff._Screen2.SetActive(false);
        // The payment-method popup, off until the server turns its experiment on; a purchase shows it.
        GameObject paymentMethod = Make("PaymentMethodExperiment", Canvas, typeof(RectTransform));
        paymentMethod.SetActive(false);
        PaymentMethodExperiment method = paymentMethod.AddComponent<PaymentMethodExperiment>();
        method._Canvas = paymentMethod;
        // The same object is stored as the experiment's popup and kept in methodPopup, so the four
        // buttons below become its children.
        GameObject methodPopup = method._BuyLaddoosScenarioPopUp = Make("PaymentMethodPopUp", paymentMethod, typeof(RectTransform));
        methodPopup.SetActive(false);
        method._PostSubmitScreen = Make("PaymentPostSubmitScreen", paymentMethod, typeof(RectTransform));
        method._PostSubmitScreen.SetActive(false);
        method._Wallet = MakeButton("PaymentWalletButton", methodPopup, method.MarkWalletSelected).gameObject;
        method._PlayStore = MakeButton("PaymentStoreButton", methodPopup, method.MarkPlayStoreSelected).gameObject;
        // This moves the store button 200 units to the right of the wallet button within the
        // popup.
        method._PlayStore.transform.localPosition = new Vector3(200, 0, 0);
        method._SubmitButton = MakeButton("PaymentSubmitButton", methodPopup, method.Submit).gameObject;
        method._CloseButton = MakeButton("PaymentCloseButton", methodPopup, method.CloseButtonClicked).gameObject;
        // The buy-button art experiment, off until the server turns it on; a buy click under other
        // art than the store's shows the sorry popup first.
        GameObject buyButton = Make("BuyButtonExperiment", Canvas, typeof(RectTransform));
        buyButton.SetActive(false);
        BuyButtonReplacerExperiment replacer = buyButton.AddComponent<BuyButtonReplacerExperiment>();
        // The sorry popup is a child of the experiment root and starts hidden.
        replacer._FailedMessageCanvas = Make("BuyButtonSorryPopup", buyButton, typeof(RectTransform));
        replacer._FailedMessageCanvas.SetActive(false);
        // Builds one ButtonHolder per ButtonType value, with only _Type set.
        replacer._ButtonInfo = Enum.GetValues(typeof(ButtonType)).Cast<ButtonType>().Select(type => new ButtonHolder { _Type = type }).ToArray();
        // PaymentsExperimentController exists only if AddServices created it. Each experiment is
        // paired with the inactive root made for it above.
        UnityEngine.Object.FindObjectOfType<PaymentsExperimentController>()._PaymentExperiments = new[]
        {
            new ExperimentHolder { _Experiment = Experiment.DROP_OFF, _ExperimentObject = survey },
            new ExperimentHolder { _Experiment = Experiment.PAYMENT_METHOD, _ExperimentObject = paymentMethod },
            new ExperimentHolder { _Experiment = Experiment.PAYMENT_BUTTON, _ExperimentObject = buyButton },
        };
        // GCMController finds the bridge on its own object.
        UnityEngine.Object.FindObjectOfType<UnityBridge>().gameObject.AddComponent<GCMController>();
        // Builds one notification per NotificationType, each with an empty card object named like
        // "XCard" under the inactive prefab holder, and priority and probability both 1.
        UnityEngine.Object.FindObjectOfType<NotificationHandler>()._NotificationOnGO = Enum.GetValues(typeof(NotificationType)).Cast<NotificationType>()
            .Select(type => new Notification { _Type = type, _NotificationPrefab = Make(type + "Card", prefabs), _Priority = 1, _Probablity = 1 }).ToArray();
        // The words list is a HUD child, so it shows and hides with the HUD.
        UnityEngine.Object.FindObjectOfType<MissionUIHandler>()._WordsList = Make("WordsList", hud, typeof(Text), typeof(Outline), typeof(Shadow));
        // The projectile template is made after the spawnable prefab array, so it is not in
        // SpawnableObjectHandler's list. Only ProjectileLauncher gets it.
        UnityEngine.Object.FindObjectOfType<ProjectileLauncher>()._ProjectileRef = Prefab(prefabs, SpawnableObjectType.LauncherProjectile).gameObject;
        (Game, Player, Prefabs, StartScreen, Hud, GameOverScreen) = (game, bheem, prefabs, startScreen, hud, gameOverScreen);
        // These run after the static scene fields are assigned, since those fields exist for the
        // parts laid out in these methods.
        BuildPickups();
        BuildStore();
        BuildDailyRewardsTutorialSettings();
        BuildAds();
        BuildSocial();
        BuildLobby();
        BuildAdda();
        BuildChallenge();
    }

    // The game's single services and screens, each on an object of its own name, when in the build.
    static readonly string[] Services =
    {
        "AppConfigManager", "CustomAnalytics", "WSAssistant", "BackButtonHandler", "GenericPopup", "ToastHandler", "GlobalScreenHolder",
        "AudioHandler", "TutorialModeManager", "DailyRewardsHandler", "StoreScreenController", "CoinBank", "Boostbank",
        "TouchPosition", "InternetConnectionHandler", "RankUpFinishPopUp", "RankUpPositionHelper", "FireWorks",
        "HeyZapHandler", "InterstitialHandler", "VectorADHandler", "AdWatchedSuccessController", "MysteryBoxUIHandler", "RewardPopUpUIHandler",
        "LCNotificationController", "GreedyGamesController", "FBHandler", "FBPopUpController", "FBInvitesHandler",
        "FBShareHandler", "LeaderBoardUIController", "BeatFriendController", "GooglePlayGamesController",
        "RateAppController", "SocialSharingManager", "ShareImageGenerator", "ShareImageGeneratorForRankUp", "MainBobbleScript",
        "BobbleHeadManager", "UnityBridge", "VersionUpdateManager", "PaymentsExperimentController", "GameOverEventsBuilder", "AmplitudeManager", "MultiplayerFTUEEventsBuilder", "SessionTimeReporter", "CBHAAppsFlyerHelper", "UserManager", "BranchInitializer", "VariousIDController",  "ProjectileLauncher",
    };

    /// <summary>
    /// Each name is looked up as a type in the assembly that holds GameManager. Names with no such
    /// type, or whose type is not a Component, are skipped. GetType needs the full type name, so a
    /// type inside a namespace is not found. Each found type gets its own object of that name under
    /// canvas, in list order.
    /// </summary>
    static void AddServices(GameObject canvas)
    {
        foreach (string name in Services)
        {
            // Returns null rather than throwing for an unknown name, which the check below relies
            // on.
            Type type = typeof(GameManager).Assembly.GetType(name);
            if (type != null && typeof(Component).IsAssignableFrom(type))
                Make(name, canvas, typeof(RectTransform)).AddComponent(type);
        }
    }

    /// <summary>
    /// Lists the names of active objects that look like screens. The name must match ScreenName
    /// anywhere, in any case, and must not start with "_", be "Canvas" or be a service name.
    /// Duplicates are removed and the rest sorted ordinally. For example, with the start screen up,
    /// "StartScreenCanvas" matches "Screen" and is listed, while "PlayButtonHolder" and
    /// "UIElements" are not. "GameOverScreen" would sort before "MissionsPanel".
    /// </summary>
    public static IEnumerable<string> ActiveScreens()
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>()
            .Where(t => t.gameObject.activeInHierarchy && !t.name.StartsWith("_") && t.name != "Canvas" && !Services.Contains(t.name) && ScreenName.IsMatch(t.name))
            .Select(t => t.name).Distinct().OrderBy(n => n, StringComparer.Ordinal);
    }
}
