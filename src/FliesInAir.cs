/*
 * Steps the player's airborne motion each frame: gravity, drag, speed clamps, backflip rotation,
 * floating and double jumps. Position, up direction and velocity belong to the caller and are
 * updated through ref parameters. BackflipOrFly or FloatOrFly picks a mode, and that mode's
 * integrator ends in RaycastToTerrain, which sweeps the step against the GameTerrainHandler found
 * in Start. On a hit, LandOrFall compares the landing angle with the safe ranges and invokes
 * either the land or the fall delegate. Double-jump state is armed by ResetForDoubleJump or
 * ForceInAirDoubleJump and advanced by DoubleJump, which measures elapsed time from the last
 * SetJumpTime call.
 */
using UnityEngine;
using System.Collections.Generic;

public class FliesInAir : MonoBehaviour
{
  public delegate void WillFall(float dT, ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV, Vector3 hitPos, Vector3 hitNorm);
  public delegate void WillLand(float dT, ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV, Vector3 hitPos, Vector3 hitNorm);

  static float _TutorialModeDelta = 0F;
  static bool _useTutorialModeDelta = false;
  /// <summary>
  /// Only a positive value turns the override on, and zero or negative turns it off; for example,
  /// 0.02 makes FloatOrFly step by 0.02 times GameManager.TimeScale instead of the caller's dT.
  /// </summary>
  public static float TutorialModeDelta
  {
    set { _TutorialModeDelta = value; _useTutorialModeDelta = false; if (_TutorialModeDelta > 0F) { _useTutorialModeDelta = true; } }
  }

  GameTerrainHandler _Helper;
  /// <summary>
  /// Child transform whose local position is the pivot that RotateUpDirAround turns the body around
  /// during rotation.
  /// </summary>
  Transform _RotateArountPt;
  BoostController _BoostController;

  public float _AirGravity;
  public float _MinDownwardSpeedForAirDrag;
  public float _AirDrag;
  public float _MinInAirForwardSpeed;
  public float _MaxInAirDownwardSpeed;
  public float _WheelieSafeLandingRange;
  public float _StoppieSafeLandingRange;
  public float _StoppieRejumpRange;
  public float _FormDragQ1;
  public float _FormDragQ2;
  public float _FormDragQ3;
  public float _FormDragQ4;
  // tracking time between jump and doublejump
  System.DateTime _JumpStart;
  /// <summary>
  /// Elapsed seconds, rounded to two decimals, from SetJumpTime to each final double jump; adding
  /// stops once Count exceeds 30, so it holds at most 31 entries.
  /// </summary>
  List<float> _AllTimeDiff;


  /// <summary>
  /// Invoked by LandOrFall with no null check, so both delegates need a subscriber before any air
  /// step can reach terrain.
  /// </summary>
  public WillLand _WillLandListeners;
  public WillLand _WillFallListeners;



  /// <summary>
  /// _BackwardAirDragDelayRemaining starts at 0 and Update only decrements it while positive, so
  /// until ResetBackwardAirDragDelay is called the strict "&lt; 0" checks keep choosing the
  /// during-delay drag.
  /// </summary>
  public float _BackflipStartAngle;  public int _NumBackflips;  public float _BackwardAirDrag;  public float _BackwardAirDragDelay;  public float _BackwardAirDragDuringDelay;  private float _BackwardAirDragDelayRemaining;  public float _MinBackflipDPS;  public float _MaxBackflipDPS;  public float _BackflipDPSDelta;  public float _BackflipUpwardAirDrag;  public float _BackflipBackwardAirDrag;  public float _BackflipMinInAirForwardSpeed;
  public float _BackflipDelay;
  public float _BackflipParamDelay;
  /// <summary>
  /// Starts at 0, so the first held backflip ramps immediately; only a release in SetCurBF reloads
  /// it to _BackflipDelay.
  /// </summary>
  private float _BackflipDelayRemaining;
  /// <summary>
  /// Also starts at 0, so backflip physics apply at once until a zero rotation rate reloads it to
  /// _BackflipParamDelay.
  /// </summary>
  private float _BackflipParamDelayRemaining;
  [HideInInspector]
  public bool _IsPositionFrozenForBackflipTutorial;

