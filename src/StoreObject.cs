/*
 * Serializable store data. IAPObject holds one character's in-app purchase flag, price and SKU,
 * and StoreObject holds everything NewStoreManager looks up per character, from cost and puppet
 * prefab to rank-up and trial settings.
 */
using System;
using UnityEngine;

[System.Serializable]
public class IAPObject
{
	public bool _IsIAP;
	/// <summary>
	/// New entries start at this price; GetIAPCostOfItem returns it.
	/// </summary>
	public float _IAPCost = 10f;
	public string _skuID;
};

[System.Serializable]
public class StoreObject
{
	public PlayableCharacter _Character;       
	public string _Name;
	public string _Attribute;
	public Sprite _Image;
	public float _Cost;
	public RuntimeAnimatorController _Animator;  
	public GameObject _PuppetAnimation;
	public bool _AvailableForPurchase;
	public bool _DefaultCharacter;
	public int _UnlockAtRank;
	public IAPObject _IAPObject;
	public Vector3 _PositionOffset;
	public float _MaxScale;
	public bool _IsPartOfRankUp;
	public Sprite _SpriteForTrialOptional;
	public string _BodyTextForTrialOptional;
	public NonRankRewardInfo _TrialInfo;
	public bool _IsFBReward;
	public bool _IsBobbleCharacter;
};
