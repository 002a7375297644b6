using UnityEngine;

public class ArtTest : MonoBehaviour {

	public GameObject _BheemKaBaap;
	public GameObject _Bheem;
	public Sprite _Character;

	private Animator _Animator;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Runs every frame, so the first child stays hidden; throws if there is none.
		_BheemKaBaap.transform.GetChild (0).gameObject.SetActive (false);
	}
}
