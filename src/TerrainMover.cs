/*
 * Each frame, once the game is ready, advances the virtual-space position, upright direction and
 * velocity through MovesOnTerrain by reference, then points the transform's up along the new
 * upright direction.
 */
using UnityEngine;

[RequireComponent(typeof(MovesOnTerrain))]
public class TerrainMover : MonoBehaviour
{
    public Vector3 _VirtualSpacePosition;
    public Vector3 _UprightDirection;
    public Vector3 _CurVelocity;
    MovesOnTerrain _MovesOnTerrain;
    GameManager _GameManager;

    void Start() {
        _MovesOnTerrain = GetComponent<MovesOnTerrain>();
        // Needs a scene object named exactly "GameManager" that carries a GameManager component.
        _GameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    void Update() {
        if (!_GameManager.IsReadyToPlay()) {
            return;
        }
        _MovesOnTerrain.MoveOnGround(GameManager.DeltaTime, ref _VirtualSpacePosition, ref _UprightDirection, ref _CurVelocity);
        transform.up = _UprightDirection;
    }
}