  bool _IsFloating;
  /// <summary>
  /// When set, FlyInAir, ReallyBackflip and FloatInAir all skip the gravity term but keep every
  /// other force.
  /// </summary>
  public bool _ShortCircuitGravity;

  /// <summary>
  /// -1 means the double-jump timer is idle; DoubleJump counts it up from 0 and acts once it
  /// reaches _DoubleJumpResponseDelay.
  /// </summary>
  private float _doubleJumpTime = -1F;
  private int  _doubleJumpRemainingCnt = 0;
  private bool _doubleJumpKeyPressed = false;
  private bool _doubleJumpEnabled = true;
  JumpStatus _doubleJumpState = JumpStatus.None;

  /// <summary>
  /// Together with _DidTransitionWithoutJump, this lets ResetForDoubleJump grant two in-air jumps
  /// instead of one.
  /// </summary>
  public bool _ShouldAllowInAirJump = false;
  [HideInInspector]
  public bool _DidTransitionWithoutJump = false;
  public float _DoubleJumpImpulse;
  public float _DoubleJumpSpeed;
  public float _DoubleJumpDirection;
  public float _DoubleJumpImpulseAngularShift;
  public float _DoubleJumpResponseDelay;
  public bool _CacheDoubleJump = false;

  /// <summary>
  /// Must run before any flight method, because they dereference the helper, rotate point and boost
  /// controller set here.
  /// </summary>
  void  Start() {
    _Helper = FindObjectOfType(typeof(GameTerrainHandler)) as GameTerrainHandler;
    _RotateArountPt = transform.FindChild("in-air-rotate-around");
    _BoostController = GetComponent<BoostController>();

    _doubleJumpEnabled = true;

    _AllTimeDiff = new List<float>();    
  }

  /// <summary>
  /// Counts down with GameManager.DeltaTime rather than the dT passed to the flight methods, and
  /// stops at the first non-positive value.
  /// </summary>
  void  Update() {
    if(_BackwardAirDragDelayRemaining > 0) _BackwardAirDragDelayRemaining -= GameManager.DeltaTime;
  }

  public Vector3 GetInAirRotateAroundPoint()
  {
    return _RotateArountPt.localPosition;
  }

  /// <summary>
  /// Picks a rotation rate in degrees per second by quadrant of the up direction; for example, an
  /// angle of 45 with _FormDragQ1 = 60 and dT = 0.02 turns 1.2 degrees. An angle outside all four
  /// ranges turns 0.
  /// </summary>
  Vector3 NextUpDir(float dT, Vector3 upDir) {
    float angle = upDir.DirectedAngleFromRight();
    float degreesToTurn = 0F;
    if (angle >= 0F && angle < 90F) {
      degreesToTurn = _FormDragQ1 * dT;
    } else if (angle >= 90F && angle <= 180F) {
      degreesToTurn = _FormDragQ2 * dT;
    } else if (angle >= -180F && angle < -90F) {
      degreesToTurn = _FormDragQ3 * dT;
    } else if (angle >= -90F && angle < 0F) {
      degreesToTurn = _FormDragQ4 * dT;
    }

    return upDir.RotatedCounterClockwise(degreesToTurn);
  }


  /// <summary>
  /// Caps fall speed and only raises forward speed; for example, (2, -30) with max 20 and min 5
  /// becomes (5, -20).
  /// </summary>
  void ClampNextV(ref Vector3 nextV, float maxDownwardSpeed, float minForwardSpeed) {
    if (nextV.y < -maxDownwardSpeed) {
      nextV.y = -maxDownwardSpeed;
    }

    if (nextV.x < minForwardSpeed) {
      nextV.x = minForwardSpeed;
    }
  }

  /// <summary>
  /// Sends one event per call, bucketed by backflip count as 0, 1 or 2 or more; a negative count
  /// sends nothing.
  /// </summary>
  void ReportFall(string tName)
  {
    if (_NumBackflips == 0)      GameAnalyticsSDK.GameAnalytics.NewDesignEvent("TerrainAnalysis:"+tName+":Fall:NoBackflip");
    if (_NumBackflips == 1)      GameAnalyticsSDK.GameAnalytics.NewDesignEvent("TerrainAnalysis:"+tName+":Fall:OneBackflip");
    if (_NumBackflips >= 2)      GameAnalyticsSDK.GameAnalytics.NewDesignEvent("TerrainAnalysis:"+tName+":Fall:OnePlusBackflip");
  }

