using UnityEngine;

public class Constants : MonoBehaviour {

    /// <summary>
    /// Plain int state codes, which must stay distinct from each other.
    /// </summary>
    public const int NORMAL_STATE = 0;
    public const int HURT_STATE = 1;
    public const int DEAD_STATE = 2;

    // Use this for initialization
    void Start () {
        
    }
    
    // Update is called once per frame
    void Update () {
        
    }
}
