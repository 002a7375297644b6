using UnityEngine;
using UnityEngine.UI;
using BestHTTP;
using BestHTTP.JSON;
using AddaAPIModel;

/// <summary>
/// Empty placeholder behaviour: Start and Update do nothing, so attaching it changes nothing.
/// </summary>
public class Sample : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
