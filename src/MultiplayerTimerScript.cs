/*
 * Animates the centre countdown text and formats the clock text of the challenge HUD. StartScalar
 * sets the text and runs a one-second coroutine that grows the text along the curve while fading
 * it out. StopScalar cancels that coroutine and snaps the text back to its minimum size, so
 * callers stop before restarting.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MultiplayerTimerScript : MonoBehaviour
{
    public float _MaxScale, _MinScale;
    public Transform _Timer, _Clock;
    public Color _TextColor, _OutlineColor;
    public AnimationCurve _AnimCurve;
    /// <summary>
    /// text in the adda Timer.
    /// call stopscaling 1st if you are calling multiple times
    /// </summary>
    /// <param name="text"></param>
    public void StartScalar(string text)
    {
        _Timer.GetComponent<Text>().text = text;
        StartCoroutine("ScalerCR");
    }

    public void StopScalar()
    {
        StopCoroutine("ScalerCR");
        // Snaps to the minimum size so a stopped animation does not leave the text enlarged.
        _Timer.localScale = _MinScale * Vector3.one;
    }

    public void SetTextNull()
    {
        _Timer.GetComponent<Text>().text = string.Empty;
    }

    /// <summary>
    /// For one second, the scale is the minimum plus the curve times the maximum. The text alpha is
    /// the set alpha times one minus the curve, clamped, so a curve rising from 0 to 1 grows the
    /// text while fading it out.
    /// </summary>
    IEnumerator ScalerCR()
    {
        float time = Time.time;
        float t = time + 1.0f;
        var textColor = _TextColor;
        var outlineColor = _OutlineColor;
        while (Time.time < t)
        {
            _Timer.localScale = (_MinScale + _AnimCurve.Evaluate(Time.time - time) * _MaxScale) * Vector3.one;
            textColor.a = Mathf.Clamp(1.0f - _AnimCurve.Evaluate(Time.time - time), 0.0f, 1.0f) * _TextColor.a;
            _Timer.GetComponent<Text>().color = textColor;
            // The outline stays fully transparent throughout.
            outlineColor.a = 0.0f;
            _Timer.GetComponent<Outline>().effectColor = outlineColor;

            yield return null;
        }

        _Timer.localScale = _MinScale * Vector3.one;
    }

    public void ShowTime(int time)
    {
        _Clock.GetComponent<Text>().text = TimeLeft(time);
    }

    /// <summary>
    /// Formats whole seconds as minutes:seconds with two-digit seconds: 75 gives 1:15 and 9 gives
    /// 0:09. Minutes wrap at 60, so 3600 gives 0:00.
    /// </summary>
    private string TimeLeft(int time)
    {
        string finalString = "{x}:{y}";

        int remainder = time % 60;
        time = time / 60;

        int mins = time % 60;

        if (mins < 1)
        {
            finalString = finalString.Replace("{x}", "0");
        }
        else
        {
            finalString = finalString.Replace("{x}", "" + mins);
        }

        if (remainder < 10)
        {
            finalString = finalString.Replace("{y}", "0" + remainder);
        }
        else 
        {
            finalString = finalString.Replace("{y}", "" + remainder);
        }

        return finalString;
    }

}
