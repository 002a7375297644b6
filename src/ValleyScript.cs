/*
 * Shows this valley hazard and turns on its collider only while the terrain reports the player's
 * virtual position as inside a valley, and ends the run when the player's collider overlaps it.
 * Awake gathers the parent spawnable, renderer and box collider, and Start takes the player's
 * collider, so Update relies on both having run.
 */
using UnityEngine;
using UnityEngine.UI;

public class ValleyScript : MonoBehaviour
{
    Renderer _renderer;
    ColliderObject _colliderAssistant;
    ColliderObject _playerColliderRef;
    SpawnableObject _SpawnableObjectRef;

    /// <summary>
    /// Maps the parent spawnable's type to the valley size passed to the player; any other type
    /// gives none.
    /// </summary>
    static public ValleyType SpawnableTypeToValleyType(SpawnableObjectType type)
    {
        if (type == SpawnableObjectType.ValleyObject)
        {
            return ValleyType.SmallValley;
        }
        else if (type == SpawnableObjectType.ValleyObjectLarge)
        {
            return ValleyType.LargeValley;
        }

        return ValleyType.none;
    }

    void Awake()
    {
        _SpawnableObjectRef    = GetComponentInParent<SpawnableObject>();
        _renderer              = GetComponent<Renderer>();
        _colliderAssistant     = new ColliderObject(GetComponent<BoxCollider2D>());
    }
    void Start()
    {
        _playerColliderRef     = PlayerUtil.ThePlayerController().GetColliderObject();
    }
    // Update is called once per frame
    void Update()
    {
        CheckAndEnableRenderer();

        _colliderAssistant.UpdateBounds();
        if (_colliderAssistant.Check(_playerColliderRef))
        {
            // Sets the game-over reason before the fall transition and the death event are raised.
            GameManager.Instance.SetGameOverReason(GameOverReason.VALLEY);
            // The fall receives the spawnable's virtual position and its mapped valley size.
            PlayerUtil.ThePlayerController().TransitionToFallingInValley(new ValleyPointsInfo(_SpawnableObjectRef.GetVirtualPosition(), SpawnableTypeToValleyType(_SpawnableObjectRef._Type)));
            SimpleEventManager.NotifyEvent(GameEvents.Player_Died);
        }
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    void EnableRenderers(bool state)
    {
        _colliderAssistant.Enable(state);
        _renderer.enabled = state;
    }

    /// <summary>
    /// Collider and renderer are switched together every frame, so a hidden valley cannot trigger a
    /// fall.
    /// </summary>
    void CheckAndEnableRenderer()
    {
        Vector3 playerVirtualPos    = PlayerUtil.VirtualPosition();
        if (GameTerrainHandler.GetReference().IsPosInValleyPosition(playerVirtualPos))
        {
            EnableRenderers(true);
        }
        else
        {
            EnableRenderers(false);
        }
    }
}
