using UnityEngine;

/// <summary>
/// Has no behaviour yet.
/// </summary>
public class DailyRewardsCarouselHandler : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
