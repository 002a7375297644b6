/*
 * Shows the player's note count on a tap button and animates increases. Clicks are forwarded to an
 * optional callback. A NotesValueChanged event reads the count again from MultiplayerModeHandler
 * and calls SetNotes with animation. SetNotes then counts the text up over _AnimationTime while
 * cycling _Frames, stores the final value and fires the completion callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using PelviVex.Core;

[RequireComponent(typeof(TapButton))]
public class AddaNotesButton : MonoBehaviour
{
	[SerializeField] private Text _NoteText;
	[SerializeField] private GameObject[] _Frames;
	[SerializeField] private float _AnimationTime = 2.0f;

	private TapButton _Button;
	private Action _OnClickCallback;
	private Action _OnAnimationCompleteCallback;
	private int _notes;

	public void SetOnClickCallback(Action callback)
	{
		_OnClickCallback = callback;
	}

	public void SetOnAnimationCompleteCallback(Action callback = null)
	{
		_OnAnimationCompleteCallback = callback;
	}

	void Awake()
	{
		_Button = GetComponent<TapButton>();
		_Button.SetOnClickListener(delegate (string x)
		{

			if (_OnClickCallback != null)
			{
				_OnClickCallback();
			}

		});

		SimpleEventManager.RegisterForEvent(GameEvents.NotesValueChanged, OnNotesValueChanged);
	}

	void OnDestroy()
	{
		SimpleEventManager.DeRegisterForEvent(GameEvents.NotesValueChanged, (Action)OnNotesValueChanged);
	}

	void OnNotesValueChanged()
	{
		SetNotes(MultiplayerModeHandler.GetNumberOfNotes(), true);
	}

	void OnEnable()
	{
		SetAllFrames(false);
	}

	/// <summary>
	/// Updates at once when not animating or when the count stays the same or drops, so 50 to 30
	/// jumps straight. A rise animates only while the object is active in the hierarchy; otherwise
	/// neither _notes nor the text changes.
	/// </summary>
	public void SetNotes(int newNotes, bool animate = false)
	{
		if (!animate || newNotes <= _notes)
		{
			_notes = newNotes;
			_NoteText.text = _notes.ToString();
		}
		else if (gameObject.activeInHierarchy)
		{
			StartCoroutine(AnimateNotes(_AnimationTime, newNotes));
		}
	}

	IEnumerator AnimateNotes(float time, int newValue)
	{
		SetAllFrames(false);
		int cnt = _notes;
		int frame = 0;
		float totalTime = time;
		GameObject lastFrame = null;

		while (time > 0)
		{
			time -= Time.deltaTime;
			if (lastFrame != null)
			{
				lastFrame.SetActive(false);
			}
			// One frame object is active per rendered frame, cycling through _Frames and wrapping
			// back to the first, so _Frames needs at least one entry.
			_Frames[frame].SetActive(true);
			lastFrame = _Frames[frame];
			frame++;
			if (frame >= _Frames.Length)
			{
				frame = 0;
			}

			// _notes keeps the old value during the loop, so this interpolates from it. For 10 to
			// 20 over 2 s with 0.5 s left, 10 + 10 * 0.75 = 17.5, which truncates to 17.
			cnt = (int)(_notes + (newValue - _notes) * (1.0f - time / totalTime));
			_NoteText.text = cnt.ToString();
			yield return null;
		}

		SetAllFrames(false);
		// Called without animate, this stores newValue in _notes and shows it exactly, since the
		// value from the last loop pass can differ from it.
		SetNotes(newValue);
		if (_OnAnimationCompleteCallback != null)
		{
			_OnAnimationCompleteCallback();
		}
	}

	private void SetAllFrames(bool state)
	{
		Array.ForEach(_Frames, delegate (GameObject f)
		{
			f.SetActive(state);
		});
	}
}
