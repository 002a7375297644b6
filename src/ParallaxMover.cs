/*
 * Scrolls this object's material texture so it moves as a parallax layer behind the terrain. Awake
 * finds the terrain handler and renderer, and Start then reads the terrain mesh size and the
 * material's texture scale. Each Update adds the terrain speed to a running distance, smooths it,
 * turns it into a wrapped texture offset and writes that to the material.
 */
using UnityEngine;

public class ParallaxMover : MonoBehaviour {
    public float _Distance;
    public Vector2 _SpeedMultiplier = new Vector2(1f, 0f);
    /// <summary>
    /// Positive per-axis terrain speeds below this value are raised to it, so slow terrain still
    /// scrolls the layer; zero and negative speeds are left unchanged.
    /// </summary>
    public Vector2 _MinCap = new Vector2(1f, 0f);
    public Vector2 _SpanSize = new Vector2(10f, 0f);
    public int _UVSnapResolution;

    private Vector2 _offset;
    private GameTerrainHandler _terrainHandler;
    private Vector2 _scalingFactor;

    //Setting UV coordinates
    public Vector2 _uvLeftTop;
    public Vector2 _uvRightBottom;

    private Renderer _Renderer;

    private Vector3 _dist;
    private Vector3 _smoothedDist;

    void Awake() {
        _terrainHandler = FindObjectOfType<GameTerrainHandler>();
        _Renderer = GetComponent<Renderer>();
    }

    /// <summary>
    /// Rewrites a four-vertex quad's UVs from the two corner fields, flipping y through 1 - y; any
    /// other vertex count leaves the mesh untouched.
    /// </summary>
    private void UpdateMeshUV() {
        Mesh pM = GetComponent<MeshFilter>().mesh;
        if(pM == null
        || pM.vertexCount != 4) {
            return;
        }

        Vector2[] uvs = new Vector2[4];
        uvs[0].x = _uvLeftTop.x;
        uvs[0].y = 1f - _uvRightBottom.y;

        uvs[1].x = _uvRightBottom.x;
        uvs[1].y = 1f - _uvLeftTop.y;

        uvs[2].x = _uvRightBottom.x;
        uvs[2].y = 1f - _uvRightBottom.y;

        uvs[3].x = _uvLeftTop.x;
        uvs[3].y = 1f - _uvLeftTop.y;

        pM.uv = uvs;
    }

    void Start() {
        // Overwrites the inspector span with the terrain mesh lengths; the scaling factor is the
        // material's texture scale, which CalculateOffset multiplies into the distance.
        _SpanSize = new Vector2(_terrainHandler._terrainMesh._LengthX, _terrainHandler._terrainMesh._LengthY);
        _scalingFactor = _Renderer.material.mainTextureScale;
    }

    void Update() {
        if (_terrainHandler == null) {
            return;
        }

        Vector3 terrainSpeed;
        terrainSpeed = _terrainHandler.GetTerrainSpeed();

        if (terrainSpeed.x > 0 && terrainSpeed.x < _MinCap.x) {
            terrainSpeed.x = _MinCap.x;
        }
        if (terrainSpeed.y > 0 && terrainSpeed.y < _MinCap.y) {
            terrainSpeed.y = _MinCap.y;
        }
        _dist += terrainSpeed;
        // Moves the smoothed distance halfway to the true distance each frame, so a speed jump
        // eases in over a few frames.
        _smoothedDist = Vector3.Lerp(_smoothedDist, _dist, 0.5f);

        _offset = CalculateOffset(_smoothedDist);
        TransformObjectUV(_offset);
    }

    Vector2 CalculateOffset(Vector3 dist) {
        // Dividing by |_Distance| + 1 makes farther layers move slower. For example, _Distance 3,
        // scale and multiplier 1, and dist.x 20 give 5; with span 10, 5 % 10 / 10 gives 0.5, since
        // the snap resolution multiplies both sides and cancels.
        dist.x = dist.x * _scalingFactor.x * _SpeedMultiplier.x / (Mathf.Abs(_Distance) + 1f);
        dist.y = dist.y * _scalingFactor.y * _SpeedMultiplier.y / (Mathf.Abs(_Distance) + 1f);

        Vector2 offset;
        offset.x = ((dist.x) % _SpanSize.x) * _UVSnapResolution / (_SpanSize.x * _UVSnapResolution);
        offset.y = ((dist.y) % _SpanSize.y) * _UVSnapResolution / (_SpanSize.y * _UVSnapResolution);
        return offset;
    }

    float CircularClamp(float val, float lower = 0f, float higher = 1f) {
        if (val > higher) {
            return lower + (val - higher);
        } else if (val < lower) {
            return higher + (val - lower);
        }
        return val;
    }

    void TransformObjectUV(Vector2 offset) {
        _Renderer.material.mainTextureOffset = offset;
    }
    public void RestartGame() {
        // Rereads mesh size and texture scale; the accumulated distance is kept.
        Start();
    }
}
