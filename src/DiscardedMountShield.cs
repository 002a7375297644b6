/*
 * Animates an object drifting out of view. Its position, z rotation and uniform scale are kept in
 * the terrain's virtual space and advanced each frame by the drift rates. The position is then
 * mapped to view space, and the object destroys itself once it leaves the view.
 */
using UnityEngine;

public class DiscardedMountShield : MonoBehaviour {

	private Vector3 _vpos;
	private float _rot;
	private float _scale;

	private Vector3 driftVelocity = new Vector3(-10, -10, 0);
	private float driftRotation = 200;
	private float driftScale = -5f;

	void Start () {
		// The world position is converted once here, so Update works only in virtual coordinates.
		_vpos = GameTerrainHandler.GetPositionInVirtualSpace(transform.position);
		_rot = transform.rotation.eulerAngles.z;
		_scale = transform.localScale.x;
	}

	public void SetDriftParams(Vector3 vel, float rot, float scale)
	{
		driftVelocity = vel;
		driftRotation = rot;
		driftScale = scale;
	}

	void Update () {
		_vpos += driftVelocity * GameManager.SmoothDeltaTime;
		_rot += driftRotation * GameManager.SmoothDeltaTime;
		_scale += driftScale * GameManager.SmoothDeltaTime;

		if(!GameTerrainHandler.IsVirtualPosInView(_vpos))
		{
			Destroy(gameObject);
			return;
		}

		Vector3 pos = GameTerrainHandler.GetPositionInViewSpace(_vpos);
		pos.z = 0;
		transform.position = pos;

		transform.rotation = Quaternion.Euler(Vector3.forward * _rot);
		transform.localScale = Vector3.one * _scale;
	}
}
