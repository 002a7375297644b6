/*
 * Test harness that shows the first of three UIWindows on start and exposes a method to show each
 * one, for example from buttons.
 */
using UnityEngine;
using PelviVex.Core.UI;

public class UI_Tester : MonoBehaviour
{

    public UIWindow _win1;
    public UIWindow _win2;
    public UIWindow _win3;

    // Use this for initialization
    void Start()
    {
        // Window 1 is shown as soon as the component starts.
        ShowWindow1();
    }

    public void ShowWindow1()
    {
        _win1.Show();
    }

    public void ShowWindow2()
    {
        _win2.Show();
    }

    public void ShowWindow3()
    {
        _win3.Show();
    }
}
