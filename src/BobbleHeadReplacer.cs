/*
 * Shows the stored bobble image on a SpriteRenderer or, when there is none, on a UI Image. On
 * Start each instance registers in a shared static array, builds a sprite from the PNG at the path
 * in BobbleHeadManager and picks an update lambda for its target. LateUpdate runs that lambda
 * every frame, so the built sprite is put back whenever something else has changed it.
 * HeadReplaced reloads every registered instance after a new path is saved, and OnDestroy removes
 * the instance from the array.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class BobbleHeadReplacer : MonoBehaviour
{
	private string _BobblePath;

	private byte[]    	pngData;
	private Texture2D	tex;

	private Sprite 			_ReplacedSprite;
	private SpriteRenderer 	_SR;
	private Image			_Image;
	
	private Action _UpdateSprite;
	
	private MainBobbleScript	_mainBobbleRef;
    
	
	private const int MAX_INSTANCE_COUNT = 10;
	private static int _InstanceCount = 0;
	/// <summary>
	/// Slots 0 to _InstanceCount-1 hold the live instances; registering appends at _InstanceCount,
	/// and removal moves the last one into the freed slot, so order is not kept.
	/// </summary>
	private static BobbleHeadReplacer[] _Is;
	
    private void Start()
    {
		RegisterInstance(this);
        _SR = GetComponent<SpriteRenderer>();
		_UpdateSprite = () => {
				// it can more than once so sprite may not be same in that case we should update the sprite
				if(_SR.sprite != _ReplacedSprite && _ReplacedSprite != null)
				{
					_SR.sprite = _ReplacedSprite;
					AdjustScale();
				}
			};
		
		// Without a SpriteRenderer, the Image version replaces the lambda above, so each instance
		// updates exactly one target.
		if(_SR == null)
		{
			_Image = GetComponent<Image>();
			_UpdateSprite = () => {
					// it can more than once so sprite may not be same in that case we should update the sprite
					if(_Image.sprite != _ReplacedSprite && _ReplacedSprite != null)
					{
						_Image.sprite = _ReplacedSprite;
					}
				};
		}
        LoadPersistedBobbleHead();

        AdjustScale();
    }
    private void AdjustScale()
    {
        if (_SR != null)
        {
            MainBobbleScript mainBobbleScript = GetMainBobbleScriptRef();
            if (mainBobbleScript != null)
            {
                Vector3 tempScalingVector = transform.localScale;
                transform.localScale = tempScalingVector;
            }
        }
    }

    private void LoadPersistedBobbleHead()
    {
		_BobblePath = BobbleHeadManager.GetBobblePath();

		if (_BobblePath != null)
		{
			pngData = System.IO.File.ReadAllBytes(_BobblePath);

			// LoadImage resizes the texture to the decoded image's size, so the initial 2x2 size
			// has no effect on the result.
			tex = new Texture2D(2, 2);
			tex.LoadImage(pngData);

			BobbleReplacer(tex);
		}
    }

    private MainBobbleScript GetMainBobbleScriptRef()
    {
        if(_mainBobbleRef == null)
        {
            _mainBobbleRef = FindObjectOfType<MainBobbleScript>();
        }
        return _mainBobbleRef;
    }
    public static void HeadReplaced()
    {
        for(int i=0;i<_InstanceCount;i++)
        {
            _Is[i].LoadPersistedBobbleHead();
        }
    }

    private static void RegisterInstance(BobbleHeadReplacer instance)
    {
      if (_Is == null)
      {
        Debug.Log("Initializing instance array of bobble head replacer, with " + MAX_INSTANCE_COUNT + " items");
        _Is = new BobbleHeadReplacer[MAX_INSTANCE_COUNT];
      }

      _Is[_InstanceCount] = instance;
      _InstanceCount++;
    }

    private static void DeRegisterInstance(BobbleHeadReplacer instance)
    {
        if (_Is == null || _Is.Length <= 0)
            return;
        int index = Array.FindIndex(_Is, x => x == instance);
        if (index < 0)
            return;
        
        // With three live instances and the one in slot 0 leaving, the instance in slot 2 moves to
        // slot 0 and slot 2 is cleared.
        _InstanceCount--;
        _Is[index] = _Is[_InstanceCount];
        _Is[_InstanceCount] = null;
    }

    private void LateUpdate() {
		if(_UpdateSprite != null)
		{
			_UpdateSprite();
		}
	}
    
    public void BobbleReplacer(Texture2D replace)
    {
        // Pixels per unit is height/1.39, so the sprite is always 1.39 world units tall: a
        // 278-pixel-high image gives 200 pixels per unit. The pivot is the centre.
        _ReplacedSprite =  Sprite.Create(replace, new Rect(0, 0, replace.width, replace.height), new Vector2(0.5f, 0.5f), ((float)replace.height)/1.39f);
    }

    private void OnDestroy()
    {
        DeRegisterInstance(this);
    }
}
