/*
 * Plays a quarter-turn spin on a set of transforms, each in its own coroutine, and makes any
 * Button on them non-interactable while it runs. Resting rotations are captured at wake-up and
 * restored when the component is disabled.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class RotationAnimationHandler : MonoBehaviour
{
    public Transform[] targets;
    private Quaternion[] _TargetRotations;
    public float _Speed;
    
    void Awake()
    {
        _TargetRotations = new Quaternion[targets.Length];
        for (int i = 0; i < targets.Length; i++)
        {
            _TargetRotations[i] = targets[i].rotation;
        }
    }

    public void InitiateRotationAnim()
    {
        for (int i = 0; i < targets.Length; i++)
        {
            StartCoroutine(RotateCR(targets[i]));
        }
    }

    private IEnumerator RotateCR(Transform target)
    {
        ToggleButton(target, false);
        Quaternion originalRotation = target.rotation;
        // Each target jumps to -90 degrees about z, waits 0.1 seconds, then turns back at _Speed
        // degrees per second until 90 degrees are covered, and finally snaps to its original
        // rotation so any overshoot from the last frame is removed.
        target.rotation = originalRotation * Quaternion.Euler(0f, 0f, -90);
        float mag = 90.0f;
        float init = 0.0f;
        Vector3 outval = target.localRotation.eulerAngles;
        
        yield return new WaitForSeconds(0.1f);

        while (init < mag)
        {
            outval = Vector3.forward * Time.deltaTime * _Speed;
            init += outval.z;
            target.Rotate(outval);
            yield return null;

        }
        target.rotation = originalRotation;
        yield return null;
        ToggleButton(target, true);
    }

    void OnDisable()
    {
        for (int i = 0; i < targets.Length; i++)
        {
            // Restores the captured rotations and interactivity in case a spin was cut short.
            targets[i].rotation = _TargetRotations[i];
            ToggleButton(targets[i], true);
        }
    }

    private void ToggleButton(Transform objectToDisable, bool status)
    {
        if (objectToDisable.GetComponent<Button>() != null)
            objectToDisable.GetComponent<Button>().interactable = status;
    }
}
