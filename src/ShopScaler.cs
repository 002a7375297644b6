/*
 * Each frame, scales the object by its world x distance from _Epicenter, full size at the
 * epicenter and shrinking linearly to _MinScale at _Spread away. When _IsRankUp is set, a fixed
 * scale and local position replace this.
 */
using UnityEngine;

public class ShopScaler : MonoBehaviour {

	public float _Epicenter;
	public float _Spread;
	public float _MinScale;
	public float _MaxScale;
    [HideInInspector]
    public bool _IsRankUp;
    public float _RankUpScale;
    public Vector3 _RankUpPositionOffset;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        if (_IsRankUp == false) {
            // With epicenter 0, spread 4 and x 2, the factor is 0.5 and the scale lands midway
            // between max and min. At x 10 the distance is clamped to 4, which gives _MinScale.
            float distance = Mathf.Clamp(transform.position.x - _Epicenter, -_Spread, _Spread);
            float factor = Mathf.Abs(distance) / _Spread;
            float scale = Mathf.Lerp(_MaxScale, _MinScale, factor);

            transform.localScale = new Vector3(scale, scale, 1f);
        }
        else
        {
            transform.localScale = new Vector3(_RankUpScale, _RankUpScale, _RankUpScale);
            transform.localPosition = _RankUpPositionOffset;
        }
    }
}
