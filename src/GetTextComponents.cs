/*
 * At Start and then on every frame, replaces the content of every child Text, inactive ones
 * included, with its localization lookup. Each pass uses the previous pass's result as the next
 * key.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetTextComponents : MonoBehaviour
{

    public Text[] Texts;

    // Use this for initialization
    void Start ()
    {
        Texts = GetComponentsInChildren<Text>(true);
        foreach (var Text in Texts)
        {
            Text.text = Localization.getInstance().GetString(Text.text);
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        Texts = GetComponentsInChildren<Text>(true);
        foreach (var Text in Texts)
        {
            Text.text = Localization.getInstance().GetString(Text.text);
        }
    }
}
