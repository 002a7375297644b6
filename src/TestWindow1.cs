/*
 * Component whose Awake does nothing.
 */
using UnityEngine;
using PelviVex.Core.UI;

public class TestWindow1 : MonoBehaviour
{
    void Awake() { }
}
