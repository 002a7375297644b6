/*
 * Fills a picker scroll list with one entry per store object from the scene's NewStoreManager, and
 * resizes and fades the entries' images on scroll by their distance from the center. Awake reuses
 * itemObject for the store object whose name matches it and clones it for every other one. It then
 * gives each entry its animator controller, label and sprite, and parents it under the scroll
 * content. Because this runs in Awake, the entries exist before any Start method runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Picker;

public class PickerScript : MonoBehaviour
{
	public GameObject itemObject;

	public PickerScrollRect pickerScroll;
	public Sprite _Glow;
	public Sprite _FxImg;

	private NewStoreManager _StoreManager;

	public GameObject _CharacterCanvas;
	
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
	
	private List<Image>
		itemImages = new List<Image>();
	
	private List<Text>
		itemTexts = new List<Text>();

	public GameObject _ColumnMount;

	public Text _SelectedText;


	void Awake()
	{
		// A NewStoreManager must already be in the scene when Awake runs, because its store
		// objects drive the loop below.
		_StoreManager = FindObjectOfType<NewStoreManager>();
		RectTransform _RectTransform = pickerScroll.content;

		for(int _Index=0; _Index<_StoreManager._StoreObjects.Length; _Index++)
		{
			GameObject _GO = itemObject;

			if(_StoreManager._StoreObjects[_Index]._Name != itemObject.name)
			{
				// Every store object whose name differs from the template gets its own clone.
				_GO = Instantiate(itemObject);
				_GO.name = _StoreManager._StoreObjects[_Index]._Name;
			}

			// Every entry's root must carry an Animator, because the store object's controller is
			// assigned to it.
			_GO.GetComponent<Animator>().runtimeAnimatorController = _StoreManager._StoreObjects[_Index]._Animator;

			Text _Text = _GO.GetComponentInChildren<Text>();
			_Text.text = _StoreManager._StoreObjects[_Index]._Name;

			// Relies on the prefab's child order: glow, effect, then item sprite.
			Image[] _Images = _GO.GetComponentsInChildren<Image>();
			_Images[0].sprite = _Glow;
			_Images[1].sprite = _FxImg;
			if(_StoreManager._StoreObjects[_Index]._Image != null)
			{
				_Images[2].sprite = _StoreManager._StoreObjects[_Index]._Image;
			}
			


			itemImages.Add(_Images[0]);
			itemImages.Add(_Images[1]);

			// Only a third image that has a sprite joins the scaled list.
			if(_Images[2].sprite != null)
			{
				itemImages.Add(_Images[2]);
			}

			itemTexts.Add(_Text);

			_GO.transform.SetParent(_RectTransform);
		}
    }
	
	public void OnScroll (Vector2 normalizedPosition)
	{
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
			
			// Images wholly outside the picker's width are skipped.
			if((_Position + _ItemExtends) < _LeftBounds || _RightBounds < (_Position - _ItemExtends))
			{
				continue;
			}

			float _Size = 0.0f;
			// The factor falls linearly from 1 at the center to 0 at minDistance. With minDistance
			// 100, an image 25 away gets 0.75.
			float _Alpha = Mathf.Clamp01((minDistance - Mathf.Abs(_Position - _Center)) / minDistance);
			if (_Image.name == "Icon")
			{
				_Size = Mathf.Lerp(minSize, maxSize, _Alpha);	
			}
			else
			{
				_Size = Mathf.Lerp(minSize+100, maxSize+100, _Alpha);	
				
			}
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
	/// Searches the direct children of _ColumnMount by name and returns null when nothing matches.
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
	/// Keeps the label in step with the picker's selection every frame.
	/// </summary>
	void Update()
	{
		_SelectedText.text = pickerScroll.GetSelectedItem().name;
	}
}
