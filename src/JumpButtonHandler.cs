/*
 * Restyles a jump button from the player's jump status. Awake maps each JumpStatus to a handler
 * and records the shake rects' start positions, and Start finds FliesInAir on the player
 * controller. Each frame Update restores those positions, polls GetJumpStatus, and calls the
 * mapped handler only when the status differs from last frame's. Handlers fade the images to alpha
 * 1 or 0.1 and fire the Animator's "Down" trigger at once or its "Jitter" trigger after a delay.
 * _curAnimState blocks repeat triggers until OnDownAnimComplete sets it back to Up.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class JumpButtonHandler : MonoBehaviour
{
    public float _shakeAmount = 3f;
    public UnityEngine.UI.Image[] _Image;
    public RectTransform[] _Shake;

    public float _transitionTime = .2f;
    FliesInAir _fliesInAir;
    /// <summary>
    /// Update indexes this map directly, so a status with no entry would throw
    /// KeyNotFoundException.
    /// </summary>
    Dictionary<JumpStatus, Action> _stateHandlers;
    private enum AnimState
    {
        Up,
        Down,
        Jitter,
    }
    /// <summary>
    /// Records the last trigger fired so that Down and Jitter are not fired again while already in
    /// that state.
    /// </summary>
    AnimState _curAnimState;
    Animator _animatorRef;
    public GameObject _Finger;
    /// <summary>
    /// Start positions of the _Shake rects, captured in Awake and restored by Update every frame.
    /// </summary>
    Vector2[] _initPos;
    float _curAlpha = 1f;
    public InputManager _InputManager;
    /// <summary>
    /// This is the alpha last requested; the rendered alpha reaches it only after CrossFadeAlpha
    /// runs for _transitionTime.
    /// </summary>
    public float CurAlpha { get { return _curAlpha; } }

    private void Awake () {
        if (_stateHandlers == null) {
            _stateHandlers = new Dictionary<JumpStatus, Action>();
        }
        _stateHandlers[JumpStatus.None] = State_None;
        _stateHandlers[JumpStatus.Can_Jump] = State_CanJump;
        _stateHandlers[JumpStatus.Mid_Jump] = State_MidJump;
        _stateHandlers[JumpStatus.InAir_Jump] = State_AirJump;
        _stateHandlers[JumpStatus.Jump_Used] = State_JumpUsed;
        _animatorRef = GetComponent<Animator>();
        _initPos = new Vector2[_Shake.Length];
        for (int ii = 0; ii < _initPos.Length; ii++) {
            _initPos[ii] = _Shake[ii].anchoredPosition;
        }
        _curAnimState = AnimState.Up;
        _curAlpha = 1f;
    }

    private void Start () {
        // Until this lookup succeeds, Update returns early.
        _fliesInAir = PlayerUtil.ThePlayerController().GetComponent<FliesInAir>();
    }


    /// <summary>
    /// Starts at the enum default, so the first handler runs only once the status differs from that
    /// default.
    /// </summary>
    JumpStatus _lastState;
    private void Update () {
        if (_fliesInAir == null) {
            return;
        }
        for (int ii = 0; ii < _Shake.Length; ii++) {
            _Shake[ii].anchoredPosition = _initPos[ii];
        }
        JumpStatus currentState = _fliesInAir.GetJumpStatus();
        // Handlers see the previous status in _lastState, because it is assigned only after the
        // call, and each fade fires once per transition rather than every frame.
        if (_lastState != currentState) {
            _stateHandlers[currentState]();
        }
        _lastState = currentState;
    }



    void State_None () {
        _curAlpha = 1f;
        foreach (var img in _Image) {
            img.CrossFadeAlpha(_curAlpha, _transitionTime, true);
        }

    }

    void State_CanJump () {
        _curAlpha = 1f;
        foreach (var img in _Image) {
            img.CrossFadeAlpha(_curAlpha, _transitionTime, true);
        }
    }
    void State_MidJump () {
        _curAlpha = .1f;
        foreach (var img in _Image) {
            img.CrossFadeAlpha(_curAlpha, _transitionTime, true);
        }
        _Finger.SetActive(false);
        if (_lastState != JumpStatus.Mid_Jump) {
            SetDownAnimation();
        }
    }

    void State_AirJump () {
        _curAlpha = 1f;
        foreach (var img in _Image) {
            img.CrossFadeAlpha(_curAlpha, _transitionTime, true);
        }
        // _curAnimState becomes Jitter only after the 0.3 s delay, so a status change within that
        // window can schedule a second Jitter.
        if (_curAnimState != AnimState.Jitter) {
            SetJitterAnimation();
        }
    }
    void State_JumpUsed () {
        _curAlpha = .1f;
        foreach (var img in _Image) {
            img.CrossFadeAlpha(_curAlpha, _transitionTime, true);
        }
        if (_lastState != JumpStatus.Jump_Used) {
            SetDownAnimation();
        }
    }

    /// <summary>
    /// Fires Down when InputManager reports a jump; a null _InputManager skips the check.
    /// </summary>
    void CheckForDownStateTrigger () {
        if (_InputManager != null && _InputManager.ShouldPlayerJump()) {
            SetDownAnimation();
        }


    }

    public void SetJitterAnimation () {
        if (_animatorRef == null) {
            return;
        }
        // The trigger and state change wait 0.3 s, so a Down fired in that window is followed by
        // Jitter.
        this.RunLater(.3f, delegate ()
        {
            _animatorRef.SetTrigger("Jitter");
            _curAnimState = AnimState.Jitter;
        });
    }

    public void SetDownAnimation () {
        // No-op without an Animator, or while Down is active and OnDownAnimComplete has not yet
        // reset the state.
        if (_animatorRef == null || _curAnimState == AnimState.Down) {
            return;
        }
        _animatorRef.SetTrigger("Down");
        _curAnimState = AnimState.Down;

    }

    public void OnDownAnimComplete () {
        _curAnimState = AnimState.Up;
    }
}
