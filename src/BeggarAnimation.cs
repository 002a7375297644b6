/*
 * Sets the animator's "BheemPassed" flag once the player's virtual x moves past that of the
 * SpawnableObject above this one, and clears it again every time the object is enabled.
 */
using UnityEngine;

public class BeggarAnimation : MonoBehaviour
{
    public Animator _beggarAnimator;
    private SpawnableObject _Self;

    void Awake()
    {
        _Self = transform.GetComponentInParent<SpawnableObject>();
    }

    void OnEnable()
    {
        ResetAnimation();
    }

    void Start()
    {


    }

    void Update()
    {
        if (PlayerUtil.VirtualPosition().x > _Self.GetVirtualPosition().x)
        {
            _beggarAnimator.SetBool("BheemPassed", true);
        }
    }

    void ResetAnimation()
    {
        _beggarAnimator.SetBool("BheemPassed", false);
    }


}
