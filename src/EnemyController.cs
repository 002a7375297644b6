using UnityEngine;

/// <summary>
/// The chasing enemy. It runs the EnemyState machine: at the start of a run it chases the player,
/// slides out of view when told, slides back into view when the player falls, and moves in to
/// kill when the player falls while chased. The handler lists are plain delegate fields, since
/// the states raise them from outside.
/// </summary>
[RequireComponent(typeof(FollowsPlayer))]
public class EnemyController : MonoBehaviour, IMovabaleObject
{
    public System.Action _GoingToChaseHandlers = () => { };
    public System.Action _StoppedChasingHandlers = () => { };
    public System.Action _ReachedToKillPlayerHandlers = () => { };
    public System.Action _SlidingIntoViewHandlers = () => { };

    public Vector3 _VirtualSpacePosition;
    public Vector3 _UprightDirection = Vector3.up;
    // How far behind the player the enemy is.
    public float _Distance;

    EnemyState _State;
    FollowsPlayer _FollowsPlayer;
    GameTerrainHandler _Helper;
    GameManager _GameManager;

    private void Awake()
    {
        _FollowsPlayer = GetComponent<FollowsPlayer>();
        // The states are static and built once; repeat plays reuse them.
        PlayLoop.OnFirstPlay(() =>
        {
            _Helper = FindObjectOfType<GameTerrainHandler>();
            _GameManager = FindObjectOfType<GameManager>();
            EnemyState.NOT_THERE           = new NotThere(_FollowsPlayer, _Helper, this);
            EnemyState.SLIDING_INTO_VIEW   = new SlidingIntoView(_FollowsPlayer, this);
            EnemyState.SLIDING_OUT_OF_VIEW = new SlidingOutOfView(_FollowsPlayer, this);
            EnemyState.CHASING             = new ChasingPlayer(_FollowsPlayer, this);
            EnemyState.KILLING             = new KillingPlayer(_FollowsPlayer, this);
        });
        PlayLoop.OnRepeatPlay(() =>
        {
            if (PlayerUtil.IsEnemyDisabled())
            {
                // A run without the enemy (a challenge) after one with it parks it out of view.
                if (_State != EnemyState.NOT_THERE)
                {
                    _State = EnemyState.NOT_THERE;
                    _State.Enter();
                }
                return;
            }
            StartChasing();
            _Distance = _FollowsPlayer._ChaseDistance;
            _FollowsPlayer.ChasePlayer(0.0f, ref _VirtualSpacePosition, ref _UprightDirection, ref _Distance);
        });
    }

    /// <summary>
    /// Puts the enemy straight into the chase, without raising the chase handlers: a run starts,
    /// and a revive resumes, with the enemy already behind the player.
    /// </summary>
    private void StartChasing()
    {
        if (_State == null)
        {
            _Helper.RegisterMovableObject(this);
        }
        else if (_State == EnemyState.NOT_THERE)
        {
            _State.Exit();
        }
        _State = EnemyState.CHASING;
    }

    private void Transition(EnemyState toState)
    {
        _State.Exit();
        _State = toState;
        _State.Enter();
    }

    private void Update()
    {
        if (_State == null || !_GameManager.IsReadyToPlay())
        {
            return;
        }
        EnemyState newState = _State.Update(GameManager.SmoothDeltaTime, ref _VirtualSpacePosition, ref _UprightDirection, ref _Distance);
        if (newState != _State)
        {
            Transition(newState);
        }
    }

    private void LateUpdate()
    {
        if (_State != null && _State != EnemyState.NOT_THERE)
        {
            transform.up = _UprightDirection;
        }
    }

    public void SlideOutOfView()
    {
        if (_State == EnemyState.CHASING)
        {
            Transition(EnemyState.SLIDING_OUT_OF_VIEW);
        }
    }

    public void SlideIntoView()
    {
        if (_State == null || _State == EnemyState.SLIDING_INTO_VIEW || _State == EnemyState.KILLING)
        {
            return;
        }
        if (_State == EnemyState.NOT_THERE)
        {
            _Distance = _FollowsPlayer._OutOfViewDistance;
        }
        Transition(EnemyState.SLIDING_INTO_VIEW);
    }

    public void MoveInToKill()
    {
        if (_State == null || _State == EnemyState.KILLING)
        {
            return;
        }
        if (_State == EnemyState.NOT_THERE)
        {
            _Distance = _FollowsPlayer._OutOfViewDistance;
        }
        Transition(EnemyState.KILLING);
    }

    /// <summary>
    /// The player is revived where he was caught: the enemy lets go and drops back to the chase.
    /// </summary>
    public void RevivePlayer()
    {
        if (_State == null)
        {
            return;
        }
        StartChasing();
    }

    public Vector3 GetVirtualPosition()
    {
        return _VirtualSpacePosition;
    }

    public Transform GetTransform()
    {
        return transform;
    }
}
