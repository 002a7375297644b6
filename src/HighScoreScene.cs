/*
 * Plays a delayed high-score celebration on one text label. After _TimeForGratification seconds,
 * the old value fades out and the new high score fades in with a sound. The font then grows to
 * _MaxFontSize and shrinks back to _MinFontSize, with each stage a coroutine that starts the next
 * by name and advances one step per frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class HighScoreScene : MonoBehaviour
{
	public Text _HichScoreText;
	public float _TimeForGratification;
	public int _MinFontSize;
	public int _MaxFontSize;

	public void ShowHighScoreGratification()
	{
		// Invoke and the StartCoroutine calls below use method-name strings, so renaming a stage
		// breaks the chain silently.
		Invoke("StartGratification", _TimeForGratification);
	}

	private void StartGratification()
	{
		StartCoroutine("FadeOutOldScore");
	}

	private IEnumerator FadeOutOldScore()
	{
		// Alpha steps 1, 0.93, and so on down to about 0.02 over 15 frames, so the text never
		// reaches full transparency.
		for(float f = 1f; f >= 0 ; f -= 0.07f)
		{
			Color c = _HichScoreText.color;
			c.a = f;
			_HichScoreText.color = c;

			yield return null;
		}
		StartCoroutine("FadeInNewScore");
	}

	private IEnumerator FadeInNewScore()
	{
		SoundManager.PlayEffect(SoundEffects.RANK_UP);
		_HichScoreText.text = ScoreManager.GetHighScore().ToString();
		// Steps 0.01 per frame, so the fade-in takes about 100 frames.
		for(float f = 0f; f <= 1f ; f += 0.01f)
		{
			Color c = _HichScoreText.color;
			c.a = f;
			_HichScoreText.color = c;

			yield return null;
		}
		StartCoroutine("DoScaling");
	}

	private IEnumerator DoScaling()
	{
		// Adds one point per frame, so a font size of 40 with a max of 50 takes 10 frames, and if
		// the size is already at or above the max the loop is skipped.
		for(int i = _HichScoreText.GetComponent<Text>().fontSize; i < _MaxFontSize ; i++)
		{
			_HichScoreText.GetComponent<Text>().fontSize++;
			yield return null;
		}
		StartCoroutine("ScaleDown");
	}

	private IEnumerator ScaleDown()
	{
		for(int i = _HichScoreText.GetComponent<Text>().fontSize; i > _MinFontSize ; i--)
		{
			_HichScoreText.GetComponent<Text>().fontSize--;
			yield return null;
		}
	}
}