  /// <summary>
  /// Vector3.Angle is unsigned, so the sign is taken from the cross product's z. Positive angles
  /// are tested against the wheelie range and negative ones against the stoppie range.
  /// </summary>
  void LandOrFall(float dT, ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV, Vector3 hitPos, Vector3 hitNorm) {
    float angle = Vector3.Angle(hitNorm, upDir);

    if (Vector3.Cross(hitNorm, upDir).z > 0) angle *= -1F;
    
    // Collect useless data from just jumping.
    bool  jumpReporting = (Random.value < 0.05F);
    string  tName = _Helper.CurrentTerrainName().TrimForGA();
    if (jumpReporting)
      GameAnalyticsSDK.GameAnalytics.NewDesignEvent("TerrainAnalysis:"+tName+":Jump");

    // The limits are strict and an angle of exactly 0 counts as a wheelie; for example, with a
    // stoppie range of 20, an angle of -25 falls.
    if ((angle < 0.0F && -angle < _StoppieSafeLandingRange) || (angle >= 0.0F && angle < _WheelieSafeLandingRange)) {
      _WillLandListeners(dT, ref pos, ref upDir, ref curV, hitPos, hitNorm);
    } else {
      _WillFallListeners(dT, ref pos, ref upDir, ref curV, hitPos, hitNorm);
      if (jumpReporting)
        ReportFall(tName);
    }
  }

  /// <summary>
  /// Same signed-angle test as LandOrFall but with no analytics or listeners; true means the
  /// contact would be a fall.
  /// </summary>
  public bool CheckFallConditionFromBackFlip(Vector3 hitNorm, Vector3 upDir)
  {
    float angle = Vector3.Angle(hitNorm, upDir);
    if (Vector3.Cross(hitNorm, upDir).z > 0) angle *= -1F;

    if ((angle < 0.0F && -angle < _StoppieSafeLandingRange) || (angle >= 0.0F && angle < _WheelieSafeLandingRange)) {
      return false;
    } else {
      return true;
    }
  }

  /// <summary>
  /// Casts upward from the already advanced position; only a hit more than one unit away is passed
  /// to LandOrFall, and closer hits are ignored.
  /// </summary>
  void HandleBelowTerrain(float dT, ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV) {
    var hitPos = Vector3.zero;
    var hitNorm = Vector3.zero;
    bool didHit = _Helper.RaycastForMover(pos, Vector3.up, ref hitPos, ref hitNorm);
    if (didHit && Vector3.Distance(pos, hitPos) > 1F) {

      LandOrFall(dT, ref pos, ref upDir, ref curV, hitPos, hitNorm);
    }
  }

  /// <summary>
  /// Casts from one unit above pos along the step direction, trying BetterRaycastForMover before
  /// RaycastForMover. A hit counts if it lies within 1.5 step lengths of pos; for example, curV
  /// (10, -5) and dT 0.02 give a step of about 0.224 and a limit of about 0.335. On a hit pos is
  /// not advanced here and is left to the listeners.
  /// </summary>
  void RaycastToTerrain(float dT, ref Vector3 pos, ref Vector3 upDir,
    ref Vector3 curV) {
    Vector3 delta = curV * dT;
    Vector3 hitPos = Vector3.zero;
    Vector3 hitNorm = Vector3.zero;
    bool didHit = _Helper.BetterRaycastForMover(pos + 1F * Vector3.up, delta.normalized, ref hitPos, ref hitNorm);
    if (!didHit) {
      didHit = _Helper.RaycastForMover(pos + 1F * Vector3.up, delta.normalized, ref hitPos, ref hitNorm);
    }
    if (didHit && Vector3.Distance(pos, hitPos) < (delta.magnitude * 1.5F)) {
      LandOrFall(dT, ref pos, ref upDir, ref curV, hitPos, hitNorm);
    } else {
      pos = (pos + delta);
      HandleBelowTerrain(dT, ref pos, ref upDir, ref curV);
    }
  }

  /// <summary>
  /// For example, a _BackflipStartAngle of 30 makes any angle from right below 0 or above 120
  /// count.
  /// </summary>
  public bool  IsBackflipping(Vector3 upDir) {
    return      (upDir.DirectedAngleFromRight() < 0F) || (upDir.DirectedAngleFromRight() > _BackflipStartAngle + 90F);
  }

