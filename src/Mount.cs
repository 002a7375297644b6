/*
 * A pooled mount pickup stays hidden until SetMountType shows the pickup visuals and upgrade
 * holders that match its type. After that, it slides along the terrain every frame. When
 * mountable, its speed comes from the player's speed through MountsHandler; otherwise it uses a
 * fixed dismounted speed. When the player touches it, it hides itself, passes its type and upgrade
 * to PlayerMountController, fires OnCollected once and stops moving. Disabling it fires OnMissed
 * only while both callbacks are still set, so a collected mount, whose OnCollected was cleared,
 * never reports a miss.
 */
using System;
using UnityEngine;

public class Mount : MonoBehaviour
{
    public MountPickupInfo[] _MountPickups;
    MountType _type;
    MountUpgradeType _upgradeType = MountUpgradeType.None;
    Collider2D _colliderRef = null;
    bool _mountable = false;
    bool _activated = false;
    SpawnableObject _spawnableObjectRef = null;
    public Action OnCollected;
    public Action OnMissed;

    void Awake()
    {
        _colliderRef = GetComponent<Collider2D>();
        _spawnableObjectRef = GetComponentInParent<SpawnableObject>();
    }

    void OnEnable()
    {
        // Hiding everything here means a reused instance shows nothing and cannot be collected
        // until SetMountType runs, and the cleared flag keeps Update from moving it.
        EnableRenderers(false);

        _activated = false;
    }

    void OnDisable()
    {
        if (OnCollected != null && OnMissed != null)
        {
            OnMissed();

            OnCollected = null;
            OnMissed = null;
        }
    }

    /// <summary>
    /// Switches the collider, every pickup root, its lose-mount object and every upgrade holder
    /// together, whichever type is active.
    /// </summary>
    void EnableRenderers(bool state)
    {
        _colliderRef.enabled = state;
        foreach (MountPickupInfo pickupInfo in _MountPickups)
        {
            pickupInfo._GameObject.SetActive(state);
            pickupInfo._LoseMountObject.SetActive(state);

            foreach (UpgradeSpriteInfo upgradeInfo in pickupInfo._Upgrades)
                foreach (GameObject obj in upgradeInfo._Holder)
                    obj.SetActive(state);
        }
    }

    public void SetMountType(MountType type, MountUpgradeType upgradeType, bool mountable = true)
    {
        // Takes the first entry whose type matches; if there is none, the method returns with no
        // state changed, so the mount stays hidden and still.
        MountPickupInfo pickupInfo = Array.Find(_MountPickups, x =>
        {
            if (x._Type == type)
                return true;

            return false;
        });
        if (pickupInfo == null) return;

        pickupInfo._GameObject.SetActive(true);
        _type = type;
        _upgradeType = upgradeType;

        foreach (UpgradeSpriteInfo upgradeInfo in pickupInfo._Upgrades)
        {
            if (upgradeInfo._Type != upgradeType) continue;

            foreach (GameObject go in upgradeInfo._Holder)
                go.SetActive(true);
        }

        // With mountable false the collider stays off, so the player cannot collect it, and the
        // lose-mount object is shown instead.
        _colliderRef.enabled = mountable;
        _mountable = mountable;

        if (!_mountable) pickupInfo._LoseMountObject.SetActive(true);

        _activated = true;
    }

    void Update()
    {
        if (!_activated) return;

        Vector3 pos = _spawnableObjectRef.RawVirtualPosition;

        Vector3 slope = GameTerrainHandler.GetSlopeAtVirtualPosition(pos);

        float mountSpeed = 0;
        if (_mountable)
        {
            mountSpeed = PlayerUtil.ThePlayerController()._CurVelocity.magnitude;
            mountSpeed = MountsHandler.CalculateMountSpeed(mountSpeed);
        }
        else
        {
            mountSpeed = MountsHandler.GetDismountedMountSpeed();
        }

        // Moves along the slope by speed times smoothed frame time; for example, slope (1,0,0),
        // speed 10 and delta 0.02 advance 0.2 units.
        Vector3 newPos = pos + slope * mountSpeed * GameManager.SmoothDeltaTime;
        newPos.z = 5f;

        Vector3 virtualPosOnTrack;
        Vector3 normalUp;
        // The new position and up vector are applied only when snapping succeeds; otherwise the
        // mount keeps last frame's pose.
        if (_spawnableObjectRef.GetSnapPosAndNormal(newPos, out virtualPosOnTrack, out normalUp))
        {
            _spawnableObjectRef.RawVirtualPosition = virtualPosOnTrack;
            _spawnableObjectRef.transform.up = normalUp;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "Player")
        {
            EnableRenderers(false);

            PlayerUtil.ThePlayer().GetComponent<PlayerMountController>().AddMount(_type, _upgradeType);
            if (OnCollected != null)
            {
                OnCollected();
                OnCollected = null;
            }

            _activated = false;
        }
    }
}
