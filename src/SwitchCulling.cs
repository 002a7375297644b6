using UnityEngine;

/// <summary>
/// Keeps the local z scale negative while the control reports flip and positive otherwise,
/// preserving its magnitude.
/// </summary>
public class SwitchCulling : MonoBehaviour {
	
	private Puppet2D_GlobalControl _globalControlRef;

	// Use this for initialization
	void Awake () {
		_globalControlRef = this.GetComponent<Puppet2D_GlobalControl>();
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void LateUpdate () {
		// Without the control component nothing is changed.
		if (_globalControlRef == null) {
			return;
		}
		
		Vector3 scale = this.transform.localScale;
		if (_globalControlRef.flip) {
			if (scale.z > 0f) {
				scale.z = -1f * Mathf.Abs(scale.z);
			}
		} else {
			if (scale.z < 0f) {
				scale.z = Mathf.Abs(scale.z);
			}
		}
		
		this.transform.localScale = scale;
	}
}
