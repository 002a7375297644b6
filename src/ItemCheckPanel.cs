/*
 * Shows a count as a row of check marks: CheckItem turns on the first val marks and turns off the
 * rest, and Reset turns every mark off.
 */
using UnityEngine;

public class ItemCheckPanel : MonoBehaviour {

	public GameObject[] _CheckMarks;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void CheckItem (int val) {

		if (_CheckMarks.Length <= 0) {
			return;
		}

		if (val < 0) {
			val = 0;
		}

		// Clamping keeps val within 0..Length: val 7 with 5 marks shows all 5, and val -2 shows
		// none.
		if (val > _CheckMarks.Length) {
			val = _CheckMarks.Length;
		}

		for (int i = 0; i < _CheckMarks.Length; i++) {
			if (i < val) {
				_CheckMarks[i].SetActive (true);
			} else {
				_CheckMarks[i].SetActive (false);
			}
		}


	}

	public void Reset () {
		if (_CheckMarks.Length <= 0) {
			return;
		}
		
		for (int i = 0; i < _CheckMarks.Length; i++) {
			_CheckMarks[i].SetActive (false);
		}
	}
}
