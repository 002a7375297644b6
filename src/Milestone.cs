/*
 * Drives a distance marker on a spawned track object: it hides itself on enable, is shown with a
 * label when SetMilestoneDistance is called, and fires its focus event once when the player gets
 * near. Update skips markers on shadow terrain or too far off vertically, then triggers when the
 * player is within _TriggerDistance before the marker or past it.
 */
using UnityEngine;

public class Milestone : MonoBehaviour
{
    public TextMesh _DistTextRef;
    public float _TriggerDistance = 10;
    public float _YDistanceThreshold = 100;
    public GameObject _TerrainEffectorRef;
    private bool _triggered = false;
    public GameManager.FocusEvent _FocusEvent;
    private SpawnableObject _spawnableObjectRef;

    public bool _FirePotState;
    public GameObject _FirePots;
    private GameTerrainHandler _GameTerrainHandlerRef;
    bool _StartedAudio = false;

    void Awake()
    {
        _spawnableObjectRef = GetComponentInParent<SpawnableObject>();
        _GameTerrainHandlerRef = GameObject.FindObjectOfType<GameTerrainHandler>();
    }

    void OnDisable()
    {
        _spawnableObjectRef.IsPossibleMilestone = false;
    }

    void OnEnable()
    {
        _triggered = false;
        EnableMilestone(false);
        _StartedAudio = false;
    }

    void EnableMilestone(bool state)
    {
        GetComponent<Collider2D>().enabled = state;
        _TerrainEffectorRef.SetActive(state);
        foreach (Transform t in transform)
        {
            t.gameObject.SetActive(state);
        }
        // Runs after the child loop, so the fire pots follow _FirePotState whether the milestone
        // is shown or hidden.
        _FirePots.SetActive(_FirePotState);
    }

    public void SetMilestoneDistance(int dist)
    {
        if(_DistTextRef == null)
        {
            return;
        }
        EnableMilestone(true);
        // Integer division: 1257 becomes 125, shown as "125m".
        dist /= 10;
        _DistTextRef.text = dist + "m";
    }

    void Update()
    {
        if (_triggered || _spawnableObjectRef.IsOnShadowTerrain())
            return;

        //check Y axis
        if (Mathf.Abs(PlayerUtil.VirtualPosition().y - _spawnableObjectRef.GetVirtualPosition().y) > _YDistanceThreshold)
            return;


        //trigger if near
        if (PlayerUtil.VirtualPosition().x - _spawnableObjectRef.GetVirtualPosition().x < -_TriggerDistance)
            return;

        // E.g. marker x 500, _TriggerDistance 10: player x 489 gives -11 and waits; 490 gives -10
        // and triggers, as does any larger x.
        _triggered = true;
        GameManager.Instance.StartFocus(_FocusEvent);
        
        // Checked only on the triggering frame; if the marker is out of view then, no sound plays
        // until it is enabled again.
        if(_GameTerrainHandlerRef.IsInView(_spawnableObjectRef.GetVirtualPosition()) && !_StartedAudio )
        {
            _StartedAudio = true;
            SoundManager.PlayEffect(SoundEffects.FIREPOT);
        }
    }

}
