using UnityEngine;

public class ClockNeedleMover : MonoBehaviour {

    /// <summary>
    /// Degrees per second around Z. A negative value turns the hand clockwise.
    /// </summary>
    public int _ClockSpeed = -90;

    // Use this for initialization
    void Start () {
		
	}

    // Update is called once per frame
    void Update()
    {
        transform.Rotate (0, 0, _ClockSpeed*Time.deltaTime);
    }
}
