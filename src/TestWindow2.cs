/*
 * Component whose per-frame Update does nothing.
 */
using UnityEngine;
using PelviVex.Core.UI;


public class TestWindow2 : MonoBehaviour {

    void Update () {
    }
}
