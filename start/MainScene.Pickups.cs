// The part of the main scene for laddoos, letters, ranks, mounts, boosts.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class MainScene
{
    static readonly MountType[] PickupMounts = Enum.GetValues(typeof(MountType)).Cast<MountType>().Where(m => m != MountType.None).ToArray();
    static readonly MountUpgradeType[] PickupMountUpgrades = { MountUpgradeType.Magnet, MountUpgradeType.Magnet_Shield, MountUpgradeType.Shield };

    static void BuildPickups()
    {
        // The wallet and the laddoos on the path.
        LaddooController laddoos = Game.GetComponent<LaddooController>();
        laddoos._InitialLaddoosToNewUser = 100;
        laddoos._LaddooForThali = 10;
        laddoos._TimeLimitForLadooStreak = 2;
        laddoos._LaddoosForStreak = 5;
        laddoos._Player = Player;
        // Transform.Find returns null when Prefabs has no child named "Laddoo5", and then reading
        // .gameObject throws, so the prefab holder must already contain it.
        GameObject laddoo = Prefabs.transform.Find("Laddoo5").gameObject;
        laddoo.GetComponent<CircleCollider2D>().radius = 2;
        // The burst is a prefab asset, not a scene object: the collection's pool of it outlives the scene.
        GameObject burst = Resources.Load<GameObject>("LaddooBurst");
        // Resources.Load hands back the same asset object on every call. The SpriteRenderer and
        // Animator are therefore added only while the Animator is missing, so a second build of
        // the scene does not try to add them again.
        if (burst.GetComponent<Animator>() == null)
        {
            burst.AddComponent<SpriteRenderer>();
            burst.AddComponent<Animator>();
        }
        // The collection gets the loaded asset itself, not a copy placed in the scene.
        laddoo.GetComponent<LaddooCollection>()._burstObjectRef = burst;
        Make("TotalLaddoosText", StartScreen, typeof(Text), typeof(LaddooCountToTextController));

        // Letters, missions and ranks.
        RankAndMissionsHandler ranks = Game.GetComponent<RankAndMissionsHandler>();
        ranks._FirstLetterInterval = 200;
        ranks._NextLetterInterval = 400;
        ranks._MissedLetterInterval = 300;
        ranks._LetterDiffCutoff = new Vector2(30, 10);
        // The word prefab is taken from the Word child of Prefabs. It must exist there, or
        // GetComponent runs on null and throws.
        ranks._SpawnableWordPrefab = Prefabs.transform.Find("Word").GetComponent<SpawnableObject>();
        MissionUIHandler missionUI = Game.GetComponent<MissionUIHandler>();
        missionUI._MissionPanel = Hud.transform.Find("MissionsPanel").gameObject;
        // Passing false keeps the words list's local position, rotation and scale as they were,
        // rather than its world placement, once it moves under the missions panel.
        missionUI._WordsList.transform.SetParent(missionUI._MissionPanel.transform, false);
        missionUI._MissionWordText = Make("MissionWordText", missionUI._MissionPanel).AddComponent<Text>();
        missionUI._currentRankText = Make("CurrentRankText", missionUI._MissionPanel).AddComponent<Text>();
        missionUI._CurrentRankTextBox = Make("CurrentRankTextBox", missionUI._MissionPanel).AddComponent<Text>();
        missionUI._CurrentRankString = "RANK";
        missionUI._BeforeCollecting = Color.white;
        missionUI._AfterCollecting = Color.yellow;
        // While paused, collected words are drawn in an orange-yellow at 60% opacity, and
        // uncollected ones in white at 60%.
        missionUI._OnPauseWords = new Color(1, 0.8f, 0, 0.6f);
        missionUI._OnPauseWordsNotCollected = new Color(1, 1, 1, 0.6f);
        missionUI._OnPauseOutline = Color.black;
        missionUI._MinScale = 1;
        // Words scale between 1 and 1.3, and 0.2 seconds pass before one scales back down.
        missionUI._MaxScale = 1.3f;
        missionUI._TimeBeforeScaleDown = 0.2f;

        GameObject successPanel = Make("MissionSuccessPanel", Canvas, typeof(RectTransform));
        // The success panel starts hidden.
        successPanel.SetActive(false);
        MissionSuccess success = Game.GetComponent<MissionSuccess>();
        success.timerDuration = 3;
        success.levelCompleteSentences = new[] { "Well done!", "Word complete!", "Shabash!", "Great going!", "Superb!", "You did it!" };
        success._Panel = successPanel;
        // The same panel serves as both _Panel and _MissionSuccess.
        success._MissionSuccess = successPanel;
        success._UIElements = Hud;
        success._OverlayPanel = Make("MissionSuccessOverlayPanel", Canvas, typeof(Image));
        success._OverlayPanel.SetActive(false);
        success._Text = Make("MissionSuccessText", successPanel, typeof(Text));
        success._CountDownText = Make("MissionSuccessCountDown", successPanel).AddComponent<Text>();
        MakeButton("MissionSuccessOkButton", successPanel, () => success.Close());
        // One confetti template under Prefabs is shared by both sides.
        GameObject confettiPiece = Make("ConfettiPiece", Prefabs, typeof(Image));
        foreach (string side in new[] { "_ConfettiLeft", "_ConfettiRight" })
        {
            // Each side string is the name of a private field on MissionSuccess. Substring(1)
            // drops the leading underscore to name the object, so "_ConfettiLeft" gives
            // "ConfettiLeft".
            ConfettiEffect confetti = Make(side.Substring(1), successPanel).AddComponent<ConfettiEffect>();
            SetPickupsSerialized(confetti, "_Templates", new[] { confettiPiece });
            SetPickupsSerialized(confetti, "_Colors", new[] { Color.red, Color.yellow, Color.green, Color.magenta });
            // The side's field on MissionSuccess is set to the new effect. The string must match
            // that field's name exactly, or the reflection lookup finds nothing and the call
            // throws.
            SetPickupsSerialized(success, side, confetti);
        }

        RankUpScene rankUp = Game.GetComponent<RankUpScene>();
        GameObject rankUpScreen = Make("RankUpScreen", Canvas, typeof(RectTransform));
        // The rank-up screen waits hidden until RankUpScene shows it.
        rankUpScreen.SetActive(false);
        rankUp._RankUpScene = rankUpScreen;
        Make("UnlockedCharacters", rankUpScreen);
        rankUp._GameOverScreen = GameOverScreen;
        rankUp._UIElements = Hud;
        rankUp._TimeForAnimation = 0.75f;
        rankUp._Word = Make("RankUpWord", rankUpScreen).AddComponent<Text>();
        rankUp._Rank = Make("RankUpRank", rankUpScreen).AddComponent<Text>();
        rankUp._UnlockRankUp = Make("UnlockRankUp", rankUpScreen);
        rankUp._UnlockRankUp.SetActive(false);
        rankUp._UnlockedSprite = Make("UnlockedSprite", rankUp._UnlockRankUp).AddComponent<Image>();
        rankUp._AnimatedPuppet = Make("AnimatedPuppet", rankUpScreen);
        rankUp._NextButton = MakeButton("RankUpNextButton", rankUpScreen, () => rankUp.ShopShoppingScreen());
        // Both Next and Get This lead to ShopShoppingScreen.
        rankUp._GetThis = MakeButton("RankUpGetThisButton", rankUpScreen, () => rankUp.ShopShoppingScreen());
        rankUp._Share = MakeButton("RankUpShareButton", rankUpScreen, () => rankUp.ShareImageForRankUp());

        // A RankUpFinishPopUp must already be in the scene. Otherwise FindObjectOfType returns
        // null and the next line throws.
        RankUpFinishPopUp finish = UnityEngine.Object.FindObjectOfType<RankUpFinishPopUp>();
        finish._RankUpFinishPopUp = Make("RankUpFinishPanel", finish.gameObject, typeof(RectTransform));
        finish._RankUpFinishPopUp.SetActive(false);
        MakeButton("RankUpFinishCloseButton", finish._RankUpFinishPopUp, () => finish.ClosePopUp());

        // The reset of progress for laddoos, from the title screen.
        ResetPopUp reset = Make("Reset", Canvas, typeof(RectTransform)).AddComponent<ResetPopUp>();
        reset._ResetPopUp = Make("ResetPopUp", reset.gameObject, typeof(RectTransform));
        reset._ResetPopUp.SetActive(false);
        reset._TitleText = Make("ResetTitle", reset._ResetPopUp).AddComponent<Text>();
        reset._BodyText = Make("ResetBody", reset._ResetPopUp).AddComponent<Text>();
        reset._TitleTextString = "Start again?";
        reset._BodyTextString = "Your rank and missions start over, and you get {0} laddoos.";
        MakeButton("ResetProgressButton", StartScreen, () => reset.SetResetPopUp());
        MakeButton("ResetConfirmButton", reset._ResetPopUp, () => reset.ResetAndGiveReward());
        // Close first hides the popup and then calls GetThingsBack, in that order.
        MakeButton("ResetCloseButton", reset._ResetPopUp, () => { reset.CloseResetPopUp(); reset.GetThingsBack(); });

        // Mounts are built here, between the reset popup and the boosts. They rely on Player and
        // Prefabs being set already.
        BuildPickupMounts();

        // Boosts: the distance levels, and the boost tuning put back with the movers' defaults.
        BoostController boost = Player.GetComponent<BoostController>();
        boost._BoostAnimSprite = Make("BoostAnimSprite", Player, typeof(SpriteRenderer));
        boost._BoostAnimSprite.SetActive(false);
        // The levels are listed by rising distance: 1.1 from 1000, 1.2 from 2500, and 1.3 from
        // 5000.
        Player.GetComponent<PlayerParamsBooster>()._levels = new[]
        {
            new ParamBoostLevel { _Distance = 1000, _Multiplier = 1.1f },
            new ParamBoostLevel { _Distance = 2500, _Multiplier = 1.2f },
            new ParamBoostLevel { _Distance = 5000, _Multiplier = 1.3f },
        };
        // This snapshots every public float field of BoostController with the value it holds at
        // build time. Each entry is a tuple of the field and its value; the value is the unnamed
        // second element, Item2.
        var boostDefaults = typeof(BoostController).GetFields().Where(f => f.FieldType == typeof(float)).Select(f => (f, f.GetValue(boost))).ToList();
        // Whenever _DefaultValues fires, each saved value is written back. For example, a field
        // that was 1.5 at build time and was later raised to 2 returns to 1.5. Values set after
        // the snapshot are not part of it.
        Player.GetComponent<PlayerParamsSwitcher>()._DefaultValues.AddListener(() => boostDefaults.ForEach(d => d.f.SetValue(boost, d.Item2)));

        // Projectile mode: the markers on the path bring the launcher in and send it away.
        foreach (string marker in new[] { "StartProjectileMode", "EndProjectileMode" })
            Prefabs.transform.Find(marker).gameObject.AddComponent<ProjectileModeSwitcher>();
        // The projectile, camera and muzzle below all hang off the launcher found in the scene. A
        // missing launcher makes this null, and the next line throws.
        ProjectileLauncher launcher = UnityEngine.Object.FindObjectOfType<ProjectileLauncher>();
        Make("LauncherProjectile", launcher._ProjectileRef).AddComponent<LauncherProjectileObject>();
        launcher._GameCamera = UnityEngine.Object.FindObjectOfType<Camera>();
        launcher._MuzzleRef = Make("Muzzle", launcher.gameObject).transform;
        launcher._AnimatorRef = launcher.gameObject.AddComponent<Animator>();
        launcher._ProjectileTargetType = SpawnableObjectType.LauncherTarget;
        // The launcher's speed depends on rank: an x speed of -5 up to rank 5, then -10 up to rank
        // 20.
        launcher._Levels = new[] { new ShooterDifficultyLevel { _ValidTillRank = 5, _XSpeed = -5 }, new ShooterDifficultyLevel { _ValidTillRank = 20, _XSpeed = -10 } };
        // The level objects come after the launcher setup, because the projectile prefab they
        // register is the launcher's _ProjectileRef.
        BuildLevelObjects(launcher);
    }

    // What the level data places besides laddoos, rocks and letters: laddoo thaalis, fire, valleys,
    // milestones and the launcher's targets, which its projectiles turn into fire.
    static void BuildLevelObjects(ProjectileLauncher launcher)
    {
        // The shot flies from the muzzle, off the slope, and comes down 40 a second onto its target.
        launcher._Gravity = 40;
        // The launcher's own projectile object is added to the spawnable prefabs further down.
        SpawnableObject projectile = launcher._ProjectileRef.GetComponent<SpawnableObject>();
        // The projectile is left unsnapped so it can leave the slope in flight.
        projectile._SnapToTerrain = false;
        // Milestones are listed in rising order of distance.
        Game.GetComponent<GameTerrainHandler>()._Milestones = new[] { 500, 1000, 2000, 3000, 5000 };
        // The words that announce a milestone and a thaali.
        Game.GetComponent<TextPrompts>()._Prompts = new[]
        {
            new TextPromptTypes { _MessageType = TextMessageType.Milestone, _Messges = new[] { "Milestone!" } },
            new TextPromptTypes { _MessageType = TextMessageType.Laddoo_Thali, _Messges = new[] { "Laddoo thaali!" } },
        };
        SpawnableObject milestone = Prefab(Prefabs, SpawnableObjectType.Milestone, typeof(BoxCollider2D));
        milestone.gameObject.AddComponent<Milestone>()._DistTextRef = Make("Distance", milestone.gameObject).AddComponent<TextMesh>();
        // The boost gate is a trigger 2 wide and 60 tall, set on the milestone.
        BoxCollider2D boostGate = Make("BoostGate", milestone.gameObject, typeof(BoostTriggerForMilestone)).AddComponent<BoxCollider2D>();
        boostGate.isTrigger = true;
        boostGate.size = new Vector2(2, 60);
        // The two fires are made once. They are registered as prefabs and also passed to the
        // launcher targets, so each target's _MorphObjectType names a prefab in the same list.
        SpawnableObject fire = Fire(SpawnableObjectType.Launcher_fire1, true);
        SpawnableObject floatingFire = Fire(SpawnableObjectType.Float_Launcher_fire_1, false);
        // The handler's array is replaced by its old entries followed by these. Order matters only
        // in that the fires are built before the targets read from them.
        Game.GetComponent<SpawnableObjectHandler>()._SpawnableObjectPrefabs = Game.GetComponent<SpawnableObjectHandler>()._SpawnableObjectPrefabs.Concat(new[]
        {
            projectile, milestone, fire, floatingFire,
            Prefab(Prefabs, SpawnableObjectType.MilestonePosAnchor),
            Fire(SpawnableObjectType.PlatformFire, true),
            Thaali(SpawnableObjectType.LaddooThaali, true),
            Thaali(SpawnableObjectType.Float_LaddooThaali, false),
            LauncherTarget(SpawnableObjectType.LauncherTarget, fire),
            LauncherTarget(SpawnableObjectType.Float_LauncherTarget, floatingFire),
            Valley(SpawnableObjectType.ValleyObject, 20),
            Valley(SpawnableObjectType.ValleyObjectLarge, 40),
        }).ToArray();
    }

    // Fire burns like a rock: the player stumbles on it unless he jumps it.
    static SpawnableObject Fire(SpawnableObjectType type, bool onGround)
    {
        SpawnableObject fire = Prefab(Prefabs, type);
        // A ground fire snaps to the terrain; a floating one keeps its height.
        fire._SnapToTerrain = onGround;
        // Each fire's Flames child is a 6 by 6 trigger carrying a sprite and HitsRocksAndDies.
        BoxCollider2D flames = Make("Flames", fire.gameObject, typeof(SpriteRenderer)).AddComponent<BoxCollider2D>();
        flames.isTrigger = true;
        flames.size = new Vector2(6, 6);
        flames.gameObject.AddComponent<HitsRocksAndDies>();
        return fire;
    }

    static SpawnableObject Thaali(SpawnableObjectType type, bool onGround)
    {
        SpawnableObject thaali = Prefab(Prefabs, type);
        thaali._SnapToTerrain = onGround;
        // The thaali's plate is a trigger circle of radius 3.
        CircleCollider2D plate = Make("Plate", thaali.gameObject, typeof(SpriteRenderer)).AddComponent<CircleCollider2D>();
        plate.isTrigger = true;
        plate.radius = 3;
        // Its Shine child is the transform ThaliCollection turns.
        plate.gameObject.AddComponent<ThaliCollection>()._RotationVFX = Make("Shine", plate.gameObject).transform;
        return thaali;
    }

    // A mark the launcher aims at, on the slope or in the air; its shot turns it into that fire.
    static SpawnableObject LauncherTarget(SpawnableObjectType type, SpawnableObject morph)
    {
        SpawnableObject target = Prefab(Prefabs, type, typeof(SpriteRenderer));
        // The target copies its fire's snapping. LauncherTarget pairs with the ground fire and
        // snaps to the terrain; Float_LauncherTarget pairs with the floating fire and does not.
        target._SnapToTerrain = morph._SnapToTerrain;
        target.gameObject.AddComponent<LauncherObjectTarget>()._MorphObjectType = morph._Type;
        return target;
    }

    // A gap in the slope as wide as the terrain handler takes the valley to be; running into it is a fall.
    static SpawnableObject Valley(SpawnableObjectType type, float width)
    {
        SpawnableObject valley = Prefab(Prefabs, type);
        // Make adds the collider along with the sprite, so GetComponent fetches it.
        BoxCollider2D gap = Make("Gap", valley.gameObject, typeof(SpriteRenderer), typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
        // The gap's collider is 8 tall and as wide as the width passed in: 20 for ValleyObject and
        // 40 for ValleyObjectLarge.
        gap.size = new Vector2(width, 8);
        gap.gameObject.AddComponent<ValleyScript>();
        return valley;
    }

    static void BuildPickupMounts()
    {
        // A MountsHandler must already be in the scene.
        MountsHandler mounts = UnityEngine.Object.FindObjectOfType<MountsHandler>();
        mounts._FirstSpawnTime = 2;
        mounts._CollectedSpawnTime = 20;
        mounts._MissedSpawnTime = 10;
        mounts._DimountSpawnTime = 15;
        mounts._ReviveSpawnTime = 5;
        mounts._TrialModeSpawnTime = 1;
        mounts._SpawnDistanceFromPlayer = 40;
        // Here i is the mount's place in PickupMounts, and level is the upgrade's place after
        // None: 0 for None, then 1 to 3 for Magnet, Magnet_Shield and Shield. Cost is
        // 500*(i+1)+250*level and the unlock rank is i+level. For example, the second mount with
        // Magnet_Shield costs 500*2+250*2 = 1500 and unlocks at rank 3. The empty string makes
        // type + "" + upgrade a string concatenation of the two enum names.
        mounts._MountConfig = PickupMounts.Select((type, i) => new MountConfigInfo
        {
            _Type = type,
            _MountName = type.ToString(),
            _MountAttribute = "Rides over one rock",
            _MountAnimatorForStore = Make(type + "StoreAnimation", Prefabs, typeof(Animator)),
            _MaxScale = 10,
            _Upgrades = new[] { MountUpgradeType.None }.Concat(PickupMountUpgrades).Select((upgrade, level) => new UpgradeInfo
            {
                _UpgradeType = upgrade,
                _UpgradeTitle = upgrade.ToString(),
                _UpgradeAttribute = upgrade == MountUpgradeType.None ? "Rides over one rock" : "With " + upgrade,
                _MountName = upgrade == MountUpgradeType.None ? type.ToString() : type + " with " + upgrade,
                _Cost = 500 * (i + 1) + 250 * level,
                _UnlockAtRank = i + level,
                _MaxScale = 10,
                _PowerUp = Make(type + "" + upgrade + "PowerUp", Prefabs),
            }).ToArray(),
        }).ToArray();

        // One rig a mount on the player, off until mounted; its collider only gives the mounted player's shape.
        PlayerMountController rider = Player.GetComponent<PlayerMountController>();
        rider._MagnetVfxObject = Make("MagnetVfx", Player);
        // The magnet effect stays off until needed.
        rider._MagnetVfxObject.SetActive(false);
        // One rig is built for each mount, in the same PickupMounts order as the config above.
        rider._MountTypes = PickupMounts.Select(type =>
        {
            GameObject rig = Make(type + "Mount", Player);
            BoxCollider2D shape = rig.AddComponent<BoxCollider2D>();
            shape.size = new Vector2(12, 10);
            // The offset of 5, half the height of 10, puts the shape's bottom on the rig's origin,
            // so it spans 0 to 10 upward.
            shape.offset = new Vector2(0, 5);
            // The shape starts disabled.
            shape.enabled = false;
            MountReferenceController controller = rig.AddComponent<MountReferenceController>();
            controller._MountPuppetAnimator = Make("Puppet", rig).AddComponent<Animator>();
            controller._SaddleSprite = Make("Saddle", rig).AddComponent<SpriteRenderer>();
            // The mounted player sits up on the saddle.
            controller._PivotPoint = Make("Pivot", rig).transform;
            controller._PivotPoint.localPosition = new Vector3(0, 4, 0);
            // Every upgrade except None gets one holder object under the rig.
            controller._UpgradeInfo = PickupMountUpgrades.Select(upgrade => new UpgradeSpriteInfo { _Type = upgrade, _Holder = new[] { Make(upgrade + "Holder", rig) } }).ToArray();
            // The rig stays inactive until the player mounts.
            rig.SetActive(false);
            return new MountTypeInfo { _Type = type, _Controller = controller };
        }).ToArray();

        // The Mount_Pickup prefab must exist and have a BoxCollider2D, whose size becomes 8 by 8.
        Prefabs.transform.Find("Mount_Pickup").GetComponent<BoxCollider2D>().size = new Vector2(8, 8);
    }

    // A private [SerializeField] field, as the editor sets it.
    static void SetPickupsSerialized(object target, string field, object value)
    {
        // Instance | NonPublic finds only non-public instance fields declared on the target's own
        // type, not private ones of its base classes. A wrong name leaves GetField null, so the
        // call throws; a value the field's type cannot take makes SetValue throw.
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }
}
