/*
 * Swaps the player's visible rig between characters set up in the inspector. Awake attaches a
 * setup hook to each entry it can find and registers play-loop callbacks. SelectCharacter then
 * tears down the current rig, makes the chosen entry's Animator the shared _CharacterAnimator and
 * runs its hook. It also passes the mount sprite, effects, rotate point and stumble target to
 * sibling components on the same object. Most other public methods act on that animator and
 * _ActiveCharacterInfo, so they expect a character to have been selected first.
 */
using UnityEngine;
/// <summary>
/// One inspector entry per character. FindCharacterInfo matches on _CharacterType, and
/// SelectCharacter reads the animator, mount sprite, scale and rotate point from it.
/// </summary>
[System.Serializable]
public class PlayableCharacterInfo
{
    public PlayableCharacter _CharacterType;
    public string _CharacterName;
    /// <summary>
    /// Becomes the shared _CharacterAnimator when this entry is selected. Its parent is the holder
    /// that gets reset, and the parent above that is the object shown or hidden.
    /// </summary>
    public Animator _Animator;
    public Sprite _MountSprite;
    public GameObject _SnowTrail;
    public SpriteRenderer _SpriteRenderer;
    /// <summary>
    /// SetPositionForInversion reads this bone's world position.
    /// </summary>
    public Transform _PuppetLegBoneRef;
    public bool _IsPuppetAnimation;
    public GameObject _RotatePoint;
    /// <summary>
    /// ToggleExtraProps shows and hides these together with the rig.
    /// </summary>
    public GameObject[] _ExtraProps;

    public float _MountSpriteScale=1f;

