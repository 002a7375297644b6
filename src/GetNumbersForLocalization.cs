/*
 * On every frame, takes the first run of digits in the first Text component, parses it, and
 * replaces the whole text with that number's localized string. When isScore is false, "m" is
 * appended.
 */
using UnityEngine;

using System.Text.RegularExpressions;
using UnityEngine.UI;

public class GetNumbersForLocalization : MonoBehaviour {

    public Text[] Texts;
    public bool isScore;
    public bool SecondsPlayed;

    void Start () {		
	}
	
	// Update is called once per frame
	void Update () {
        Texts = this.GetComponents<Text>();
        string value = Regex.Match(Texts[0].text, @"\d+").Value;
        string[] aa = Regex.Split(Texts[0].text, @"\d+");
        // Parsing throws if the text holds no digits, because the match value is then empty.
        int number = int.Parse(value);

        if (isScore)
        {
            Texts[0].text = Localization.getInstance().GetString(number.ToString());

        }
        else
        {
            Texts[0].text = Localization.getInstance().GetString(number.ToString()) + "m";

        }

    }
}
