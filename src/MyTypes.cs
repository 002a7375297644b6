/*
 * Serializable data edited in the Unity inspector: per-mount settings such as names, store assets,
 * upgrade list, player parameters, offset and a scale cap defaulting to 10, plus per-upgrade cost,
 * unlock rank and visuals.
 */
using System;
using UnityEngine;

[Serializable]
public class MountConfigInfo
{
    public MountType _Type;
    public string _MountName;
    public string _MountAttribute;
    public Sprite _TempSprite;
    public GameObject _MountAnimatorForStore;
    public UpgradeInfo[] _Upgrades;
    public PlayerParamsSet _playerParams;
    public Vector3 _PositionOffset;
    public float _MaxScale = 10f;
}
[Serializable]
public class UpgradeInfo
{
    public MountUpgradeType _UpgradeType;
    public GameObject _PowerUp;
    public string _UpgradeTitle;
    public string _UpgradeAttribute;
    public int _Cost;
    public int _UnlockAtRank;
    public string _MountName;
    public int _MaxScale;
    public Vector3 _xyzOffset;
    public Sprite _Sprite;
}
