using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the in-house vector ad: an animated panel whose animation end (VectorADTimeoutFlag)
/// closes it and whose tap (VectorADClickHandler) opens the advertiser's link. While it plays,
/// the back key and the pause on focus loss are held off.
/// </summary>
public class VectorADHandler : MonoBehaviour
{
    public GameObject _VectorAD;

    // Longest time the ad stays up if its animation never reports the end.
    public float _TimeOut = 10f;

    public static bool IsADPlaying;

    static VectorADHandler _Instance;
    static Action<bool> _OnComplete;

    void Awake()
    {
        _Instance = this;
        _VectorAD.SetActive(false);
    }

    /// <summary>
    /// Starts the ad; false when there is no vector ad in the scene or one is already playing.
    /// onComplete hears true once the ad has played to the end.
    /// </summary>
    public static bool PlayAD(Action<bool> onComplete)
    {
        if (_Instance == null || IsADPlaying)
        {
            return false;
        }
        IsADPlaying = true;
        BackButtonHandler.IsVectorAdActive = true;
        _OnComplete = onComplete;
        _Instance._VectorAD.SetActive(true);
        _Instance.StopCoroutine("TimeOut");
        _Instance.StartCoroutine("TimeOut");
        return true;
    }

    public static void OnAdPlayComplete()
    {
        if (!IsADPlaying)
        {
            return;
        }
        IsADPlaying = false;
        BackButtonHandler.IsVectorAdActive = false;
        if (_Instance != null)
        {
            _Instance.StopCoroutine("TimeOut");
            _Instance._VectorAD.SetActive(false);
        }
        Action<bool> onComplete = _OnComplete;
        _OnComplete = null;
        if (onComplete != null)
        {
            onComplete(true);
        }
    }

    public static void GoToADLink(string url)
    {
        Application.OpenURL(url);
    }

    IEnumerator TimeOut()
    {
        yield return new WaitForSecondsRealtime(_TimeOut);
        OnAdPlayComplete();
    }

    void OnDestroy()
    {
        if (_Instance == this)
        {
            IsADPlaying = false;
            BackButtonHandler.IsVectorAdActive = false;
            _Instance = null;
            _OnComplete = null;
        }
    }
}
