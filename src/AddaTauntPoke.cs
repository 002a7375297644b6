/*
 * Shows a taunt's text and image. Initialize copies any non-null text and sprite from the config.
 * Execute activates the object and stores the callback, and AnimationComplete hides the object and
 * fires that callback. Nothing in this class calls AnimationComplete, so a run ends only when an
 * outside caller invokes it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AddaTauntPoke : MonoBehaviour, AddaPoke 
{
	public Text _TextRef;
	public Image _PicRef; 
	private Action _OnAnimationComplete;
	void Awake () 
	{
	}
	
	public void Initialize(PokeConfigInfo config, AddaPokeHandler pokeHandler)
	{
		if (config._displayText != null)
		{
			_TextRef.text = config._displayText;
		}
		if (config._displayImage != null)
		{
			_PicRef.sprite = config._displayImage;
		}
	}
	
	public void Execute(Action onComplete = null)
	{
		gameObject.SetActive(true);
		_OnAnimationComplete = onComplete;
	}
	
	public PokeType GetTauntType()
	{ 
		return PokeType.Taunt;
	}

	public void AnimationComplete()
	{
		gameObject.SetActive(false);
		if (_OnAnimationComplete != null)
		{
			_OnAnimationComplete();
		}
	}
}