  /// <summary>
  /// Adds one backflip when a single step moves the angle from up across -135 from at or below it
  /// to at or above it; two values of exactly -135 also count.
  /// </summary>
  void CheckForBackflip(Vector3 oUpDir, Vector3 nUpDir) {
    if (oUpDir.DirectedAngleFromUp() <= -135 && nUpDir.DirectedAngleFromUp() >= -135) {
      _NumBackflips++;
    }
  }

  public void ResetBackwardAirDragDelay() {
    _BackwardAirDragDelayRemaining = _BackwardAirDragDelay;
  }
  
  /// <summary>
  /// Order matters: gravity first, then drag opposite the whole velocity when y is below the
  /// threshold, then the backward term, then the clamp, then the terrain sweep.
  /// </summary>
  public void FlyInAir(float dT, ref Vector3 pos, ref Vector3 upDir,
    ref Vector3 curV) {
    Vector3 nextV = curV;
    if (!_ShortCircuitGravity) {
      nextV += _AirGravity * dT * Vector3.down;
    }
    if (nextV.y < _MinDownwardSpeedForAirDrag) {
      nextV -= _AirDrag * dT * nextV.normalized;
    }
    if (_BackwardAirDragDelayRemaining < 0F) {
      // Scales with x squared, so the push is always leftward; for example, x = 10, drag 0.01 and
      // dT 0.02 remove 0.02 from x.
      nextV += _BackwardAirDrag * nextV.x * nextV.x * dT * Vector3.left;
    } else {
      nextV += _BackwardAirDragDuringDelay * nextV.x * nextV.x * dT * Vector3.left;
    }
    ClampNextV(ref nextV, _MaxInAirDownwardSpeed,
      _BoostController.MaybeBoostedMinInAirForwardSpeed(_MinInAirForwardSpeed));
    curV = nextV;
    RaycastToTerrain(dT, ref pos, ref upDir, ref curV);
  }


  /// <summary>
  /// Returns whether backflip input is held. In tutorial mode the rate jumps straight to max;
  /// otherwise it holds 0 while the delay runs down with dT and then ramps and clamps. For example,
  /// with min 90, max 360, delta 180 and dT 0.02, the rate goes from 0 to 3.6, is clamped to 90,
  /// and then becomes 93.6. Releasing zeroes the rate and reloads the delay.
  /// </summary>
  public bool  SetCurBF(InputManager _IM, float dT, ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV, ref float curBF) {
    if (_IM.ShouldPlayerBackflip()) {
      if (TutorialModeManager.IsTutorialEnabled()) {
        curBF = _MaxBackflipDPS;
      } else if (_BackflipDelayRemaining > 0F) {
        _BackflipDelayRemaining -= dT;
        curBF = 0F;
      } else {
        curBF = curBF + _BackflipDPSDelta * dT;
        curBF = Mathf.Clamp(curBF, _MinBackflipDPS, _MaxBackflipDPS);
      }
      return true;
    } else {
      curBF = 0F;
      _BackflipDelayRemaining = _BackflipDelay;
      return false;
    }
  }
  
  /// <summary>
  /// Same chain as FlyInAir plus a constant upward push, with the backflip-specific full backward
  /// drag and minimum forward speed; during the drag delay it shares FlyInAir's drag value.
  /// </summary>
  public void ReallyBackflip(float dT, ref Vector3 pos, ref Vector3 upDir,
    ref Vector3 curV) {
    Vector3 nextV = curV;
    if (!_ShortCircuitGravity) {
      nextV += _AirGravity * dT * Vector3.down;
    }
    if (nextV.y < _MinDownwardSpeedForAirDrag) {
      nextV -= _AirDrag * dT * nextV.normalized;
    }
    nextV.y += _BackflipUpwardAirDrag * dT;
    if (_BackwardAirDragDelayRemaining < 0F) {
      nextV += _BackflipBackwardAirDrag * nextV.x * nextV.x * dT * Vector3.left;
    } else {
      nextV += _BackwardAirDragDuringDelay * nextV.x * nextV.x * dT * Vector3.left;
    }
    ClampNextV(ref nextV, _MaxInAirDownwardSpeed,
      _BoostController.MaybeBoostedMinInAirBackflipForwardSpeed(_BackflipMinInAirForwardSpeed));
    curV = nextV;
    RaycastToTerrain(dT, ref pos, ref upDir, ref curV);
  }

