/*
 * Snapshots the active state of each direct child once, in Awake, so that Restore can put it back
 * after DisableAll has hidden every child.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameHUDHelper : MonoBehaviour {

    public JumpButtonHandler _ButtonHandlerRef;

    private bool _initialized = false;
    /// <summary>
    /// Keyed by child Transform and filled only by Initialize.
    /// </summary>
    private Dictionary<Transform, bool> _initialSetup = new Dictionary<Transform, bool>(); 

    void Awake()
    {
        if(this._initialized == false)
        {
            this.Initialize();
            this._initialized = true;
        }
    }

    private void Initialize()
    {
        foreach (Transform child in transform)
            _initialSetup[child] = child.gameObject.activeSelf;
    }

    public void Restore()
    {
        // Children added after Awake have no saved entry, so indexing them throws
        // KeyNotFoundException.
        foreach (Transform child in transform)
            child.gameObject.SetActive(_initialSetup[child]);
    }

    public void DisableAll() {
        foreach (Transform child in transform)
            child.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start () 
    {
	
    }
	
    // Update is called once per frame
    void Update () 
    {
	
    }

}