    // Pass the which needs to be present while the character is active
    public System.Action<PlayableCharacterInfo> SetupCharacter;
}
public class CharacterSwitcher : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it is null until this component wakes, and a later instance would overwrite
    /// it.
    /// </summary>
    public static CharacterSwitcher Instance
    {
        get;
        private set;
    }

    public GameObject _InAirRotateAroundPoint;
    public PlayableCharacterInfo[] _PlayableCharacters;
    /// <summary>
    /// FindCharacterInfo returns one of these two for BOBBLE instead of searching the array.
    /// </summary>
    public PlayableCharacterInfo _BobbleBoyCharacter;
    public PlayableCharacterInfo _BobbleGirlCharacter;

    /// <summary>
    /// Null until the first SelectCharacter, which uses that null to skip tearing down a previous
    /// rig.
    /// </summary>
    private Animator _CharacterAnimator;

    PlayableCharacterInfo _ActiveCharacterInfo;

    /// <summary>
    /// Cleared on every successful SelectCharacter and set back only by SelectBobble, so it tells
    /// whether the current pick is a bobble entry.
    /// </summary>
    bool _isBobbleCharacter = false;
    /// <summary>
    /// Written only by SelectBobble, so after a switch away from a bobble it keeps its last value;
    /// read it together with IsBobbleCharacter.
    /// </summary>
    bool _isBobbleCharacterFemale = false;
    public bool IsBobbleCharacter
    {
        get
        {
            return _isBobbleCharacter;
        }
    }

    public bool IsBobbleCharacterFemale
    {
        get
        {
            return _isBobbleCharacterFemale;
        }
    }

    void Awake ()
    {
        Instance = this;
        // A hook is assigned only when an entry of that type exists; if the array is empty,
        // FindCharacterInfo returns null and every hook is skipped.
        PlayableCharacterInfo charInfo = FindCharacterInfo(PlayableCharacter.BARFILA_BHEEM);
        if(charInfo != null)
        {
            charInfo.SetupCharacter = SelectBheem;
        }

        charInfo = FindCharacterInfo(PlayableCharacter.SWEET_CHUTKI);
        if(charInfo != null)
        {
            charInfo.SetupCharacter = SelectChutki;
        }

        charInfo = FindCharacterInfo(PlayableCharacter.APNA_BHEEM);
        if(charInfo != null)
        {
            charInfo.SetupCharacter = SelectApnaBheem;
        }

        charInfo = FindCharacterInfo(PlayableCharacter.RAJA_BHEEM);
        if(charInfo != null)
        {
            charInfo.SetupCharacter = SelectDesiBheem;
        }

		charInfo = FindCharacterInfo(PlayableCharacter.CHRISTMAS_BHEEM);
		if(charInfo != null)
		{
			charInfo.SetupCharacter = SelectChristmasBheem;
		}

		charInfo = FindCharacterInfo(PlayableCharacter.SHANDAAR_RAJU);
		if(charInfo != null)
		{
			charInfo.SetupCharacter = SelectRaju;
		}

        charInfo = FindCharacterInfo(PlayableCharacter.JAGGU);
        if (charInfo != null)
        {
            charInfo.SetupCharacter = SelectJaggu;
        }

        charInfo = FindCharacterInfo(PlayableCharacter.RANI_CHUTKI);
        if (charInfo != null)
        {
            charInfo.SetupCharacter = SelectRaniChutki;
        }

        charInfo = FindCharacterInfo(PlayableCharacter.SWAMIJI);
        if (charInfo != null)
        {
            charInfo.SetupCharacter = SelectSwamiji;
        }

        charInfo = FindCharacterInfo(PlayableCharacter.SHAKTIMAN);
        if (charInfo != null)
        {
            charInfo.SetupCharacter = SelectShaktiman;
        }
        charInfo = FindCharacterInfo(PlayableCharacter.TRON_BHEEM);
        if (charInfo != null)
        {
            charInfo.SetupCharacter = SelectTron;
        }

        charInfo = FindCharacterInfo(PlayableCharacter.DANCER);
        if (charInfo != null)
        {
            charInfo.SetupCharacter = SelectDancer;
        }

        charInfo = FindCharacterInfo(PlayableCharacter.WONDER_CHUTKI);
        if (charInfo != null)
        {
            charInfo.SetupCharacter = SelectWonderChutki;
        }

        // Both bobble entries share one hook, which tells them apart by reference.
        if (_BobbleBoyCharacter != null)
        {
            _BobbleBoyCharacter.SetupCharacter = SelectBobble;
        }
        if (_BobbleGirlCharacter != null)
        {
            _BobbleGirlCharacter.SetupCharacter = SelectBobble;
        }
        
        _CharacterAnimator = null;

        PlayLoop.OnFirstPlay(() =>
        {
            return;
        });
        
        // On a replay outside trial mode, the saved store choice is reselected but left hidden,
        // and the mount is set to none. The puppet reset then runs because IsPuppetAnimation
        // returns true.
        PlayLoop.OnRepeatPlay(() =>
        {
            if(GameManager.IsTrialModeActive() == false)
            {
                var savedChar = NewStoreManager.GetSelectedPlayableCharacter();
                SelectCharacter(savedChar, true);
                ToggleCharacterVisibility(false);
               GetComponent<PlayerMountController>().SetMountForTrialMode(MountType.None,MountUpgradeType.None);
            }

            if (IsPuppetAnimation())
            {
                ResetPuppetToolCharacter();
            }
            return;
        });

        PlayLoop.OnPlayStarted(() =>
        {
            if (IsPuppetAnimation())
            {
                ResetPuppetToolCharacter();
            }
            return;
        });
    }

    void Start()
    {
        // When the bobble head changes while bobble is the stored choice, reselecting BOBBLE makes
        // FindCharacterInfo choose the boy or girl entry again from the current gender.
        SimpleEventManager.RegisterForEvent(GameEvents.Bobble_Head_Changed, () =>
        {
            if (NewStoreManager.IsSelectedPlayableCharacter(PlayableCharacter.BOBBLE) == true)
            {
                SelectCharacter(PlayableCharacter.BOBBLE, true);
            }
        });
    }

    /// <summary>
    /// Needs a selected hero, because _CharacterAnimator is dereferenced. Clears the rig's rotation and its
    /// holder's local position and rotation.
    /// </summary>
    public void ResetPuppetToolCharacter()
    {
        _CharacterAnimator.StopPlayback();
        _CharacterAnimator.gameObject.transform.localRotation = Quaternion.identity;
        Transform currentCharacterParent = GetCurrentCharacterHolder();

        if (currentCharacterParent != null)
        {
            currentCharacterParent.localPosition = Vector3.zero;
            currentCharacterParent.localRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// With an empty array, every type returns null, BOBBLE included. Otherwise BOBBLE maps to the
    /// girl entry when the gender is exactly "female" and to the boy entry for any other value.
    /// Other types return the first array entry of that type, or null.
    /// </summary>
    PlayableCharacterInfo FindCharacterInfo(PlayableCharacter charName)
    {
        if (_PlayableCharacters.Length == 0)
        {
            return null;
        }else if(charName == PlayableCharacter.BOBBLE)
        {
            if(BobbleHeadManager.GetGender() == "female")
            {
                return _BobbleGirlCharacter;
            }
            return _BobbleBoyCharacter;
        }
        return System.Array.Find(_PlayableCharacters, x => x._CharacterType == charName);
    }

    public void ToggleExtraProps(bool state)
    {
        // Returns early before any selection or when the entry has no props.
        if (_ActiveCharacterInfo == null || _ActiveCharacterInfo._ExtraProps.Length <= 0) return;
        
        foreach (var prop in _ActiveCharacterInfo._ExtraProps)
        {
            Puppet2DHelper.ToggleObjectVisibility(prop, state);
        }
    }
    /// <summary>
    /// Does nothing when the type has no entry. The flag goes straight to
    /// ToggleCharacterVisibility, so false leaves the new rig hidden instead of shown.
    /// </summary>
    public void SelectCharacter(PlayableCharacter character, bool shouldToggleCharacterVisibility = true)
    {
        PlayableCharacterInfo charInfo = FindCharacterInfo(character);
        if (charInfo != null)
        {
            // Teardown runs only when a rig already exists. It resets the old rig's animation and
            // pose, hides its object while _ActiveCharacterInfo still names the old entry, and
            // turns off the Shaktiman-only component if the old rig is Shaktiman's.
            if (_CharacterAnimator != null)
            {
                PlayerAnimationController.ResetPlayerForHome();
                ResetPuppetToolCharacter();
                EnablePuppetCharacterObject(false);
                if (FindCharacterInfo(PlayableCharacter.SHAKTIMAN)._Animator == _CharacterAnimator)
                {
                    _CharacterAnimator.GetComponent<ShaktimaanPPHack>().enabled = false;
                }
            }
            _CharacterAnimator = charInfo._Animator;
            if (character == PlayableCharacter.SHAKTIMAN)
            {
                _CharacterAnimator.GetComponent<ShaktimaanPPHack>().enabled = true;
            }
            // Set after _CharacterAnimator, so EnablePuppetCharacterObject shows the new rig and not the
            // old one.
            _ActiveCharacterInfo = charInfo;
            if (_CharacterAnimator != null)
            {
                EnablePuppetCharacterObject(true);
            }
            // Cleared before the hook runs so that SelectBobble can set it back; any other pick
            // leaves it false.
            _isBobbleCharacter = false;
            PlayerAnimationController.SetPlayerAnimator(_CharacterAnimator);
            
            if(charInfo.SetupCharacter != null)
            {
                charInfo.SetupCharacter(charInfo);
            }
            // The lines below dereference _CharacterAnimator and _RotatePoint, so every entry needs an
            // Animator and a rotate point.
            GetComponent<PlayerMountController>().SetPlayerSprite(charInfo._MountSprite, charInfo._MountSpriteScale);
            GetComponent<PlayerEffectsHandler>().SetupEffectsForCharacter(charInfo);
            SetRotatePoint(charInfo);
            GetComponent<StumblesOnObstacles>()._BheemSpriteGO = _CharacterAnimator.gameObject;

            ToggleCharacterVisibility(shouldToggleCharacterVisibility);
        }
    }

    /// <summary>
    /// Switches the Shaktiman rig's ShaktimaanPPHack component, and its SkinnedMeshRenderer when
    /// there is one, whether or not that rig is active. It needs a Shaktiman entry in the array.
    /// </summary>
    public void HandleShaktiman(bool status)
    {
        FindCharacterInfo(PlayableCharacter.SHAKTIMAN)._Animator.GetComponent<ShaktimaanPPHack>().enabled = status;
        if (FindCharacterInfo(PlayableCharacter.SHAKTIMAN)._Animator.GetComponent<SkinnedMeshRenderer>() != null)
        {
            FindCharacterInfo(PlayableCharacter.SHAKTIMAN)._Animator.GetComponent<SkinnedMeshRenderer>().enabled = status;
        }
    }

    /// <summary>
    /// Copies the entry's rotate-point local position onto the shared in-air pivot; a rotate point
    /// at (0, 1.2, 0) puts the pivot at (0, 1.2, 0) under the pivot's own parent.
    /// </summary>
    void SetRotatePoint(PlayableCharacterInfo characterInfo)
    {
        _InAirRotateAroundPoint.transform.localPosition = Vector3.zero;
        _InAirRotateAroundPoint.transform.localPosition = characterInfo._RotatePoint.transform.localPosition;
    }
    /// <summary>
    /// Same copy as the private overload, but for the active entry, so it needs a prior selection.
    /// </summary>
    public void SetRotatePoint()
    {
        _InAirRotateAroundPoint.transform.localPosition = Vector3.zero;
        _InAirRotateAroundPoint.transform.localPosition = _ActiveCharacterInfo._RotatePoint.transform.localPosition;
    }

    /// <summary>
    /// Checks _ActiveCharacterInfo but acts on _CharacterAnimator; wherever SelectCharacter calls
    /// this, both refer to the same rig.
    /// </summary>
    void EnablePuppetCharacterObject(bool state)
    {
        if (_ActiveCharacterInfo == null) return;
        // parent 1 is always the rotate sprite object
        _CharacterAnimator.transform.parent.parent.gameObject.SetActive(state);
    }

    /// <summary>
    /// Returns true unconditionally, so the puppet-reset branches always run and no entry's
    /// _IsPuppetAnimation flag is read here.
    /// </summary>
    public bool IsPuppetAnimation()
    {
        return true;
    }

    public void SetPositionForInversion()
    {
        // Moves the rig to the negated world position of its leg bone; a bone at (2, -1, 0) puts
        // the animator at (-2, 1, 0).
        _CharacterAnimator.transform.position = -_ActiveCharacterInfo._PuppetLegBoneRef.position;
    }

    /// <summary>
    /// Shows or hides, in one step, the rig's objects through its Puppet2D_GlobalControl, the
    /// character's effects and its extra props. Does nothing before the first selection.
    /// </summary>
    public void ToggleCharacterVisibility(bool state)
    {
        if (_ActiveCharacterInfo == null) return;
        Puppet2DHelper.ToggleVisibleObjects(_CharacterAnimator.GetComponent<Puppet2D_GlobalControl>(), state);
        GetComponent<PlayerEffectsHandler>().ToggleEffectsVisibiltyForCharacter(state);
        ToggleExtraProps(state);
    }

    public Animator GetCharacterAnimator()
    {
        return _CharacterAnimator;
    }

    public Transform GetCurrentCharacterHolder()
    {
        // Null before any selection; ResetPuppetToolCharacter relies on this to skip the holder
        // reset.
        if (_CharacterAnimator == null) return null;
        return _CharacterAnimator.gameObject.transform.parent;
    }

    #region character_settersInfo

    void SelectBheem(PlayableCharacterInfo info)
    {

    }

    void SelectChutki(PlayableCharacterInfo info)
    {
    }

    void SelectApnaBheem(PlayableCharacterInfo info)
    {
    }

    void SelectDesiBheem(PlayableCharacterInfo info)
    {

    }

    void SelectChristmasBheem(PlayableCharacterInfo info)
    {

    }

	void SelectRaju (PlayableCharacterInfo info)
	{
	}

    void SelectJaggu(PlayableCharacterInfo info)
    {
    }

    void SelectRaniChutki(PlayableCharacterInfo info)
    {
    }

    void SelectSwamiji(PlayableCharacterInfo info)
    {
    }

    void SelectBobble (PlayableCharacterInfo info)
    {
        _isBobbleCharacter = true;
        // The female flag is cleared first and set only when the passed entry is the girl entry by
        // reference.
        _isBobbleCharacterFemale = false;

        if (info == _BobbleGirlCharacter)
        {
            _isBobbleCharacterFemale = true;
        }
        BobbleRateAppHelper.InitializeBobblePrefs();
    }

    void SelectShaktiman(PlayableCharacterInfo info)
    {
        
    }

    void SelectTron(PlayableCharacterInfo info)
    {
        
    }

    void SelectWonderChutki (PlayableCharacterInfo info)
    {

    }

    void SelectDancer(PlayableCharacterInfo info)
    {

    }
    #endregion
}