  /// <summary>
  /// The frozen tutorial path only rotates at the minimum rate while input is held and does no
  /// velocity integration. Otherwise a held input rotates at curBF and uses ordinary flight until
  /// the param delay has run down with a positive rate. Without input, NextUpDir's passive rotation
  /// applies.
  /// </summary>
  public void BackflipOrFly(InputManager _IM, float dT, ref Vector3 pos, ref Vector3 upDir,
    ref Vector3 curV, ref float curBF) {
    if (_IsPositionFrozenForBackflipTutorial) {
      curBF = _MinBackflipDPS;
      if (_IM.ShouldPlayerBackflip()) {
        Vector3 nextUpDir = upDir.RotatedCounterClockwise(curBF * dT);
        CheckForBackflip(upDir, nextUpDir);
        PlayerUtil.RotateUpDirAround(ref pos, ref upDir, nextUpDir, _RotateArountPt.localPosition);
      }
      return;
    }
    if (SetCurBF(_IM, dT, ref pos, ref upDir, ref curV, ref curBF)) {
      Vector3 nextUpDir = upDir.RotatedCounterClockwise(curBF * dT);
      CheckForBackflip(upDir, nextUpDir);
      PlayerUtil.RotateUpDirAround(ref pos, ref upDir, nextUpDir, _RotateArountPt.localPosition);
      if (curBF > 0F && _BackflipParamDelayRemaining > 0F) {
        _BackflipParamDelayRemaining -= dT;
      } else if (curBF <= 0F) {
        _BackflipParamDelayRemaining = _BackflipParamDelay;
      }
      if (_BackflipParamDelayRemaining <= 0F) {
        ReallyBackflip(dT, ref pos, ref upDir, ref curV);
      } else {
        FlyInAir(dT, ref pos, ref upDir, ref curV);
      }
    } else {
      Vector3 nextUpDir = NextUpDir(dT, upDir);
      CheckForBackflip(upDir, nextUpDir);
      PlayerUtil.RotateUpDirAround(ref pos, ref upDir, nextUpDir, _RotateArountPt.localPosition);
      FlyInAir(dT, ref pos, ref upDir, ref curV);
    }
  }

  /// <summary>
  /// Returns false without touching any state when float input is absent or the player is still
  /// rising; a vertical speed of exactly 0 may float. The float step applies no backward drag.
  /// </summary>
  public bool FloatInAir(InputManager _IM, float dT,
    ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV) {
    if (!_IM.ShouldPlayerFloat()) return false;
    if (curV.y > 0F) return false;
    Vector3 nextV = curV;
    if (!_ShortCircuitGravity) {
      nextV += _AirGravity * dT * Vector3.down;
    }
    if (nextV.y < _MinDownwardSpeedForAirDrag) {
      nextV -= _AirDrag * dT * nextV.normalized;
    }
    nextV.y += _BackflipUpwardAirDrag * dT;
    ClampNextV(ref nextV, _MaxInAirDownwardSpeed,
      _BoostController.MaybeBoostedMinInAirBackflipForwardSpeed(_BackflipMinInAirForwardSpeed));
    curV = nextV;
    RaycastToTerrain(dT, ref pos, ref upDir, ref curV);
    return true;
  }

  public void  FloatOrFly(InputManager _IM, float dT, ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV) {
    if (_useTutorialModeDelta) {
      dT = _TutorialModeDelta * GameManager.TimeScale;
    }
    // Set before the attempt and cleared only if FloatInAir declines, so IsFloating reflects this
    // frame's mode.
    _IsFloating = true;
    if (FloatInAir(_IM, dT, ref pos, ref upDir, ref curV)) return;
    _IsFloating = false;
    FlyInAir(dT, ref pos, ref upDir, ref curV);
  }

  public bool IsFloating {
    get { return _IsFloating; }
  }

  /// <summary>
  /// When disabled, DoubleJump still advances its timer and caches key presses but never fires.
  /// </summary>
  public void EnableDoubleJump(bool state) {
    _doubleJumpEnabled = state;
  }

