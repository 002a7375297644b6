/*
 * Fills a picker scroll list with one entry per mount config, then resizes and fades the entries'
 * images on each scroll by their distance from the picker's center. Start reuses itemObject itself
 * for the config whose name matches it. For other configs it clones itemObject only when one of
 * the config's upgrades has a type equal to the store unlock upgrade; otherwise the entry stays
 * itemObject. Start also places a copy of the store animator under each entry's AnimatedPuppet
 * child and turns on the power-ups of unlocked upgrades. OnScroll works on the itemImages list
 * that Start fills, and Update copies the selected item's name into a label every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Picker;

public class PickerMounts : MonoBehaviour
{
	public GameObject itemObject;

	public PickerScrollRect pickerScroll;
	public Sprite _Glow;
	public Sprite _FxImg;
	public GameObject _CharacterCanvas;
	
	/// <summary>
	/// The distance from the picker center at which the scaling factor in OnScroll reaches zero.
	/// </summary>
	[SerializeField]
	private float
		minDistance;
	
	[SerializeField]
	private float
		minAlpha;
	
	[SerializeField]
	private float
		minSize;
	
	[SerializeField]
	private float
		maxSize;
	
	/// <summary>
	/// Up to three images per entry: glow, effect, and the mount sprite when one is set.
	/// </summary>
	private List<Image>
		itemImages = new List<Image>();
	
	private List<Text>
		itemTexts = new List<Text>();

	public MountsHandler _MountsHandler;

	public GameObject _ColumnMount;

	public Text _SelectedText;


	void Start ()
	{
		RectTransform _RectTransform = pickerScroll.content;

		for(int _Index=0; _Index<_MountsHandler._MountConfig.Length; _Index++)
		{
			GameObject _GO = itemObject;

			if(_MountsHandler._MountConfig[_Index]._MountName != itemObject.name)
			{
				// Compared with each upgrade's type cast to int, to decide whether this mount gets
				// its own cloned entry.
				int _CurrentMountUnlockUpgrade = MountsHandler.GetUnlockUpgradeInStore(_MountsHandler._MountConfig[_Index]._Type);

				for(int _UpgradesIndex=0; _UpgradesIndex<_MountsHandler._MountConfig[_Index]._Upgrades.Length; _UpgradesIndex++)
				{
					if((int)_MountsHandler._MountConfig[_Index]._Upgrades[_UpgradesIndex]._UpgradeType == _CurrentMountUnlockUpgrade)
					{
						_GO = Instantiate(itemObject);
						_GO.name = _MountsHandler._MountConfig[_Index]._MountName;
						// Empties the copied AnimatedPuppet so only this mount's store animator is
						// added under it later.
						foreach(Transform _T in _GO.transform.FindChild("AnimatedPuppet"))
						{
							Destroy(_T.gameObject);
						}
					}
				}
			}

			Text _Text = _GO.GetComponentInChildren<Text>();
			_Text.text = _MountsHandler._MountConfig[_Index]._MountName;

			// The indexes follow the prefab's child order: glow first, effect second, mount sprite
			// third.
			Image[] _Images = _GO.GetComponentsInChildren<Image>();
			_Images[0].sprite = _Glow;
			_Images[1].sprite = _FxImg;
			if(_MountsHandler._MountConfig[_Index]._TempSprite != null)
			{
				_Images[2].sprite = _MountsHandler._MountConfig[_Index]._TempSprite;
			}


			itemImages.Add(_Images[0]);
			itemImages.Add(_Images[1]);

			// An image with no sprite is left out of itemImages, so OnScroll never resizes or
			// fades it.
			if(_Images[2].sprite != null)
			{
				itemImages.Add(_Images[2]);
			}

			itemTexts.Add(_Text);

			// Parenting under the scroll content is what places the entry in the picker list.
			_GO.transform.SetParent(_RectTransform);

			if(_MountsHandler._MountConfig[_Index]._MountAnimatorForStore != null)
			{
				Transform _MountAnimatorForStore = Instantiate(_MountsHandler._MountConfig[_Index]._MountAnimatorForStore.transform);
				_MountAnimatorForStore.parent = _GO.transform.FindChild("AnimatedPuppet");
				_MountAnimatorForStore.gameObject.SetActive(true);

				// The animator sits 60 units down, and moves to 125 down once any power-up is
				// shown.
				Vector3 _Direction = new Vector3(0, -60, 0);
				_MountAnimatorForStore.transform.localPosition = _Direction;

				int _UnlockedUpgradeLevel = MountsHandler.GetUnlockedUpgradeLevel(_MountsHandler._MountConfig[_Index]._Type);

				// Inclusive upper bound: an unlocked level of 2 turns on the power-ups of upgrades
				// 0, 1 and 2.
				for(int _UpgradeIndex=0; _UpgradeIndex<=_UnlockedUpgradeLevel; _UpgradeIndex++)
				{
					if(_MountsHandler._MountConfig[_Index]._Upgrades[_UpgradeIndex]._PowerUp != null)
					{
						Transform _PowerUp = _MountAnimatorForStore.FindChild(_MountsHandler._MountConfig[_Index]._Upgrades[_UpgradeIndex]._PowerUp.name);
						
						// If the power-up is not a direct child, one more level of children is
						// searched, and the last match by name wins.
						if(_PowerUp == null)
						{
							foreach(Transform _T in _MountAnimatorForStore)
							{
								foreach(Transform _TT in _T)
								{
									if(_MountsHandler._MountConfig[_Index]._Upgrades[_UpgradeIndex]._PowerUp.name == _TT.name)
									{
										_PowerUp = _TT;
									}
								}
							}
						}
						_PowerUp.gameObject.SetActive(true);

						Vector3 _PowerUpDirection = new Vector3(0, -125, 0);
						_MountAnimatorForStore.transform.localPosition = _PowerUpDirection;
					}
				}


			}
		}
    }
	
	public void OnScroll (Vector2 normalizedPosition)
	{
		// The bounds are in world x, so they are compared with each image's world position below.
		float _Center = pickerScroll.transform.position.x;
		float _Extends = ((RectTransform)pickerScroll.transform).sizeDelta.x * 0.5f;
		float _LeftBounds = _Center - _Extends;
		float _RightBounds = _Center + _Extends;

		for(int _Index=0; _Index<itemImages.Count; _Index++)
		{
			Image _Image = itemImages[_Index];
			float _Position = _Image.transform.position.x;

			RectTransform _RectTransform = _Image.rectTransform;
			float _ItemExtends = _RectTransform.sizeDelta.x * 0.5f;
			
			// Images lying wholly outside the picker's width are skipped and keep their last size
			// and color.
			if((_Position + _ItemExtends) < _LeftBounds || _RightBounds < (_Position - _ItemExtends))
			{
				continue;
			}

			float _Size = 0.0f;
			// Worked example with minDistance 200: an image 50 from the center gives (200-50)/200
			// = 0.75, and any image 200 or more away gives 0, which means minimum size and
			// minAlpha.
			float _Alpha = Mathf.Clamp01((minDistance - Mathf.Abs(_Position - _Center)) / minDistance);
			if (_Image.name == "Icon")
			{
				_Size = Mathf.Lerp(minSize, maxSize, _Alpha);	
			}
			else
			{
				// Images not named Icon use a range 100 larger. For example, with minSize 100,
				// maxSize 200 and a factor of 0.75, an Icon gets 175 and any other image gets 275.
				_Size = Mathf.Lerp(minSize+100, maxSize+100, _Alpha);	

			}
			// With minAlpha 0.3 and a factor of 0.75, alpha becomes 0.3 + 0.7*0.75 = 0.825.
			_Alpha = Mathf.Lerp(minAlpha, 1, _Alpha);

			_RectTransform.sizeDelta = new Vector2(_Size, _Size);
			_Image.color = new Color(1, 1, 1, _Alpha);
		}

	}

	public string GetSelectedItem()
	{
		if(pickerScroll != null)
		{
			return pickerScroll.GetSelectedItem().name;
		}

		return string.Empty;
	}

	public GameObject GetPresentSelectedItem()
	{
		if(pickerScroll != null)
		{
			return pickerScroll.GetSelectedItem();
		}
		
		return null;
	}

	/// <summary>
	/// Searches only the direct children of _ColumnMount and returns the first one whose name
	/// matches, or null.
	/// </summary>
	public PickerItem GetPickerItem(string name)
	{


		if(pickerScroll != null)
		{
			foreach (Transform childTransform in _ColumnMount.transform) 
			{

				if(childTransform.name == name)
				{
					return childTransform.GetComponent<PickerItem>();
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// Copies the picker's current selection name into the label every frame.
	/// </summary>
	void Update()
	{
		_SelectedText.text = pickerScroll.GetSelectedItem().name;
	}
}
