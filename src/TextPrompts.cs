/*
 * Returns a random inspector-set message for a TextMessageType. The first matching entry wins, and
 * an unconfigured type gives an empty string.
 */
using UnityEngine;

[System.Serializable]
public class TextPromptTypes
{
	public TextMessageType _MessageType;
	public string[]  _Messges;
}
public class TextPrompts : MonoBehaviour {

	public TextPromptTypes[] _Prompts;

	public static TextPrompts _Instance;

	// Use this for initialization
	void Start () {
		_Instance = this;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public string GetRandomText(TextMessageType messageType)
	{
		for(int i = 0; i < _Prompts.Length; i++)
		{
			if(_Prompts[i]._MessageType == messageType)
			{
				// Integer Random.Range excludes its upper bound, so every drawn index is valid.
				return _Prompts[i]._Messges[Random.Range(0, _Prompts[i]._Messges.Length)];
			}
		}
		return string.Empty;
	}
}
