/*
 * Scrolls a row of background child sprites sideways at a reduced share of the terrain speed and
 * shifts them vertically against the player's height above ground. The children are kept as a
 * contiguous chain that starts at a lead X, and the lead wraps back by one tile width so the row
 * appears endless.
 */
using UnityEngine;

public class BgSpritesHandler : MonoBehaviour {

    public float _RatioY;
    public float _SpeedReduction = .1f;
    public float _AlignmentOffset = .15f;    

    Vector2 _size;
    float _limit;
    float _shiftX;

    float _leadX;

    GameTerrainHandler _terrainHandlerRef;

    void Awake() {
    
        
    }

    void Start() {

        _terrainHandlerRef = FindObjectOfType<GameTerrainHandler>();

        // The first child's scaled sprite size is used as the width of every tile.
        _size = GetBounds(transform.GetChild(0));
        // Example: three children 10 units wide give a limit of 10 and, with the default offset, a
        // spacing of 9.85, so the lead starts at -10.
        _limit = _size.x * (transform.childCount - 1) / 2;
        _shiftX = _size.x - _AlignmentOffset;

        _leadX = -_limit;

        PositionAll(_leadX, GetYShift());
        
    }

    float GetYShift() {

        // The higher the player is, the lower the background sits, scaled by _RatioY.
        return -PlayerUtil.HeightFromGround() * _RatioY;
        
    }

    Vector2 GetBounds(Transform trans) {
        
        var sprite = trans.GetComponent<SpriteRenderer>().sprite; 
        
        return new Vector2(sprite.bounds.size.x * trans.localScale.x, 
                           sprite.bounds.size.y * trans.localScale.y);

    }

    void PositionAll(float xpos, float ypos) {

        var x = transform.GetChild(0).localPosition;
        x.x = xpos;
        x.y = ypos; 
        transform.GetChild(0).localPosition = x;

        // Each child is placed one spacing to the right of the previous child, so slightly
        // overlapping tiles follow the lead.
        for (int i = 1; i < transform.childCount; i ++) {

            x = transform.GetChild(i - 1).localPosition;
            x.x += _shiftX;
            x.y = ypos;
            transform.GetChild(i).localPosition = x;

        }

    }

    // Update is called once per frame
    void Update() {

        if (_terrainHandlerRef == null) return;

        _leadX += (-_terrainHandlerRef.GetTerrainSpeed().x * _SpeedReduction) * GameManager.TimeScale;
        
        // With a limit of 10, once the lead drops below -15 it jumps right by one spacing, and the
        // chain looks unchanged.
        if (_leadX < -1.5f * _limit)
            _leadX += _shiftX;
            
        PositionAll(_leadX, GetYShift());
        
    }
}