  public JumpStatus GetJumpStatus() {
    return _doubleJumpState;
  }

  public void SetJumpStatus (JumpStatus status) {
    _doubleJumpState = status;
  }

  /// <summary>
  /// Uses wall-clock time, so pauses and time scale are included in the durations derived from it.
  /// </summary>
  public void SetJumpTime() {
    _JumpStart = System.DateTime.Now;
  }

  /// <summary>
  /// Returns the live list, so callers see later additions and clears.
  /// </summary>
  public List<float> GetAllTimeDiff() {
    return _AllTimeDiff;
  }

  public void ResetAllTimeDiff() {
    _AllTimeDiff.Clear();
  }

  /// <summary>
  /// Arms one jump with the timer already at the delay, so the next DoubleJump call fires; without
  /// _CacheDoubleJump it still needs the jump input to be held on that call.
  /// </summary>
  public void ForceInAirDoubleJump() {
    _doubleJumpTime = _DoubleJumpResponseDelay;
    _doubleJumpKeyPressed = true;
    _doubleJumpRemainingCnt = 1;
  }

  /// <summary>
  /// The timer advances by GameManager.DeltaTime while the move uses dT. For example, curV (8, -3)
  /// with impulse 10, direction 0 and speed 12 becomes (8, 10), which is rescaled to about (7.50,
  /// 9.37).
  /// </summary>
  public void  DoubleJump(InputManager _IM, float dT, ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV) {
    // We detect key presses even before the delay expires. (due to popular demand)
    if (_CacheDoubleJump && !_doubleJumpKeyPressed) _doubleJumpKeyPressed = _IM.ShouldPlayerJump();

    if (_doubleJumpTime < 0F) return;
    _doubleJumpTime += GameManager.DeltaTime;
    if (_doubleJumpTime < _DoubleJumpResponseDelay) return;
    if (!_doubleJumpEnabled) return;

    // Set on every call after the delay, whether or not a jump happens.
    SetJumpStatus(JumpStatus.InAir_Jump);
    if (_IM.ShouldPlayerJump() || (_CacheDoubleJump && _doubleJumpKeyPressed)) {
      curV.y = 0F;
      curV = curV + (_DoubleJumpImpulse * (Vector3.up).RotatedCounterClockwise(_DoubleJumpDirection));
      curV = _DoubleJumpSpeed * curV.normalized;
      pos = pos + dT * curV;
      upDir = upDir.RotatedCounterClockwise(_DoubleJumpImpulseAngularShift);
      _doubleJumpTime = -1F;
      PlayerAnimationController.StartDoubleJumpAnimation();
      _doubleJumpRemainingCnt--;
      // With a second jump remaining, the timer restarts from 0 and the cache is cleared so that
      // the same press cannot trigger both jumps.
      if(_doubleJumpRemainingCnt > 0) { _doubleJumpTime = 0F; _doubleJumpKeyPressed = false; }
      else  {
        SetJumpStatus(JumpStatus.Jump_Used);
        CBHAAnalyticsHandler.CurrentGS.ReportDoubleJump();
        if (!TutorialModeManager.IsTutorialEnabled()) {
          System.TimeSpan tr = System.DateTime.Now.Subtract(_JumpStart);
          CBHAAnalyticsHandler.ReportFirstDoubleJump(tr.TotalSeconds);
        }
        var timeDiff = System.DateTime.Now.Subtract(_JumpStart);
        var next = System.Math.Round(timeDiff.TotalSeconds, 2);
        float toPut = (float)next;
        if (_AllTimeDiff.Count <= 30) {
          _AllTimeDiff.Add(toPut);
        }
      }
    }
  }

  /// <summary>
  /// Still true after the first of two granted jumps, since the count is then 1.
  /// </summary>
  public bool  CouldHaveJumped() {
    return (_doubleJumpRemainingCnt > 0);
  }

  /// <summary>
  /// Consumes _DidTransitionWithoutJump only when in-air jumps are allowed, and re-arms the timer
  /// from 0 with a cleared cache and status.
  /// </summary>
  public void ResetForDoubleJump() {
    if (_DidTransitionWithoutJump && _ShouldAllowInAirJump) {
      _DidTransitionWithoutJump = false;
      _doubleJumpRemainingCnt = 2;
    } else {
      _doubleJumpRemainingCnt = 1;
    }
    _doubleJumpTime = 0F;
    _doubleJumpKeyPressed = false;
    _doubleJumpState = JumpStatus.None;
  }

