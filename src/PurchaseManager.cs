using UnityEngine;

/// <summary>
/// Its Start and Update methods are empty, so this component adds no behaviour when attached.
/// </summary>
public class PurchaseManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
