using UnityEngine;

/// <summary>
/// Drives the Animators of the player's character, of the mount he rides and of the enemy from the
/// moments of the run. CharacterSwitcher hands over the character's Animator; until it does, the
/// first Animator under the player is used. The mount's Animator (set by PlayerMountController)
/// follows the player's riding parameters.
/// </summary>
public static class PlayerAnimationController
{
    public static Animator _MountAnimator;

    static Animator _PlayerAnimator;
    static Animator _EnemyAnimator;

    // Player and mount parameters.
    const string SKIING = "Skiing";
    const string JUMP = "Jump";
    const string BACKFLIP = "Backflip";
    const string FLOAT = "Float";
    const string BOOST = "Boost";
    const string STUMBLE = "Stumble";
    const string FALLEN = "Fallen";
    const string DOUBLE_JUMP = "DoubleJump";
    const string LAND_NOW = "LandNow";
    const string FIDDLE = "Fiddle";
    const string RESUME = "Resume";
    const string HOME = "Home";
    static readonly string[] PLAYER_BOOLS = { SKIING, JUMP, BACKFLIP, FLOAT, BOOST, STUMBLE, FALLEN };
    static readonly string[] PLAYER_TRIGGERS = { DOUBLE_JUMP, LAND_NOW, FIDDLE, RESUME, HOME };

    // Enemy parameters.
    const string PICK_UP = "PickBheemUp";
    const string ENEMY_RESUME = "Resume";
    const string ENEMY_RESET = "Reset";

    public static void SetPlayerAnimator(Animator animator)
    {
        _PlayerAnimator = animator;
    }

    static Animator PlayerAnimator()
    {
        if (_PlayerAnimator == null)
        {
            GameObject player = PlayerUtil.ThePlayer();
            if (player != null)
            {
                _PlayerAnimator = player.GetComponentInChildren<Animator>();
            }
        }
        return _PlayerAnimator;
    }

    static Animator EnemyAnimator()
    {
        if (_EnemyAnimator == null)
        {
            GameObject enemy = GameObject.Find("hidimbak");
            if (enemy != null)
            {
                _EnemyAnimator = enemy.GetComponentInChildren<Animator>();
            }
        }
        return _EnemyAnimator;
    }

    // Riding parameters go to the character and to the mount.
    static void SetBool(string name, bool value)
    {
        Animator player = PlayerAnimator();
        if (player != null)
        {
            player.SetBool(name, value);
        }
        if (_MountAnimator != null)
        {
            _MountAnimator.SetBool(name, value);
        }
    }

    static void SetTrigger(string name)
    {
        Animator player = PlayerAnimator();
        if (player != null)
        {
            player.SetTrigger(name);
        }
        if (_MountAnimator != null)
        {
            _MountAnimator.SetTrigger(name);
        }
    }

    static void ResetParameters(Animator animator)
    {
        if (animator == null)
        {
            return;
        }
        foreach (string name in PLAYER_BOOLS)
        {
            animator.SetBool(name, false);
        }
        foreach (string name in PLAYER_TRIGGERS)
        {
            animator.ResetTrigger(name);
        }
    }

    public static void ResetAllParameters()
    {
        ResetParameters(PlayerAnimator());
        ResetParameters(_MountAnimator);
    }

    public static void StartSkiing()
    {
        SetBool(SKIING, true);
    }

    public static void StartJumping()
    {
        SetBool(JUMP, true);
    }

    public static void StopJumping()
    {
        SetBool(JUMP, false);
        SetBool(BACKFLIP, false);
        SetBool(FLOAT, false);
    }

    /// <summary>
    /// Like StopJumping, but the character drops the jump at once instead of landing it.
    /// </summary>
    public static void StopJumpingRightNow()
    {
        StopJumping();
        SetTrigger(LAND_NOW);
    }

    public static void StartBackflipAnimation()
    {
        SetBool(BACKFLIP, true);
    }

    public static void EndBackflipAnimation()
    {
        SetBool(BACKFLIP, false);
    }

    public static void StartFloatAnimation()
    {
        SetBool(FLOAT, true);
    }

    public static void EndFloatAnimation()
    {
        SetBool(FLOAT, false);
    }

    public static void StartDoubleJumpAnimation()
    {
        SetTrigger(DOUBLE_JUMP);
    }

    public static void StartBoostAnimation()
    {
        SetBool(BOOST, true);
    }

    public static void EndBoostAnimation()
    {
        SetBool(BOOST, false);
    }

    public static void StartStumbling()
    {
        SetBool(STUMBLE, true);
    }

    public static void StopStumbling()
    {
        SetBool(STUMBLE, false);
    }

    public static void StartFallAnimation()
    {
        SetBool(FALLEN, true);
    }

    /// <summary>
    /// The fallen character struggles in the enemy's grip.
    /// </summary>
    public static void StartFiddling()
    {
        Animator player = PlayerAnimator();
        if (player != null)
        {
            player.SetTrigger(FIDDLE);
        }
    }

    /// <summary>
    /// Back on his feet and riding: every jump, stumble and fall parameter is cleared.
    /// </summary>
    public static void ResumePlayer()
    {
        ResetAllParameters();
        SetBool(SKIING, true);
        SetTrigger(RESUME);
    }

    /// <summary>
    /// The character stands at the title screen, not riding.
    /// </summary>
    public static void ResetPlayerForHome()
    {
        ResetAllParameters();
        SetTrigger(HOME);
    }

    public static void PickBheemUpNow()
    {
        Animator enemy = EnemyAnimator();
        if (enemy != null)
        {
            enemy.SetTrigger(PICK_UP);
        }
    }

    /// <summary>
    /// The enemy lets go of the revived player and chases again.
    /// </summary>
    public static void ResumeEnemy()
    {
        Animator enemy = EnemyAnimator();
        if (enemy != null)
        {
            enemy.ResetTrigger(PICK_UP);
            enemy.SetTrigger(ENEMY_RESUME);
        }
    }

    /// <summary>
    /// The enemy starts the next run from its chasing state, whatever the last run left.
    /// </summary>
    public static void ResetEnemyState()
    {
        Animator enemy = EnemyAnimator();
        if (enemy != null)
        {
            enemy.ResetTrigger(PICK_UP);
            enemy.ResetTrigger(ENEMY_RESUME);
            enemy.SetTrigger(ENEMY_RESET);
        }
    }
}
