/*
 * Handles the player after a fall. When the enemy is disabled, SnapBheemToHidimbak triggers game
 * over once. Otherwise, when the enemy sprite's name matches a mapping entry marked _HasBheem, it
 * flips the player's upright direction and starts the fiddle animation once, then recomputes the
 * player's enemy position offset on every call. SlideInFall damps forward velocity and re-snaps
 * the player to the terrain until fiddling begins. The _DidStartFiddle flag is shared by these
 * paths and is cleared by the revive callback and by RestartGame.
 */
using UnityEngine;
using System;

public class FallsOnGround : MonoBehaviour
{
    public float _ResumeSpeed;
    private bool _CanResume;
    private GameTerrainHandler _Helper;

    
    public EnemySpriteToBheemPositionMap[] _EnemySpriteToBheemPositionMap;
    private SpriteRenderer _HidimbakSpriteRenderer;
    private PlayerController _PlayerController;
    private EnemyController _EnemyController;
    public Transform _EnemySnapPoint;

    public void ResetCanResume()
    {
        _CanResume = false;
    }
    public bool CanResume()
    {
        return _CanResume;
    }
    public void SetCanResume()
    {
        _CanResume = true;
    }

    void Awake()
    {
        _Helper = FindObjectOfType<GameTerrainHandler>();
        _ReviveScreen = FindObjectOfType<ReviveScreen>();
    }

    void Start()
    {
        _HidimbakSpriteRenderer = null;
        // The renderer is only looked up when the enemy is enabled; SnapBheemToHidimbak returns
        // before reading it when the enemy is disabled, so leaving it null is fine there.
        if (!PlayerUtil.IsEnemyDisabled()) {
            _HidimbakSpriteRenderer =
                GameObject.Find("hidimbak").GetComponentInChildren<SpriteRenderer>();
        }
        
        _PlayerController = GetComponent<PlayerController>();
        _EnemyController = FindObjectOfType<EnemyController>();
        // Clears the once-per-fall flag on revive, so a later fall can trigger the snap or game
        // over again.
        PlayLoop.OnRevive(() => { _DidStartFiddle = false; });
    }


    void OnPlayerKilled()
    {

        // Sends a design event named after the current terrain, trimmed by TrimForGA, with value
        // 1.
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("TerrainAnalysis:Death:"
                                                      + _Helper.CurrentTerrainName().TrimForGA(), 1);

        GameManager.Instance.GameOver();
        _ReviveScreen.SetUIElements();
        PauseLayer.DisablePause();
    }

    /// <summary>
    /// Called repeatedly. _DidStartFiddle makes game over, or the flip and fiddle animation,
    /// happen only once per fall.
    /// </summary>
    public void SnapBheemToHidimbak()
    {

        if (PlayerUtil.IsEnemyDisabled()) {
            if (!_DidStartFiddle) {
                _DidStartFiddle = true;
                OnPlayerKilled();
            }

            return;
        }
        // Every entry is checked and the loop does not break, so with several matching entries the
        // last one sets the offset; with no match the offset is left unchanged.
        string spriteName = _HidimbakSpriteRenderer.sprite.name;
        for (int i = 0; i < _EnemySpriteToBheemPositionMap.Length; i++) {
            if (_EnemySpriteToBheemPositionMap[i]._HasBheem && _EnemySpriteToBheemPositionMap[i]._SpriteName == spriteName) {
                if (!_DidStartFiddle) {
                    _DidStartFiddle = true;
                    // The flip happens before the offset below is computed, because that sum uses
                    // the player's flipped upright direction.
                    _PlayerController._UprightDirection = -_PlayerController._UprightDirection;
                    PlayerAnimationController.StartFiddling();
                }
                // Example: enemy at (10,0,0) with up (0,1,0), snap point (0,2), local snap point y
                // 0.5, flipped player up (0,-1,0), and base position (2,0,0). The x terms are
                // zero, so the offset is (10,0,0)+(0,2,0)+(0,-0.5,0)-(2,0,0) = (8,1.5,0).
                _PlayerController._EnemyPositionOffset = _EnemyController.gameObject.transform.position
                    + _EnemyController._UprightDirection * _EnemySpriteToBheemPositionMap[i]._BheemSnapPoint.y
                    + _EnemyController._UprightDirection.HardRight() * _EnemySpriteToBheemPositionMap[i]._BheemSnapPoint.x
                    + _PlayerController._UprightDirection * _EnemySnapPoint.localPosition.y
                    + _PlayerController._UprightDirection.HardRight() * _EnemySnapPoint.localPosition.x
                    - _PlayerController._BasePosition;

                    
            }
        }
    }
    public void BeforeStartSlide(float dT, ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV)
    {
        // Keeps only the x velocity; the y and z components are zeroed before sliding.
        curV.Set(curV.x, 0, 0);
    }
    /// <summary>
    /// Deceleration applied to positive x velocity, in units per second per second.
    /// </summary>
    public float _SlideDamp;
    
    
    bool _DidStartFiddle;
    private ReviveScreen _ReviveScreen;
    public void SlideInFall(float dT, ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV)
    {
        // Once fiddling has started, the slide no longer moves the player.
        if (_DidStartFiddle)
            return;
        
        // Example: x velocity 2, damp 10 and dT 0.1 give 2-1 = 1, then 0 on the next step. An
        // overshoot below zero sets the whole vector, y and z included, to zero.
        if (curV.x > 0) { 
            curV = curV + _SlideDamp * dT * Vector3.left;
            if (curV.x < 0) {
                curV = Vector3.zero;
            }
        }

        Vector3 newPos = pos + curV * dT;
        
        Vector3 floorPos = Vector3.zero;
        Vector3 floorNormal = Vector3.zero;
        // Casts down from the new position first, then up. pos and upDir take floorPos and
        // floorNormal whether or not either cast reports a hit.
        bool hitFloor = _Helper.RaycastForMover(newPos, -upDir, ref floorPos, ref floorNormal);
        if (!hitFloor) {
            hitFloor = _Helper.RaycastForMover(newPos, upDir, ref floorPos, ref floorNormal);
            
        }
        
        pos = floorPos;
        upDir = floorNormal;
    }
    
    /// <summary>
    /// Serializable so the mapping array can be filled in Unity's inspector.
    /// </summary>
    [Serializable]
    public struct EnemySpriteToBheemPositionMap
    {
        public string _SpriteName;
        public bool _HasBheem;
        public Vector3 _BheemSnapPoint;
    }

    /// <summary>
    /// Clears the once-per-fall flag, as the revive callback does.
    /// </summary>
    public void RestartGame()
    {
        _DidStartFiddle = false;
    }
}
