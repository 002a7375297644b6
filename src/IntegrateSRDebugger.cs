/*
 * Scene component whose Awake is empty, so attaching it has no effect.
 */
using UnityEngine;
using SRF;

public class IntegrateSRDebugger : MonoBehaviour {

	void Awake () {
	}

}
