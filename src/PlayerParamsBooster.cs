/*
 * Raises player movement parameters in steps as distance grows. Each entry in _levels pairs a
 * _Distance with a _Multiplier. When the distance covered on the terrain passes the current
 * level's distance, Update divides out the previous multiplier and applies the new one to the
 * terrain, air and boost fields, so only one multiplier is in effect at a time.
 * PlayerParamsSwitcher restores defaults by invoking a UnityEvent; ApplyLevelBasedParams resets to
 * those defaults and reapplies the multiplier of the last level reached.
 */
using UnityEngine;

[RequireComponent(typeof(BoostController))]
[RequireComponent(typeof(FliesInAir))]
[RequireComponent(typeof(MovesOnTerrain))]

public class PlayerParamsBooster : MonoBehaviour
{
    /// <summary>
    /// A level is checked only after all earlier ones are reached, and at most one level advances
    /// per frame.
    /// </summary>
    public ParamBoostLevel[] _levels;

    private GameTerrainHandler _terrainHandlerRef;
    private MovesOnTerrain _movesOnTerrainRef;
    private FliesInAir _fliesInAirRef;
    private BoostController _boostControllerRef;

    private int _currentLevel;
    /// <summary>
    /// The multiplier currently applied to the parameters; 1 before any level is reached.
    /// </summary>
    private float _lastMult = 1.0f;

    private float _mult1 = 1.0f;

    /// <summary>
    /// Each Awake overwrites this, so the static entry point uses the most recently awoken booster.
    /// </summary>
    private static PlayerParamsBooster _instance = null;

    public static void ApplyLevelBasedParams()
    {
        if(_instance == null)
        {
            return;
        }

        _instance.ApplyLevelMultiplier();
    }

    private void Awake()
    {
        _instance = this;
        _terrainHandlerRef = FindObjectOfType<GameTerrainHandler>();
        _movesOnTerrainRef = GetComponent<MovesOnTerrain>();
        _fliesInAirRef = GetComponent<FliesInAir>();
        _boostControllerRef = GetComponent<BoostController>();

        PlayLoop.OnFirstPlay(() =>
        {

        });

        PlayLoop.OnRepeatPlay(() =>
        {
            PlayerParamsSwitcher.ResetParams();
            _currentLevel = 0;
            _lastMult = 1.0f;
        });

    }

    private void Start()
    {

    }

    private void Update()
    {
        if (_currentLevel >= _levels.Length)
        {
            return;
        }
        if (_terrainHandlerRef.GetDistanceCovered() < _levels[_currentLevel]._Distance)
        {
            return;
        }

        // Dividing out first leaves values at base times the new multiplier. From 1.2 to 1.5,
        // current values are scaled by 1/1.2 and then 1.5, a net 1.25.
        TransformParams(1.0f / _lastMult);
        TransformParams(_levels[_currentLevel]._Multiplier);
        _lastMult = _levels[_currentLevel]._Multiplier;

        _currentLevel++;
    }

    void ApplyLevelMultiplier()
    {
        // Defaults are base values, so the last reached level's multiplier is applied directly
        // with nothing to divide out.
        PlayerParamsSwitcher.ResetParams();
        if (_currentLevel <= 0)
        {
            return;
        }
        TransformParams(_levels[_currentLevel - 1]._Multiplier);
    }

    private void TransformParams(float mult)
    {
        _mult1 = mult;
        // _JumpSpeed is scaled by the square root: a multiplier of 4 doubles jump speed while the
        // other fields become four times larger.
        float multSqrt = Mathf.Sqrt(_mult1);

        // Change moving on terrain values
        _movesOnTerrainRef._MinForwardSpeed *= mult;
        _movesOnTerrainRef._MaxForwardSpeed *= mult;
        
        _movesOnTerrainRef._MinFSBoost *= mult;
        
        _movesOnTerrainRef._JumpImpulse *= mult;
        _movesOnTerrainRef._JumpSpeed *= multSqrt;

        // Change InAir values
        _fliesInAirRef._AirGravity *= mult;
        _fliesInAirRef._MinInAirForwardSpeed *= _mult1;
        _fliesInAirRef._MaxInAirDownwardSpeed *= mult;
        
        _fliesInAirRef._BackflipDPSDelta *= mult;
        _fliesInAirRef._MaxBackflipDPS *= mult;
        
        _fliesInAirRef._BackflipMinInAirForwardSpeed *= mult;
        _fliesInAirRef._BackwardAirDrag *= mult;
        _fliesInAirRef._BackflipBackwardAirDrag *= mult;
        
        // Change boosting values
        _boostControllerRef._BoostedMinForwardSpeed *= mult;
        
        _boostControllerRef._BoostedMaxForwardSpeed *= mult;
        
        _boostControllerRef._BoostImpulse *= mult;
        _boostControllerRef._BoostedMinInAirForwardSpeed *= _mult1;
        _boostControllerRef._BoostedMinInAirBackflipForwardSpeed *= mult;
        _boostControllerRef._BoostedMinFSBoost *= mult;
    }
}

/// <summary>
/// A serializable UnityEvent whose listeners write one set of parameter values when invoked.
/// </summary>
[System.Serializable] public class PlayerParamsSet : UnityEngine.Events.UnityEvent {}

public class PlayerParamsSwitcher : MonoBehaviour
{
    private static PlayerParamsSwitcher _instance;
    public PlayerParamsSet _DefaultValues;

    private void Awake()
    {
        _instance = this;

        PlayLoop.OnRepeatPlay(() =>
        {
            ResetParams();
        });
    }

    // set the default values
    public static void ResetParams()
    {
        _instance._DefaultValues.Invoke();
    }

    // apply the params from the paramset
    public static void ApplyParams(PlayerParamsSet paramSet)
    {
        paramSet.Invoke();
    }
}
