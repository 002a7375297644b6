/*
 * Runs the player as a state machine. Each Update, once the GameManager is ready, the current
 * PlayerState moves the virtual position, up direction and velocity by ref, and it may return a
 * new state; Transition then exits the old state and enters the new one. The state objects are
 * static PlayerState slots built on first play from the sibling movement components, and each
 * repeat play calls ResetPlayer. Alongside the states the controller keeps timed and toggled
 * invulnerability, a valley-fall branch that skips the states and ends the game when its timer
 * runs out, and a collider box refreshed every frame. LateUpdate moves the Rigidbody2D to
 * _BasePosition plus the enemy offset and turns it to match the up direction.
 */
using UnityEngine;

[RequireComponent(typeof(BoostController))]
[RequireComponent(typeof(StumblesOnObstacles))]
[RequireComponent(typeof(MovesOnTerrain))]
[RequireComponent(typeof(FallsOnGround))]
[RequireComponent(typeof(FliesInAir))]
public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// ResetPlayer is called with this position on every repeat play.
    /// </summary>
    public Vector3 _InitialVirtualSpacePosition;
    /// <summary>
    /// These three vectors are passed by ref to the current state's Update and to the stumble
    /// setup, which change them in place; ResetPlayer and RevivePlayer set velocity back to
    /// (100,0,0) and up back to (0,1,0).
    /// </summary>
    public Vector3 _VirtualSpacePosition;
    public Vector3 _UprightDirection;
    public Vector3 _CurVelocity;
    // Invulnerability FX
    public GameObject _InvulnerabilityVFX;
    // Bheem sprite
    public SpriteRenderer _BheemSpriteRenderer;
    // The state the player should be in.
    PlayerState _State;
    // Important components that we will need.
    MovesOnTerrain _MovesOnTerrain;
    FliesInAir _FliesInAir;
    BoostController _BoostController;
    StumblesOnObstacles _StumblesOnObstacles;
    FallsOnGround _FallsOnGround;
    PlayerEnemySyncHelper _EnemyHelper;
    Rigidbody2D _rigidBodyRef;

    PlayerEffectsHandler _PlayerEffectsHandler;
    GameManager _GameManager;
    InputManager _InputManager;
    // The duration of time null gravity should be on after the player hits a county gravity effector.
    public float _EffectorGravityShortCircuitDuration;
    // The duration of invulnerability
    public float _InvulnerabilityDuration;
    /// <summary>
    /// Timed invulnerability counts down in Update and clears itself. Toggled invulnerability lasts
    /// until ToggleInvulnerability(false) or ResetInvulnerability. IsInvulnerable is true while
    /// either one holds.
    /// </summary>
    float _invulnerabilityTimeRemaining;
    bool _timedInvulnerability;
    bool _toggledInvulnerability;

    /// <summary>
    /// LateUpdate moves the rigidbody to this x,y plus _EnemyPositionOffset, so the on-screen
    /// position comes from here and not from _VirtualSpacePosition.
    /// </summary>
    public Vector3 _BasePosition;
    public Vector3 _EnemyPositionOffset;
    
    /// <summary>
    /// Stays -1 until the first play loads the stored count.
    /// </summary>
    public int _totalBackflipsSinceLastReport = -1;
    public bool IsOnGround()
    {
        return _State == PlayerState.ON_GROUND;
    }

    public bool IsInAir()
    {
        return _State == PlayerState.IN_AIR;
    }

    private void InitTotalBackflipsSinceLastReport()
    {
        _totalBackflipsSinceLastReport = ZPlayerPrefs.GetInt("PlayerController_TotalBackflipsSinceLastReport", 0, isNotEncrypted:true);
    }

    private void SetTotalBackflipsSinceLastReport(int v)
    {
		ZPlayerPrefs.SetInt("PlayerController_TotalBackflipsSinceLastReport", v);
        // Save writes the prefs to disk at once, so the running total is kept even if the app
        // quits before the next automatic save.
        PlayerPrefs.Save();
        _totalBackflipsSinceLastReport = v;
    }

    /// <summary>
    /// Transition calls this before the old state's Exit, so _FliesInAir still holds the backflip
    /// count of the flight that just ended. For example, landing after 3 backflips adds 3 to the
    /// stored total and fires the one-time double-backflip report.
    /// </summary>
    private void AnalyticsHookDuringTransition(PlayerState oState, PlayerState nState)
    {
        if (oState == PlayerState.IN_AIR && nState == PlayerState.ON_GROUND)
        {
            if (_FliesInAir._NumBackflips > 0)
            {
                SetTotalBackflipsSinceLastReport(_totalBackflipsSinceLastReport + _FliesInAir._NumBackflips);
            }
            if (_FliesInAir._NumBackflips >= 2)
                CBHAAnalyticsHandler.ReportOnce("PlayerController_DidReportDoubleBackflip", "GameplaySession:FirstDoubleBackflip", GameManager.GetSesstionNumber());

        }
        if (oState == PlayerState.IN_AIR && nState == PlayerState.STUMBLE)
        {
            if (_FliesInAir.CouldHaveJumped())
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Gameplay:DeathFromAir:CouldJump");
            }
            else
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Gameplay:DeathFromAir:CouldntJump");
            }
        }
    }

    /// <summary>
    /// The order is analytics, then Exit, then assign, then Enter, so the new state's Enter already
    /// sees _State pointing at itself.
    /// </summary>
    private void Transition(PlayerState fromState, PlayerState toState)
    {
        AnalyticsHookDuringTransition(fromState, toState);
        fromState.Exit();
        _State = toState;
        toState.Enter();
    }

    private void StopShortCircuitingGravityInAir()
    {
        _FliesInAir._ShortCircuitGravity = false;
    }

    /// <summary>
    /// Acts only from the ground. The gravity flags are set after Transition has run IN_AIR's
    /// Enter, so they are the values the in-air state reads on its next Update. Invoke clears the
    /// short circuit after _EffectorGravityShortCircuitDuration seconds.
    /// </summary>
    public void TransitionToInAirDueToEffector()
    {
        if (_State == PlayerState.ON_GROUND)
        {
            Transition(_State, PlayerState.IN_AIR);
            _FliesInAir._ShortCircuitGravity = true;
            _FliesInAir._DidTransitionWithoutJump = true;
            Invoke("StopShortCircuitingGravityInAir", _EffectorGravityShortCircuitDuration);
        }
    }

    public bool IsInvulnerable
    {
        get
        {
            return _timedInvulnerability || _toggledInvulnerability;
        }
    }
    /// <summary>
    /// A negative duration means "use _InvulnerabilityDuration". Durations add to the time left, so
    /// with 2s remaining a call of MakeInvulnerable(3) leaves 5s. After expiry Update resets the
    /// timer to 0, so a fresh call starts from 0.
    /// </summary>
    public void MakeInvulnerable(float forceDuration = -1.0f,MountType type = MountType.None)
    {
        _timedInvulnerability = true;
        _InvulnerabilityVFX.GetComponent<Invulnerability>().SetInvulnerabilityOn(type);
        if (forceDuration < 0)
        {
            forceDuration = _InvulnerabilityDuration;
        }
        _invulnerabilityTimeRemaining += forceDuration;
    }

    public void ToggleInvulnerability(bool toggle)
    {
        _toggledInvulnerability = toggle;
        if (toggle)
        {
            _InvulnerabilityVFX.GetComponent<Invulnerability>().SetInvulnerabilityOn(MountType.None);
        }
        else
        {
            _InvulnerabilityVFX.GetComponent<Invulnerability>().SetInvulnerabilityOff();
        }
    }

    public void ResetInvulnerability()
    {
        _timedInvulnerability = false;
        _toggledInvulnerability = false;
        _invulnerabilityTimeRemaining = 0.0f;
        _InvulnerabilityVFX.GetComponent<Invulnerability>().SetInvulnerabilityOff();
    }

    // Returns true if the transition occured. False otherwise. 
	public bool TransitionToStumbleOnHittingRock()
	{
        if (IsInvulnerable)
        {
            CBHAAnalyticsHandler.CurrentGS.ReportRockBroken();
            return false;
        }
       
        SoundManager.StopEffects();
        if (PlayerUtil.ThePlayerMountController().AttemptToDismount())
        {
            return false;
        }
        if (_State == PlayerState.ON_GROUND || _State == PlayerState.IN_AIR)
        {
            if (_State == PlayerState.IN_AIR)
            {
                PlayerAnimationController.StopJumpingRightNow();
            }
            PlayerAnimationController.StartStumbling();
			// The callback passed here lets the stumble logic tell the enemy helper that the fall
			// came from a rock.
			_StumblesOnObstacles.PrepForStumbleOnRockHit(
				ref _VirtualSpacePosition,
				ref _UprightDirection,
				ref _CurVelocity,
				() => _EnemyHelper.PlayerDidFallDueToRock());
            // The suffix is read before Transition replaces _State; afterwards it would always be
            // STUMBLE.
            string suffix = (_State == PlayerState.IN_AIR) ? "FromInAir" : "FromOnGround";
			Transition(_State, PlayerState.STUMBLE);
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Gameplay:HitRock:"+suffix, 1);
			return true;
        }
        return false;
    }

    /// <summary>
    /// The player's box, which ValleyScript checks its valley against. PlayerController refreshes
    /// its bounds every frame.
    /// </summary>
    public ColliderObject GetColliderObject()
    {
        // The box is built from the BoxCollider2D on the first call and reused after that.
        if (_ColliderObject == null)
        {
            _ColliderObject = new ColliderObject(GetComponent<BoxCollider2D>());
        }
        return _ColliderObject;
    }

    /// <summary>
    /// The player drops into the valley and the run ends once _ValleyFallDuration has passed.
    /// Only the first hit counts; the next can come after ResetValleyHitAction, a new run, or a
    /// revive that has left the valley behind.
    /// </summary>
    public void TransitionToFallingInValley(ValleyPointsInfo info)
    {
        if (_DidHitValley)
        {
            return;
        }
        _DidHitValley = true;
        _IsFallingInValley = true;
        _ValleyFallTimeRemaining = _ValleyFallDuration;
        // The fall cancels boost, the boost build-up effect and the trail before the fall
        // animation and sound start.
        _BoostController.KillBoost();
        _PlayerEffectsHandler.KillBoostBuildUp();
        _PlayerEffectsHandler.DisableTronTrail();
        PlayerAnimationController.StopJumpingRightNow();
        PlayerAnimationController.StartFallAnimation();
        SoundManager.StopEffects();
        SoundManager.PlayEffect(SoundEffects.FALL);
        // Only upward speed is cut, so the drop starts at once: a y of 40 becomes 0, while a y of
        // -20 stays -20.
        _CurVelocity.y = Mathf.Min(_CurVelocity.y, 0f);
    }

    public void ResetValleyHitAction()
    {
        _DidHitValley = false;
        _IsFallingInValley = false;
    }

    /// <summary>
    /// Velocity is updated before position. With gravity 150 and dT 0.02, y velocity falls by 3
    /// each frame. When the timer (1s by default) reaches zero the game ends; _DidHitValley stays
    /// true afterwards.
    /// </summary>
    private void FallInValley(float dT)
    {
        _CurVelocity += _ValleyFallGravity * dT * Vector3.down;
        _VirtualSpacePosition += dT * _CurVelocity;
        _ValleyFallTimeRemaining -= dT;
        if (_ValleyFallTimeRemaining <= 0.0f)
        {
            _IsFallingInValley = false;
            _GameManager.GameOver();
            PauseLayer.DisablePause();
        }
    }

    /// <summary>
    /// The revive invulnerability is added to whatever time is still left.
    /// </summary>
    public void ResumeFromFallen()
    {
        _FallsOnGround.SetCanResume();
        MakeInvulnerable(InvulnerabilityDurationForRevive);
    }

    /// <summary>
    /// FLICKERING_REVIVE blocks boosting but, unlike CanPlayerBeMounted, still allows mounting.
    /// </summary>
    public bool CanPlayerBeBoosted()
    {
        if (_State == PlayerState.DID_FALL ||
            _State == PlayerState.STUMBLE  ||
            _State == PlayerState.FLICKERING_REVIVE)
        {
            return false;
        }
        return true;
    }

    public bool CanPlayerBeMounted()
    {
        if (_State == PlayerState.DID_FALL ||
            _State == PlayerState.STUMBLE)
        {
            return false;
        }
        return true;
    }

    public bool HasPlayerStumbledOrFallen()
    {
        if (_State == PlayerState.DID_FALL ||
            _State == PlayerState.STUMBLE)
        {
            return true;
        }
        return false;
    }

    public void ResetOffset(Vector3 off)
    {
        _BasePosition = off;
    }

    /// <summary>
    /// The rigidbody is fetched right away; every other reference and the five shared state objects
    /// wait for the first play. On that first play, a backflip callback stored earlier by
    /// OnBackFlipCompleteCallback is handed to the new IN_AIR state.
    /// </summary>
    private void Awake()
    {
        _rigidBodyRef = GetComponent<Rigidbody2D>();
        PlayLoop.OnFirstPlay(() =>
        {
            _MovesOnTerrain = GetComponent<MovesOnTerrain>();
            _FliesInAir = GetComponent<FliesInAir>();
            _BoostController = GetComponent<BoostController>();
            _StumblesOnObstacles = GetComponent<StumblesOnObstacles>();
            _FallsOnGround = GetComponent<FallsOnGround>();
            _EnemyHelper = GetComponent<PlayerEnemySyncHelper>();
            _GameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
            _InputManager = GameObject.Find("InputManager").GetComponent<InputManager>();
            _PlayerEffectsHandler = GetComponent<PlayerEffectsHandler>();

            // These are static slots, so the states are shared and are replaced each time any
            // controller runs this first-play setup.
            PlayerState.ON_GROUND         = new OnGround(_InputManager, _MovesOnTerrain, _PlayerEffectsHandler, _GameManager, _FliesInAir);
			PlayerState.IN_AIR			  = new InAir(_InputManager, _FliesInAir, _BoostController, _StumblesOnObstacles,_EnemyHelper,_PlayerEffectsHandler);
            PlayerState.STUMBLE           = new Stumble(_StumblesOnObstacles,_BoostController, _PlayerEffectsHandler);
            PlayerState.DID_FALL          = new DidFall(_FallsOnGround, _PlayerEffectsHandler);
            PlayerState.FLICKERING_REVIVE = new FlickeringRevive(this, _PlayerEffectsHandler);
            if (_OnBackFlipComplete != null)
            {
                ((InAir)PlayerState.IN_AIR).SetOnBackFlipComplete(_OnBackFlipComplete);
            }
            InitTotalBackflipsSinceLastReport();
        });
        PlayLoop.OnRepeatPlay(() =>
        {
            ResetPlayer(_InitialVirtualSpacePosition);
        });
    }

    /// <summary>
    /// Sets _State directly and calls only Enter. The previous state gets no Exit and no analytics
    /// hook. Valley flags and all invulnerability are cleared.
    /// </summary>
    public void ResetPlayer(Vector3 virtualPos)
    {
        ResetValleyHitAction();
        _CurVelocity.Set(100, 0, 0);
        _UprightDirection.Set(0, 1, 0);
        _EnemyPositionOffset.Set(0, 0, 0);
        _VirtualSpacePosition = virtualPos;
        transform.up = Vector3.up;
        _State = PlayerState.ON_GROUND;
        _State.Enter();
        ResetInvulnerability();
    }

    public void ResetPlayerOrientationAfterFall()
    {
        _StumblesOnObstacles.RestorePlayerRotationAfterStumble();
    }

    public void OnBackFlipCompleteCallback(System.Action callback)
    {
        // A caller's Start can come before the first play builds the in-air state; it gets the
        // callback then.
        _OnBackFlipComplete = callback;
        if (PlayerState.IN_AIR != null)
        {
            ((InAir)PlayerState.IN_AIR).SetOnBackFlipComplete(callback);
        }
    }

    private void Start()
    {

    }

    /// <summary>
    /// The GS-open report fires once, on the first Update, even before the game is ready.
    /// </summary>
    private void Update()
    {
        if (!_DidReportGSOpenToGA)
        {
            _DidReportGSOpenToGA = true;
            CBHAAnalyticsHandler.GSOpenTime();
        }

        // _GameManager comes with the first play, which waits for the level data.
        if (_GameManager == null || !_GameManager.IsReadyToPlay())
        {
            return;
        }
        GetColliderObject().UpdateBounds();
        // While falling into a valley this branch returns early, so the states and the
        // invulnerability countdown pause until the fall ends.
        if (_IsFallingInValley)
        {
            FallInValley(GameManager.SmoothDeltaTime);
            return;
        }
        // After a revive the next valley counts again once this one is behind the player.
        if (_DidHitValley && !GameTerrainHandler.GetReference().IsPosInValleyPosition(_VirtualSpacePosition))
        {
            _DidHitValley = false;
        }
        
        // Movement uses SmoothDeltaTime, while the invulnerability timer below uses DeltaTime.
        PlayerState newState = _State.Update(GameManager.SmoothDeltaTime,ref _VirtualSpacePosition, ref _UprightDirection, ref _CurVelocity);
        if (newState != _State)
        {
            Transition(_State, newState);
        }
        if (_timedInvulnerability)
        {
            _invulnerabilityTimeRemaining -= GameManager.DeltaTime;
            if (_invulnerabilityTimeRemaining <= 0.0f)
            {
                _InvulnerabilityVFX.GetComponent<Invulnerability>().SetInvulnerabilityOff();
                _invulnerabilityTimeRemaining = 0.0f;
                _timedInvulnerability = false;
            }
        }
    }

    /// <summary>
    /// Resets the up direction to world up, but only while in the air.
    /// </summary>
    public void CorrectPlayerForInAirMount()
    {
         if (IsInAir())
        {
            _UprightDirection.Set(0, 1, 0);
            transform.up = Vector3.up;
        }
    }
    /// <summary>
    /// LateUpdate runs after every Update. In DID_FALL the sprite is snapped first; then the
    /// rigidbody gets the new position and the rotation given by DirectedAngleFromUp of the up
    /// direction.
    /// </summary>
    private void LateUpdate()
    {
        if (_State == PlayerState.DID_FALL)
        {
            _FallsOnGround.SnapBheemToHidimbak();
        }
        _rigidBodyRef.MovePosition(new Vector2(_BasePosition.x+_EnemyPositionOffset.x, _BasePosition.y+_EnemyPositionOffset.y));
        _rigidBodyRef.MoveRotation(_UprightDirection.DirectedAngleFromUp());
    }

    /// <summary>
    /// Unlike ResetPlayer, this keeps the current position and valley flags, resets the character,
    /// and adds the default invulnerability duration rather than clearing invulnerability.
    /// </summary>
    public void RevivePlayer()
    {
        _CurVelocity.Set(100, 0, 0);
        _UprightDirection.Set(0, 1, 0);
        _EnemyPositionOffset.Set(0, 0, 0);
        transform.up = Vector3.up;
        GetComponent<CharacterSwitcher>().ResetPuppetToolCharacter();
        _State = PlayerState.ON_GROUND;
        _State.Enter();
        MakeInvulnerable();
    }

    public void FreezePlayerPositionForBackflipTutorial()
    {
        _FliesInAir._IsPositionFrozenForBackflipTutorial = true;
    }

    public void UnfreezePlayerPositionForBackflipTutorial()
    {
        _FliesInAir._IsPositionFrozenForBackflipTutorial = false;
    }

    public BoostController GetBoostController()
    {
        return _BoostController;
    }

    public float InvulnerabilityDuration
    {
        get { return _InvulnerabilityDuration; }
        set { _InvulnerabilityDuration = value; }
    }

    public float _CharacterPauseInterval;
    public float _FlickerDelay;
    public float _InvulnerabilityDurationForRevive;

    /// <summary>
    /// Guards the one-time GS-open report for the lifetime of this component.
    /// </summary>
    private bool _DidReportGSOpenToGA;
    private System.Action _OnBackFlipComplete;

    // Valley death: the fall's pull and how long it lasts before the run ends.
    public float _ValleyFallGravity = 150.0f;
    public float _ValleyFallDuration = 1.0f;
    /// <summary>
    /// _DidHitValley lets only one valley hit start a fall; _IsFallingInValley switches Update to
    /// the fall branch; _ValleyFallTimeRemaining counts that fall down.
    /// </summary>
    ColliderObject _ColliderObject;
    bool _DidHitValley;
    bool _IsFallingInValley;
    float _ValleyFallTimeRemaining;

    public float InvulnerabilityDurationForRevive
    {
        get { return _InvulnerabilityDurationForRevive; }
        set { _InvulnerabilityDurationForRevive = value; }
    }
}
