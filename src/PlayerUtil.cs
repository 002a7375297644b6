/*
 * Static helpers for the player: lookups of the player object and its components cached in static
 * fields, and math that adjusts position, up direction and velocity passed by ref.
 * HeightFromGround computes at most once per frame and reuses the value. IsEnemyDisabled reads the
 * enemy helper's setting on its first call and caches it.
 */
using UnityEngine;

public static class PlayerUtil
{
    static GameObject _Player;
    static GameTerrainHandler _TerrainHandler;
    static PlayerController _PlayerController;
    static PlayerMountController _PlayerMountController;
    static int _LastKnownFC;
    static float _LastKnownHt;
    static private PlayerEnemySyncHelper _playerEnemySynchHelper;
    static private bool _cachedEnemyDisabledState;

    /// <summary>
    /// Each call turns the up direction 30% of the way toward nUpDir, whatever dT is; a 90°
    /// difference becomes 27° turned and 63° left.
    /// </summary>
    public static void AdjustUpDir(ref Vector3 upDir, Vector3 nUpDir, float dT)
    {
        upDir = Quaternion.Slerp(Quaternion.identity, Quaternion.FromToRotation(upDir, nUpDir), 0.3f) * upDir;
    }

    static private GameObject gameObjectForRotateAround = null;
    /// <summary>
    /// aroundPt is in the player's frame, with x along HardRight of up and y along up. A hidden
    /// GameObject, created once and reused, is rotated about that point by the angle between the
    /// two up directions, and its new position becomes pos. Up is then set exactly to nUpDir.
    /// </summary>
    public static void RotateUpDirAround(ref Vector3 pos, ref Vector3 upDir, Vector3 nUpDir, Vector3 aroundPt)
    {
        Vector3 aroundVec = aroundPt.x * upDir.HardRight() + aroundPt.y * upDir;
        if (gameObjectForRotateAround == null)
        {
            gameObjectForRotateAround = new GameObject();
        }
        Transform orgTransform = gameObjectForRotateAround.transform;
        orgTransform.position = pos;
        orgTransform.up = upDir;
        orgTransform.RotateAround(pos + aroundVec, Vector3.Cross(upDir, nUpDir), Vector3.Angle(nUpDir, upDir));
        pos = orgTransform.position;
        upDir = nUpDir;
    }

    public static void PositionPlayerForFallen(ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV, Vector3 hitPos, Vector3 hitNorm)
    {
        pos = hitPos;
        upDir = hitNorm;
    }

    public static void ResumePlayerFromFallen(ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV)
    {
    }

    /// <summary>
    /// Up turns 90% of the way to the surface normal. Velocity keeps its speed but points along
    /// HardRight of the normal, so a speed of 100 stays 100 along the surface.
    /// </summary>
    public static void SnapPlayerToGround(float dT, ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV, Vector3 hitPos, Vector3 hitNorm)
    {
        pos = hitPos;

        upDir = Quaternion.Slerp(Quaternion.identity, Quaternion.FromToRotation(upDir, hitNorm), 0.9f) * upDir;
        curV = curV.magnitude * hitNorm.HardRight();
    }

    public static GameObject ThePlayer()
    {
        // Unity's overloaded truth test also treats a destroyed object as missing, so the tag
        // search runs again.
        if (_Player)
        {
            return _Player;
        }
        _Player = GameObject.FindGameObjectWithTag("Player");
        return _Player;
    }

    public static PlayerController ThePlayerController()
    {
        if (_PlayerController == null)
        {
            _PlayerController = ThePlayer().GetComponent<PlayerController>();
        }
        return _PlayerController;
    }

    public static PlayerMountController ThePlayerMountController()
    {
        if (_PlayerMountController == null)
        {
            _PlayerMountController = ThePlayer().GetComponent<PlayerMountController>();
        }
        return _PlayerMountController;
    }

    public static Vector3 VirtualPosition()
    {
        return ThePlayerController()._VirtualSpacePosition;
    }

    static GameTerrainHandler TheTerrainHandler()
    {
        // Early silent return if we got it already
        if (_TerrainHandler)
        {
            return _TerrainHandler;
        }

        _TerrainHandler = GameTerrainHandler.GetReference();
        return _TerrainHandler;
    }

    static float HeightFromGroundAt(Vector3 virtualPosition)
    {
        GameTerrainHandler terHandler = TheTerrainHandler();

        if (terHandler == null)
        {
            return 5.0f;
        }

        Vector3 posOnTerrain = Vector3.zero;
        Vector3 terrainSurfaceNormal = Vector3.up;
        terHandler.GetPlayerPositionAndNormalOnTerrain(
            virtualPosition,
            ref posOnTerrain,
            ref terrainSurfaceNormal);
        // The height is the vertical gap to the terrain point the handler returns for this
        // position.
        return virtualPosition.y - posOnTerrain.y;
    }

    public static float HeightFromGround()
    {
        // Time.frameCount changes once per frame, so repeated calls in the same frame reuse
        // _LastKnownHt.
        if (Time.frameCount != _LastKnownFC)
        {
            _LastKnownFC = Time.frameCount;
            _LastKnownHt = HeightFromGroundAt(ThePlayerController()._VirtualSpacePosition);
        }

        return _LastKnownHt;
    }

    public static float DistanceCovered()
    {
        GameTerrainHandler terHandler = TheTerrainHandler();
        if (terHandler == null)
        {
            Debug.LogError("Someone wants to know the distance covered before the game terrain handler is loaded! Telling them that its 0.0f.");
            return 0.0f;
        }
        return terHandler.GetDistanceCovered();        
    }

    public static void FreezePlayerPositionForBackflipTutorial()
    {
        ThePlayerController().FreezePlayerPositionForBackflipTutorial();
    }

    public static void UnfreezePlayerPositionForBackflipTutorial()
    {
        ThePlayerController().UnfreezePlayerPositionForBackflipTutorial();
    }

    /// <summary>
    /// Later changes to _DisableEnemy are not seen after the first call. Multiplayer mode counts as
    /// disabled on every call.
    /// </summary>
    public static bool IsEnemyDisabled()
    {
        if (_playerEnemySynchHelper == null)
        {
            _playerEnemySynchHelper = ThePlayerController().gameObject.GetComponent<PlayerEnemySyncHelper>();
            // The helper's setting is computed once and then cached. An inactive or disabled
            // helper counts as a disabled enemy.
            _cachedEnemyDisabledState = (_playerEnemySynchHelper._DisableEnemy || !_playerEnemySynchHelper.isActiveAndEnabled);
        }
        // A challenge run has no enemy: a fall there flickers and the run goes on.
        return _cachedEnemyDisabledState || GameManager.IsGameModeActive(GameMode.MULTI_PLAYER);
    }
}