  /// <summary>
  /// These accessors read and write the public fields directly with no validation.
  /// </summary>
  public float AirGravity {
    get { return _AirGravity; }
    set { _AirGravity = value; }
  }
  public float MinDownwardSpeedForAirDrag {
    get { return _MinDownwardSpeedForAirDrag; }
    set { _MinDownwardSpeedForAirDrag = value; }
  }
  public float AirDrag {
    get { return _AirDrag; }
    set { _AirDrag = value; }
  }
  public float MinInAirForwardSpeed {
    get { return _MinInAirForwardSpeed; }
    set { _MinInAirForwardSpeed = value; }
  }
  public float MaxInAirDownwardSpeed {
    get { return _MaxInAirDownwardSpeed; }
    set { _MaxInAirDownwardSpeed = value; }
  }
  public float WheelieSafeLandingRange {
    get { return _WheelieSafeLandingRange; }
    set { _WheelieSafeLandingRange = value; }
  }
  public float StoppieSafeLandingRange {
    get { return _StoppieSafeLandingRange; }
    set { _StoppieSafeLandingRange = value; }
  }
  public float StoppieRejumpRange {
    get { return _StoppieRejumpRange; }
    set { _StoppieRejumpRange = value; }
  }
  public float FormDragQ1 {
    get { return _FormDragQ1; }
    set { _FormDragQ1 = value; }
  }
  public float FormDragQ2 {
    get { return _FormDragQ2; }
    set { _FormDragQ2 = value; }
  }
  public float FormDragQ3 {
    get { return _FormDragQ3; }
    set { _FormDragQ3 = value; }
  }
  public float FormDragQ4 {
    get { return _FormDragQ4; }
    set { _FormDragQ4 = value; }
  }
  public float BackflipStartAngle {
    get { return _BackflipStartAngle; }
    set { _BackflipStartAngle = value; }
  }
  public int NumBackflips {
    get { return _NumBackflips; }
    set { _NumBackflips = value; }
  }
  public float BackwardAirDrag {
    get { return _BackwardAirDrag; }
    set { _BackwardAirDrag = value; }
  }
  public float BackwardAirDragDelay {
    get { return _BackwardAirDragDelay; }
    set { _BackwardAirDragDelay = value; }
  }
  public float BackwardAirDragDuringDelay {
    get { return _BackwardAirDragDuringDelay; }
    set { _BackwardAirDragDuringDelay = value; }
  }
  public float MinBackflipDPS {
    get { return _MinBackflipDPS; }
    set { _MinBackflipDPS = value; }
  }
  public float MaxBackflipDPS {
    get { return _MaxBackflipDPS; }
    set { _MaxBackflipDPS = value; }
  }
  public float BackflipDPSDelta {
    get { return _BackflipDPSDelta; }
    set { _BackflipDPSDelta = value; }
  }
  public float BackflipUpwardAirDrag {
    get { return _BackflipUpwardAirDrag; }
    set { _BackflipUpwardAirDrag = value; }
  }
  public float BackflipBackwardAirDrag {
    get { return _BackflipBackwardAirDrag; }
    set { _BackflipBackwardAirDrag = value; }
  }
  public float BackflipMinInAirForwardSpeed {
    get { return _BackflipMinInAirForwardSpeed; }
    set { _BackflipMinInAirForwardSpeed = value; }
  }
  public float BackflipDelay {
    get { return _BackflipDelay; }
    set { _BackflipDelay = value; }
  }
  public float DoubleJumpImpulse {
    get { return _DoubleJumpImpulse; }
    set { _DoubleJumpImpulse = value; }
  }
  public float DoubleJumpSpeed {
    get { return _DoubleJumpSpeed; }
    set { _DoubleJumpSpeed = value; }
  }
  public float DoubleJumpDirection {
    get { return _DoubleJumpDirection; }
    set { _DoubleJumpDirection = value; }
  }
  public float DoubleJumpImpulseAngularShift {
    get { return _DoubleJumpImpulseAngularShift; }
    set { _DoubleJumpImpulseAngularShift = value; }
  }
}
