/*
 * Scales a main-screen object by how far its x lies from a fixed centre, shrinking it toward the
 * edges. Its animators run only while it sits at that centre; anywhere else they are frozen on
 * their first frame.
 */
using UnityEngine;

public class MainScreenScalerAndAnimator : MonoBehaviour {

    public float _Epicenter;
    public float _Spread;
    public float _MinScale;
    public float _MaxScale;
    public Animator _Anim;

    public Animator _Anim1;

    void Awake()
    {
        // Child 0 must carry a Puppet2D_GlobalControl. Child 1 is optional and gets the same layer
        // when present.
        Puppet2DHelper.SetSortingLayer(transform.GetChild(0).GetComponent<Puppet2D_GlobalControl>(), "parallax");
        if (transform.childCount > 1)
        {
            Puppet2DHelper.SetSortingLayer(transform.GetChild(1).GetComponent<Puppet2D_GlobalControl>(), "parallax");
        }
    }

    void Update()
    {
        // Clamping to ±_Spread keeps the normalized distance within 0..1. For example, epicenter
        // 0, spread 4 and x 2 give 0.5.
        float _PosX = Mathf.Clamp(transform.position.x - _Epicenter, -_Spread, _Spread);
        float _EffectedValue = Mathf.Abs(_PosX) / _Spread;
        if (Mathf.Abs(_EffectedValue) < 0.001f)
        {
            // Resuming is requested through RunLater with 0.1 s, and the request is issued again
            // on every frame the object stays centred.
            this.RunLater(0.1f, () => {
                _Anim.speed = 1;
                if (_Anim1 != null)
                {
                    _Anim1.speed = 1;
                }
            });
        }
        else
        {
            // Off centre, the current state restarts at time 0 and is frozen on every frame, so it
            // holds its first frame.
            _Anim.Play(_Anim.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, 0f);
            _Anim.speed = 0f;
            if (_Anim1 != null)
            {
                _Anim1.speed = 0f;
            }
        }
        // Gives max at the centre and min at the spread edge. With distance 0.5, max 1.2 and min
        // 0.8, the scale is 1.0.
        float _Scale = Mathf.Lerp(_MaxScale, _MinScale, _EffectedValue);
        if (_Scale >= _MinScale)
        {
            transform.localScale = new Vector3(_Scale, _Scale, 1);
        }
    }
}
