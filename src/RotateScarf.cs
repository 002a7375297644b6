/*
 * A component whose Start and Update bodies are empty, so it runs no logic.
 */
using UnityEngine;

public class RotateScarf : MonoBehaviour {

    void Start () {
        
    }
    
    void Update () {
    }
}
