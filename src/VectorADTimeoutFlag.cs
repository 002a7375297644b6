/*
 * Forwards an animation-complete callback to VectorADHandler.OnAdPlayComplete.
 */
using UnityEngine;

public class VectorADTimeoutFlag : MonoBehaviour {
	public void OnAnimComplete(){
		VectorADHandler.OnAdPlayComplete ();
	}

}
