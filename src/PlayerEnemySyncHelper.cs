/*
 * Ties player falls to the chasing enemy. On first play it finds the EnemyController and
 * GameManager and subscribes to their stopped-chasing and reached-to-kill events. Every repeat
 * play and revive re-subscribes the going-to-chase handler and restarts the chase cooldown. A fall
 * or rock hit while the enemy is chasing sends it in to kill; otherwise the enemy slides into
 * view, and when it next starts chasing the player either resumes or, after a rock hit, is killed.
 * Once caught, the game ends after _PlayerStrangleDuration; with the enemy disabled, a fall simply
 * resumes the player after _ResumeTimeOnEnemyDisabled.
 */
using UnityEngine;

public class PlayerEnemySyncHelper : MonoBehaviour
{
    private PlayerController _PlayerController;
    private EnemyController _EnemyController;
    private GameManager _GameManager;

    /// <summary>
    /// Counts down in Update, and the enemy slides out once it drops below zero.
    /// CancelEnemySlideOut sets it to -1 to skip that.
    /// </summary>
    public float _EnemyChaseCooldown;
    public bool _DisableEnemy;
    private bool _CachedDisableEnemy;
    public float _ResumeTimeOnEnemyDisabled;
    private float _EnemyChaseCooldownRemaining;
    /// <summary>
    /// Set true on repeat play, revive and resume; set false when the enemy reports it stopped
    /// chasing.
    /// </summary>
    private bool _IsChasing;
    /// <summary>
    /// Set at game over, so the next restart or revive resets the enemy animation exactly once.
    /// </summary>
    private bool _SetAnimationResetTriggerOnRestart;

    public float _PlayerStrangleDuration;

    void Awake()
    {
        // With the enemy disabled nothing is subscribed and the enemy controller reference stays unset.
        if (PlayerUtil.IsEnemyDisabled())
        {
            _CachedDisableEnemy = true;
            _PlayerController = GetComponent<PlayerController>();
            return;
        }

        _CachedDisableEnemy = _DisableEnemy;
        PlayLoop.OnFirstPlay(() =>
        {
            _PlayerController = GetComponent<PlayerController>();
            _EnemyController  = FindObjectOfType<EnemyController>();
            _GameManager      = FindObjectOfType<GameManager>();
            _EnemyController._StoppedChasingHandlers += PlayerIsSafe;
            _EnemyController._ReachedToKillPlayerHandlers += EnemyCaughtPlayer;
        });
        PlayLoop.OnRepeatPlay(() =>
        {
            // Both handlers are removed before adding, so PlayerShouldResume is subscribed only
            // once and any death handler left by an earlier rock hit is dropped. Removing a
            // delegate that is not subscribed does nothing.
            _EnemyController._GoingToChaseHandlers -= PlayerShouldResume;
            _EnemyController._GoingToChaseHandlers -= AskPlayerToWaitForCertainDeath;
            _EnemyController._GoingToChaseHandlers += PlayerShouldResume;
            if (_SetAnimationResetTriggerOnRestart)
            {
                PlayerAnimationController.ResetEnemyState();
            }
            _IsChasing = true;
            _EnemyChaseCooldownRemaining = _EnemyChaseCooldown;
            _SetAnimationResetTriggerOnRestart = false;
        });
    }

    void Update()
    {
        if (!_GameManager)
        {
            Debug.LogWarning("GameManager not set");
            _GameManager = FindObjectOfType<GameManager>();
        }

        if (!_GameManager.IsReadyToPlay())
        {
            return;
        }

        // The slide-out fires only on the frame the countdown crosses below zero. For example,
        // 0.05 left with a frame of 0.1 gives -0.05, and the enemy slides out.
        if (_EnemyChaseCooldownRemaining > 0.0f)
        {
            _EnemyChaseCooldownRemaining -= GameManager.DeltaTime;
            if (_EnemyChaseCooldownRemaining < 0.0f)
            {
                _EnemyController.SlideOutOfView();
            }
        }
    }

    public void PlayerDidFall()
    {
        if (_CachedDisableEnemy)
        {
            Invoke("ResumePlayerFromDisabledEnemyState", _ResumeTimeOnEnemyDisabled);
        }
        else
        {
            // Started rolling while on ground. Didn't jump in time.
            CBHAAnalyticsHandler.CurrentGS.ReportWrongLanding();
            if (_IsChasing)
            {
                _EnemyController.MoveInToKill();
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Gameplay:DieWrongLand",1);
                CancelEnemySlideOut();
            }
            else
            {
                _EnemyController.SlideIntoView();
            }
        }
    }

    /// <summary>
    /// When the enemy is not chasing, the going-to-chase handler is swapped, so that when the enemy
    /// next starts chasing the player is killed instead of resumed.
    /// </summary>
    public void PlayerDidFallDueToRock()
    {
        if (PlayerUtil.IsEnemyDisabled())
        {
            return;
        }

        // Started stumbling. Just hit a rock.
        if (!_IsChasing)
        {
            _EnemyController._GoingToChaseHandlers -= PlayerShouldResume;
            _EnemyController._GoingToChaseHandlers += AskPlayerToWaitForCertainDeath;
            _EnemyController.SlideIntoView();
        }
        else
        {
            _EnemyController.MoveInToKill();
            CancelEnemySlideOut();
        }
    }

    public void KillPlayer()
    {
        _EnemyController.MoveInToKill();
    }

    public void AskPlayerToWaitForCertainDeath()
    {
        // The 0.01s Invoke runs MoveInToKill later, not inside the enemy's own event call.
        Invoke("KillPlayer", 0.01f);
        CancelEnemySlideOut();
    }

    private void CancelEnemySlideOut()
    {
        // -1 is below zero, so Update's countdown branch is skipped and no slide-out happens.
        _EnemyChaseCooldownRemaining = -1.0f;
    }

    private void ResumePlayerFromDisabledEnemyState()
    {
        _PlayerController.ResumeFromFallen();
    }

    private void PlayerShouldResume()
    {
        _IsChasing = true;
        _PlayerController.ResumeFromFallen();
        _EnemyChaseCooldownRemaining = _EnemyChaseCooldown;
    }

    private void PlayerIsSafe()
    {
        _IsChasing = false;
    }

    private void EndGameNow()
    {
        FindObjectOfType<GameManager>().GameOver();
        _SetAnimationResetTriggerOnRestart = true;
    }

    private void EnemyCaughtPlayer()
    {
        Invoke("EndGameNow", _PlayerStrangleDuration);
    }

    /// <summary>
    /// Mirrors the repeat-play setup, but checks for null because the enemy controller is never
    /// assigned when the enemy is disabled.
    /// </summary>
    public void OnRevivePlayer()
    {
        if (_EnemyController != null)
        {
            _EnemyController._GoingToChaseHandlers -= PlayerShouldResume;
            _EnemyController._GoingToChaseHandlers -= AskPlayerToWaitForCertainDeath;
            _EnemyController._GoingToChaseHandlers += PlayerShouldResume;
        }
        if (_SetAnimationResetTriggerOnRestart)
        {
            PlayerAnimationController.ResetEnemyState();
        }
        _IsChasing = true;
        _EnemyChaseCooldownRemaining = _EnemyChaseCooldown;
        _SetAnimationResetTriggerOnRestart = false;
    }
}
