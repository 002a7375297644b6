/*
 * Puts the player on and off a mount by swapping the player's box collider, trail positions,
 * pivot, saddle sprite and mount animator for those of the chosen mount, then restoring the saved
 * player values on dismount. AddMount first hands any current mount back through
 * MountsHandler.AddDismountedMount, then applies an upgrade whose handler sets a shield hit count,
 * a magnet radius, or both. DisMount lets a remaining shield absorb the hit before fully
 * dismounting. Play-loop callbacks registered in Awake reset all mount state on repeat play,
 * re-mount the trial-mode mount, and freeze or resume the mount animator. IsAffectedByMagnet
 * refreshes a timer that Update uses to keep the magnet effect visible.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerMountController : MonoBehaviour {
	[HideInInspector] public GameObject			_playerSnowTrail;
	[HideInInspector] public GameObject			_playerBoostTrail;
	[HideInInspector] public GameObject			_playerPivot;

	public GameObject			_MagnetVfxObject;
	public float				_MagnetVfxStayTime			= 2.0f;
	public SnowTrailSwitcher	_SnowTrailSwitcher;
	public MountTypeInfo[] 		_MountTypes;

	public float 				_BobbleMountScale = 1.0f;
	public GameObject 			_BobbleBoyMountObject;
	public GameObject 			_BobbleGirlMountObject;

	bool 						_isOnMount;

	/// <summary>
	/// Captured in Awake before any mount changes the collider, and written back by
	/// RestoreCollider.
	/// </summary>
	Vector2 					_playerColliderOffset;
	Vector2 					_playerColliderSize;
	Sprite 						_playerSprite;
	/// <summary>
	/// Selects which upgrade holders ShowUpgrades toggles, and is passed back with the mount type
	/// when the mount is given up.
	/// </summary>
	MountUpgradeType			_CurrentUpgrade;
	MountTypeInfo 				_activeMountInfo;

	float 						_mountSpriteScale = 1f;

	/// <summary>
	/// A value of -1 means there is no shield; otherwise it holds the hits the shield can still
	/// absorb.
	/// </summary>
	int 						_shieldHitCount 	= -1;

	Vector3 					_playerBoostTrailPos;
	Vector3 					_playerPivotPos;

	/// <summary>
	/// A value of -1 means there is no magnet; IsAffectedByMagnet treats any value of zero or less
	/// as off.
	/// </summary>
	float 						_magnetRadius 		= -1f;

	Dictionary<MountUpgradeType,UpgradeTypeHandler> _upgradeHandlers;

	/// <summary>
	/// Stays false until the first play captures the trail and pivot positions, so the adjust and
	/// restore methods do nothing before then.
	/// </summary>
	bool 						_playerValuesInitialized;

	CharacterSwitcher		 	_characterSwitcherRef;

	MountType 					_trialModeMount;
	MountUpgradeType 			_trialModeUpgrade;

	/// <summary>
	/// Holds the snow trail that was active before mounting, so it can be put back. It stays null
	/// when the mount has no snow trail, and in that case restoring turns the player's own trail
	/// rendering back on.
	/// </summary>
	GameObject 					_playerSnowTrailRef;
	/// <summary>
	/// Seconds left to show the magnet effect, counted down in Update.
	/// </summary>
	float 						_magnetEffectStayTime;

	void Awake() {
		_playerColliderOffset 			= GetComponent<BoxCollider2D>().offset;
		_playerColliderSize 			= GetComponent<BoxCollider2D>().size;
		_playerValuesInitialized 		= false;
		ConfigureUpgrades();

		// The boost trail and pivot local positions are recorded only once, on the first play.
		PlayLoop.OnFirstPlay(() => {
			InitializePlayerValues();
		});

		// DisableAllUpgrades has already hidden every holder, so RemoveUpgrades(null) only needs
		// to clear the upgrade state. HandleTrialMode runs last because AddMount checks IsOnMount,
		// and a stale true value would turn the trial mount into a transfer.
		PlayLoop.OnRepeatPlay(() => {
			DisableAllUpgrades();

			RemoveUpgrades(null);
			RestoreTrailPositions();
			RestorePivotPositions();
			GetCharacterSwitcher().ToggleCharacterVisibility(true);
			DisableMountSprites();

			if(_activeMountInfo != null)
				RemoveMountSpriteForBobbleCharacter(_activeMountInfo);

			RestoreCollider();
			_isOnMount 						= false;
			_activeMountInfo 				= null;
			HandleTrialMode();
		});

		PlayLoop.OnGamePaused(() => {
			PauseMountAnimations(true);
		});

		PlayLoop.OnGameResumed(() => {
			PauseMountAnimations(false);
		});
	}

	void HandleTrialMode() {
		if(!GameManager.IsTrialModeActive()) {
			return;
		}
		if(_trialModeMount == MountType.None) {
			return;
		}

		AddMount(_trialModeMount, _trialModeUpgrade);
	}

	/// <summary>
	/// Hides the upgrade holders of every mount and every upgrade type, whereas ShowUpgrades only
	/// touches those of the current upgrade.
	/// </summary>
	void DisableAllUpgrades() {
		foreach (MountTypeInfo info in _MountTypes) {
			foreach(UpgradeSpriteInfo _info in info._Controller._UpgradeInfo) {
				foreach(GameObject holder in _info._Holder) {
					holder.SetActive(false);
				}
			}
		}
	}

	CharacterSwitcher GetCharacterSwitcher() {
		if(_characterSwitcherRef == null) {
			_characterSwitcherRef 			= GetComponent<CharacterSwitcher>();
		}
		return _characterSwitcherRef;
	}

	/// <summary>
	/// Only stored here; HandleTrialMode applies it on the next repeat play.
	/// </summary>
	public void SetMountForTrialMode(MountType mount = MountType.None, MountUpgradeType upgrade = MountUpgradeType.None) {
		_trialModeMount = mount;
		_trialModeUpgrade = upgrade;
	}

	public void ResetMountPostTrialMode() {
		_trialModeMount = MountType.None;
		_trialModeUpgrade = MountUpgradeType.None;
	}
		
	/// <summary>
	/// Only these three upgrade types have handlers. ApplyUpgrades indexes the dictionary directly,
	/// so any other upgrade value that is not None has no handler to run.
	/// </summary>
	void ConfigureUpgrades() {
		_upgradeHandlers = new Dictionary<MountUpgradeType, UpgradeTypeHandler>();

		_upgradeHandlers[MountUpgradeType.Magnet]			= new UpgradeTypeHandler();
		_upgradeHandlers[MountUpgradeType.Shield]			= new UpgradeTypeHandler();
		_upgradeHandlers[MountUpgradeType.Magnet_Shield]	= new UpgradeTypeHandler();

		_upgradeHandlers[MountUpgradeType.Magnet].Apply = (cont) => {
			_shieldHitCount 		= -1;
			_magnetRadius 			= MountsHandler.GetMagnetRadius();
		};
		_upgradeHandlers[MountUpgradeType.Shield].Apply = (cont) => {
			_shieldHitCount 		= MountsHandler.GetMaxShieldHits();
			_magnetRadius 	 		= -1f;
		};
		_upgradeHandlers[MountUpgradeType.Magnet_Shield].Apply = (cont) => {
			_shieldHitCount 		= MountsHandler.GetMaxShieldHits();
			_magnetRadius 	 		= MountsHandler.GetMagnetRadius();
		};
	}

	/// <summary>
	/// Speed 0 freezes the mount animator and speed 1 resumes it at normal rate.
	/// </summary>
	void PauseMountAnimations(bool state) {
		if(_activeMountInfo == null)
			return;

		if(state) {
			_activeMountInfo._Controller._MountPuppetAnimator.speed = 0f;
		} else {
			_activeMountInfo._Controller._MountPuppetAnimator.speed = 1f;
		}
	}

	void InitializePlayerValues() {
		_playerBoostTrailPos 		= _playerBoostTrail.transform.localPosition;
		_playerPivotPos 			= _playerPivot.transform.localPosition;
		_playerValuesInitialized 	= true;
	}

	/// <summary>
	/// The boost trail is placed at the mount's boost-trail point offset by the mount controller's
	/// own local position. For example, a trail point at (0.5, 0.2) on a controller at (0, 1) gives
	/// (0.5, 1.2).
	/// </summary>
	void AdjustTrailPositions(MountTypeInfo info) {
		if(!_playerValuesInitialized)
			return;

		_playerSnowTrail 			= null;
		if(info._Controller._SnowTrail == null)
		{
			PlayerEffectsHandler.RenderSnowTrail(false);
		}
		else
		{
			_playerSnowTrailRef 		= _SnowTrailSwitcher.GetActiveSnowTrail();
			_SnowTrailSwitcher.SetActiveSnowTrail(info._Controller._SnowTrail);
		}
		_playerBoostTrail.transform.localPosition = info._Controller._BoostTrail.localPosition + info._Controller.transform.localPosition;
	}

	/// <summary>
	/// Reverses AdjustTrailPositions, then clears the saved trail so it is not restored twice.
	/// </summary>
	void RestoreTrailPositions() {
		if(!_playerValuesInitialized)
			return;
		if(_playerSnowTrailRef == null)
		{
			PlayerEffectsHandler.RenderSnowTrail(true);
		}
		else
		{
			_SnowTrailSwitcher.SetActiveSnowTrail(_playerSnowTrailRef);	
			_playerSnowTrailRef 		= null;
		}
		_playerBoostTrail.transform.localPosition 	= _playerBoostTrailPos;
	}

	/// <summary>
	/// Uses the same sum as the boost trail: the mount's pivot point plus the controller's local
	/// position.
	/// </summary>
	void AdjustPivotPositions(MountTypeInfo info) {
		if(!_playerValuesInitialized)
			return;

		_playerPivot.transform.localPosition = info._Controller._PivotPoint.localPosition + info._Controller.transform.localPosition;
	}

	void RestorePivotPositions() {
		if(!_playerValuesInitialized)
			return;
		
		_playerPivot.transform.localPosition = _playerPivotPos;
	}

	void DisableMountSprites() {
		foreach(MountTypeInfo info in _MountTypes) {
			info._Controller.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Does nothing for a mount type that has no entry.
	/// </summary>
	void EnableMountSprite(MountType type) {
		MountTypeInfo 			info 	= GetMountInfo(type);
		if(info == null) {
			return;
		}

		info._Controller.gameObject.SetActive(true);
	}

	/// <summary>
	/// While the timer is positive it counts down by GameManager.DeltaTime and keeps the effect on.
	/// Once it reaches zero it is clamped there and the effect is turned off. With a stay time of 2
	/// and a 0.5 delta, the effect shows for four frames.
	/// </summary>
	void Update() {
		if(_magnetEffectStayTime > 0f) {
			_magnetEffectStayTime -= GameManager.DeltaTime;
			if(_MagnetVfxObject != null && !_MagnetVfxObject.activeInHierarchy) {
				_MagnetVfxObject.SetActive(true);
			}
		} else {
			_magnetEffectStayTime = 0f;
			if(_MagnetVfxObject != null && _MagnetVfxObject.activeInHierarchy) {
				_MagnetVfxObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// A linear search that returns the first entry of that type, or null if there is none.
	/// </summary>
	public MountTypeInfo GetMountInfo(MountType type) {
		foreach(MountTypeInfo info in _MountTypes) {
			if(info._Type == type)
				return info;
		}
		return null;
	}

	/// <summary>
	/// Only used by the next AddMount, and only for characters that are not bobble characters.
	/// </summary>
	public void SetPlayerSprite(Sprite sprite, float scale=1f) {
		_playerSprite 			= sprite;
		_mountSpriteScale 		= scale;
	}

	bool CanMountBeAdded() {
		return PlayerUtil.ThePlayerController().CanPlayerBeMounted();
	}

	/// <summary>
	/// When already mounted, the old mount is returned to MountsHandler and torn down before the
	/// new one is set up. When upgrade is None, the unlocked upgrade level of this type is cast to
	/// the upgrade enum. _activeMountInfo must be set before ApplyUpgrades, which returns early
	/// while it is null.
	/// </summary>
	public void AddMount(MountType type, MountUpgradeType upgrade=MountUpgradeType.None) {
		if(!CanMountBeAdded()) {
			return;
		}

		if(IsOnMount && _activeMountInfo != null) {
			MountsHandler.AddDismountedMount(_activeMountInfo._Type, _CurrentUpgrade);
			DeactivateCurrentMount();
			SimpleEventManager.NotifyEvent(GameEvents.Mount_Transferred);
		} else {
			SimpleEventManager.NotifyEvent(GameEvents.Mount_Added);
		}

		MountTypeInfo 				info 	= GetMountInfo(type);
		if(info == null) {
			return;
		}

		var characterSwitcher 	= GetCharacterSwitcher();
		characterSwitcher.ToggleCharacterVisibility(false);
		info._Controller.gameObject.SetActive(true);
		
		// Old children are cleared from the saddle before a new one is attached, so remounting
		// never stacks two bobble mounts.
		if(characterSwitcher.IsBobbleCharacter) {
			info._Controller.SetSaddleScale(1f);
			RemoveMountSpriteForBobbleCharacter(info);
			AttachMountSpriteForBobbleCharacter(info);
		} else {
			info._Controller._SaddleSprite.sprite = _playerSprite;
			info._Controller.SetSaddleScale(_mountSpriteScale);
		}

		_activeMountInfo 			= info;
		SetCollider(info._Controller.gameObject);

		if(upgrade == MountUpgradeType.None) {
			upgrade 				= (MountUpgradeType) MountsHandler.GetUnlockedUpgradeLevel(type);
		}

		ApplyUpgrades(info._Controller, type, upgrade);
		AdjustTrailPositions(info);
		AdjustPivotPositions(info);

		PlayerAnimationController._MountAnimator 		= info._Controller._MountPuppetAnimator;
		PlayerUtil.ThePlayerController().CorrectPlayerForInAirMount();
		PlayerUtil.ThePlayerController().MakeInvulnerable(MountsHandler.GetMountInvulnerabilityTime(), _activeMountInfo._Type);
		PlayerParamsSet 			paramsSet 	= MountsHandler.GetPlayerParamsForMount(type);
		if(paramsSet != null)
		{
			PlayerParamsSwitcher.ApplyParams(paramsSet);
		}

		PauseMountAnimations(false);

		// Set only at the end, after every adjustment has been applied.
		_isOnMount 					= true;

		CBHAAnalyticsHandler.CurrentGS.ReportDidMount();
	}

	/// <summary>
	/// Clears the saddle sprite and parents a fresh prefab instance under the saddle at its origin.
	/// The instance is scaled uniformly, so a _BobbleMountScale of 1.5 gives a scale of (1.5, 1.5,
	/// 1.5).
	/// </summary>
	void AttachMountSpriteForBobbleCharacter(MountTypeInfo info) {
		var characterSwitcher 		= GetCharacterSwitcher();
		info._Controller._SaddleSprite.sprite = null;
		GameObject mountObject 		= _BobbleBoyMountObject;
		if(characterSwitcher.IsBobbleCharacterFemale) {
			mountObject 			= _BobbleGirlMountObject; 
		}
		GameObject tmpBobbleMount 	= Instantiate(mountObject);
		if(tmpBobbleMount != null) {
			tmpBobbleMount.transform.parent 		= info._Controller._SaddleSprite.transform;
			tmpBobbleMount.transform.localPosition 	= Vector3.zero;
			tmpBobbleMount.transform.localRotation 	= Quaternion.identity;
			tmpBobbleMount.transform.localScale 	= Vector3.one * _BobbleMountScale;
		}
	}

	/// <summary>
	/// Removes every child of the saddle, not only the bobble mount.
	/// </summary>
	void RemoveMountSpriteForBobbleCharacter(MountTypeInfo info) {
		GameObject 	saddle 		= info._Controller._SaddleSprite.gameObject;
		saddle.RemoveAllChildren();
	}

	/// <summary>
	/// Requires _activeMountInfo to be set. It leaves _isOnMount and the character's visibility
	/// alone; its callers handle those.
	/// </summary>
	void DeactivateCurrentMount() {
		PlayerAnimationController._MountAnimator = null;
		RemoveUpgrades(_activeMountInfo._Controller);
		if(GetCharacterSwitcher().IsBobbleCharacter) {
			RemoveMountSpriteForBobbleCharacter(_activeMountInfo);
		}
		_activeMountInfo._Controller._SaddleSprite.transform.localScale = Vector3.one;
		RestoreTrailPositions();
		RestorePivotPositions();
		RestoreCollider();
		DisableMountSprites();
	}

	void ApplyUpgrades(MountReferenceController cont, MountType type) {
		MountUpgradeType		upgrade		= (MountUpgradeType) MountsHandler.GetUnlockedUpgradeLevel(type);
		ApplyUpgrades(cont, type, upgrade);
	}

	/// <summary>
	/// Nothing is applied without an active mount or with no upgrade. The holders must be shown
	/// before the handler runs, since both depend on _CurrentUpgrade.
	/// </summary>
	void ApplyUpgrades(MountReferenceController cont, MountType type, MountUpgradeType upgrade) {
		if(_activeMountInfo == null || upgrade == MountUpgradeType.None) {
			return;
		}

		_CurrentUpgrade 	= upgrade;
		ShowUpgrades(cont._UpgradeInfo, true);
		_upgradeHandlers[_CurrentUpgrade].Apply(cont);
	}

	/// <summary>
	/// Only entries matching _CurrentUpgrade are toggled, so it must run before _CurrentUpgrade is
	/// reset, as RemoveUpgrades does.
	/// </summary>
	void ShowUpgrades(UpgradeSpriteInfo[] info, bool show) {
		foreach(var _info in info) {
			if(_info._Type != _CurrentUpgrade) {
				continue;
			}

			foreach(var holder in _info._Holder)
				holder.SetActive(show);
		}

	}

	/// <summary>
	/// The player's collider takes the mount's size, and the mount's offset shifted by the mount's
	/// local position. For example, an offset of (0, 0.5) on a mount at (1, 0.2) gives (1, 0.7).
	/// </summary>
	void SetCollider(GameObject gobj) {
		BoxCollider2D	collider 	= GetComponent<BoxCollider2D>();
		BoxCollider2D	newCollider	= gobj.GetComponent<BoxCollider2D>();
		Vector2 		offset 		= newCollider.offset;
		offset.x 					+= gobj.transform.localPosition.x;
		offset.y 					+= gobj.transform.localPosition.y;
		collider.offset 			= offset;
		collider.size 				= newCollider.size;
	}

	void RestoreCollider() {
		BoxCollider2D	collider 	= GetComponent<BoxCollider2D>();
		collider.offset 			= _playerColliderOffset;
		collider.size 				= _playerColliderSize;
	}
		
	/// <summary>
	/// Returns true whenever a shield exists. With 2 hits left, the first hit leaves 1 and the
	/// second reaches 0, which discards the shield and resets the count to -1. Only the third hit
	/// returns false and lets DisMount proceed.
	/// </summary>
	bool AffectShieldUpgrade() {
		if(_shieldHitCount < 0) {
			return false;
		}

		_shieldHitCount--;
		if(_shieldHitCount == 0) 
		{
			DiscardShield();
			RemoveUpgrades(_activeMountInfo._Controller);
		}
		
		PlayerUtil.ThePlayerController().MakeInvulnerable
			(MountsHandler.GetDismountInvulnerabilityTime(), _activeMountInfo._Type);

		return true;
	}

	/// <summary>
	/// Clones the shield at its world position and removes the puppet components from the clone.
	/// Its skinned mesh is baked into a static renderer, and its world scale is copied into the
	/// clone's local scale. The clone is then given drift values so it floats away.
	/// </summary>
	void DiscardShield() {
		if(_activeMountInfo._Controller._DiscardedShield == null) {
			return;
		}

		GameObject 	discarded = GameObject.Instantiate(_activeMountInfo._Controller._DiscardedShield) as GameObject;
		discarded.transform.position = _activeMountInfo._Controller._DiscardedShield.transform.position;

		Puppet2D_SortingLayer 		sortingScript 	= discarded.GetComponent<Puppet2D_SortingLayer>();
		if(sortingScript != null) {
			Destroy(sortingScript);
		}

		Puppet2D_GlobalControl 		globalControl 	= discarded.GetComponent<Puppet2D_GlobalControl>();
		if(globalControl != null) {
			Destroy(globalControl);
		}

		SkinnedMeshRenderer 		meshRenderer 	= discarded.GetComponent<SkinnedMeshRenderer>();
		if(meshRenderer != null) {
			meshRenderer.CreateStaticMeshRenderer();
		}
		discarded.transform.localScale = _activeMountInfo._Controller._DiscardedShield.transform.lossyScale;

		DiscardedMountShield 		shieldScript 	= discarded.AddComponent<DiscardedMountShield>();
		if(shieldScript != null) {
			shieldScript.SetDriftParams
				(_activeMountInfo._Controller._DriftVelocity,
					_activeMountInfo._Controller._DriftRotation,
					_activeMountInfo._Controller._DriftScale);
		}

		SimpleEventManager.NotifyEvent(GameEvents.Mount_Shield_Lost);
	}

	/// <summary>
	/// _activeMountInfo is cleared only after DeactivateCurrentMount and AddDismountedMount have
	/// read it.
	/// </summary>
	public void DisMount() {
		if(AffectShieldUpgrade()) {
			return;
		}

		DeactivateCurrentMount();

		var characterSwitcher 	= GetCharacterSwitcher();
		characterSwitcher.ToggleCharacterVisibility(true);

		_isOnMount 				= false;
		PlayerUtil.ThePlayerController().MakeInvulnerable
			(MountsHandler.GetDismountInvulnerabilityTime(), MountType.None);

		PlayerParamsBooster.ApplyLevelBasedParams();
		MountsHandler.SpawnAfterDismount();

		MountsHandler.AddDismountedMount(_activeMountInfo._Type, _CurrentUpgrade);

		SoundManager.PlayEffect(SoundEffects.ON_GROUND);

		_activeMountInfo 		= null;

		CBHAAnalyticsHandler.CurrentGS.ReportDidDisMount();

		PlayerAnimationController.ResumePlayer();
		characterSwitcher.SetRotatePoint();
	}

	/// <summary>
	/// A null controller skips hiding the holders but still resets all upgrade state, including the
	/// magnet effect timer.
	/// </summary>
	public void RemoveUpgrades(MountReferenceController _cont) {
		if(_cont != null)
		{
			ShowUpgrades(_cont._UpgradeInfo, false);
		}
		_shieldHitCount 	= -1;
		_magnetRadius 		= -1f;
		_CurrentUpgrade 	= MountUpgradeType.None;
		_magnetEffectStayTime = 0f;
	}

	public bool AttemptToDismount() {
		if(!IsOnMount) {
			return false;
		}

		DisMount();

		return true;
	}

	public void Jump() {

	}

	public void Land() {

	}

	public bool IsOnMount {
		get {
			return _isOnMount;
		}
	}

	/// <summary>
	/// Only the x and y distance counts, and squared distances are compared to avoid a square root.
	/// With a radius of 3 and an offset of (2, 2), the squared distance 8 is at most 9, so the
	/// position is in range. A hit also restarts the magnet effect timer.
	/// </summary>
	public bool IsAffectedByMagnet(Vector3 pos) {
		if(_magnetRadius <= 0f) {
			return false;
		}

		Vector3 		posPl 		= PlayerUtil.ThePlayer().transform.position;
		posPl 						-= pos;
		posPl.z 					= 0f;
		float 			sqrDist 	= posPl.sqrMagnitude;
		float 			sqrRange 	= _magnetRadius * _magnetRadius;
		if(sqrDist > sqrRange) {
			return false;
		}

		_magnetEffectStayTime 	= _MagnetVfxStayTime;
		return true;
	}
}
