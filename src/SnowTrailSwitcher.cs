/*
 * Keeps one snow-trail object active at a time and starts or stops the particle systems on that
 * object itself, not on its children.
 */
using UnityEngine;

public class SnowTrailSwitcher : MonoBehaviour
{
    GameObject _activeSnowTrail;
    bool _playing = false;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Null and the trail already set are both ignored. Otherwise the old trail is stopped and
    /// turned off, and the new one is turned on but not yet playing, so Play must follow.
    /// </summary>
    public void SetActiveSnowTrail(GameObject _snowTrail)
    {
        if (_snowTrail != null)
        {
            if(_activeSnowTrail == _snowTrail)
            {
                return;
            }
            Stop();
            if(_activeSnowTrail != null)
            {
                    _activeSnowTrail.SetActive(false);
            }
            _activeSnowTrail = _snowTrail;
            _activeSnowTrail.SetActive(true);
            _playing = false;
        }
    }

    public GameObject GetActiveSnowTrail()
    {
        return _activeSnowTrail;
    }

    public void Play()
    {    

        if(_activeSnowTrail == null)
        {
            return;
        }

        // Only components on the trail object itself are collected; with none, Play leaves the
        // trail untouched and _playing unchanged.
        ParticleSystem[] particleSystem = _activeSnowTrail.GetComponents<ParticleSystem>();

        if (particleSystem == null || particleSystem.Length <= 0)
        {
            return;
        }
        
        _activeSnowTrail.gameObject.SetActive(true);

        foreach (ParticleSystem item in particleSystem)
        {
            item.Play();
        }
        _playing = true;
    }

    public void Stop()
    {
        if (_activeSnowTrail == null)
        {
            return;
        }

        ParticleSystem[] particleSystem = _activeSnowTrail.GetComponents<ParticleSystem>();
        if (particleSystem == null || particleSystem.Length <= 0)
        {
            return;
        }
        foreach (ParticleSystem item in particleSystem)
        {
            item.Stop();
        }
        _playing = false;
        // Turned off only when it has particle systems, because the early return above skips this.
        _activeSnowTrail.gameObject.SetActive(false);
    }


    public bool IsPlaying
    {
        get
        {
            return _playing;
        }
    }
}
