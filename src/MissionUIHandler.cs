/*
 * Builds and animates the mission word strip and the next-rank preview on the mission panel.
 * SetWordForMission turns a word into one Text child of _WordsList per letter, named by its
 * 1-based position, plus one hidden shared "collectLetter" child. SetLetterCompleted then finds
 * letters by that name, flies the shared letter in from below and starts a scale pulse. Initialize
 * must copy the Outline and Shadow settings from _WordsList before any letter is built, which
 * SetWordForMission ensures. SetMissionText separately rebuilds the preview as a mount puppet, a
 * locked-character puppet or a sprite, and MakeUIDisappear/MakeUIReappear swap letter colors for
 * pause.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using GreedyGame.Runtime;

/// <summary>
/// Missions UI handler API.
/// </summary>
public class MissionUIHandler : MonoBehaviour {

	public Text _MissionTextbox;
	public Text _currentRankText;
	public Text _MissionWordText;
	public GameObject _MissionPanel;
	public GameObject _WordsList;
	public Font _font;
	/// <summary>
	/// GetFontSize overwrites this on every SetWordForMission call, so the inspector value only
	/// matters before the first word is built.
	/// </summary>
	public float _DistanceBetweenLetters;

	char[] _Letters;
	string _WordToDisplay;
	int _Completed = 0;
	string _WordString;
	Vector2 _position;
	Vector2 _WordPos;

	[Header("Current Rank Text Fields")]
	[SerializeField] public Text _CurrentRankTextBox;
	[SerializeField] public string _CurrentRankString;

	[Header("Before and After Colors")]
	public Color _BeforeCollecting;
	public Color _AfterCollecting;

	float _startPosX;
	float _endPosX;
	float _offsetX;
		
	/// <summary>
	/// Effect settings copied once by Initialize from the Outline and Shadow on _WordsList and
	/// applied to every letter; they stay at their zero defaults until Initialize runs.
	/// </summary>
	Vector2 _Outline;
	Vector2 _Shadow;
	Color _OutlineColor;
	Color _ShadowColor;

	[Header("Mission Panel Colors")]
	public Color _OnPauseWords;
	public Color _OnPauseWordsNotCollected;
	public Color _OnPauseOutline;

	bool _initialized = false;
	public Image _NextUnlockImage;
	MountsHandler _MountsHandler = null;
	NewStoreManager _NewStoreManager = null;
	public MissionPanelPositionHelper _MissionPanelPositionHelper;
	public GameObject _AnimatedPuppet;
	public GameObject _UnlockedCharacters;
	GameObject _missionPanelPuppetObjectCharacter = null;


	void Initialize()
	{
		// The guard makes repeated calls from OnFirstPlay and from SetWordForMission harmless.
		if (_initialized == true) {
			return;
		}
		_Outline	= _WordsList.GetComponent<Outline> ().effectDistance;
		_OutlineColor = _WordsList.GetComponent<Outline> ().effectColor;
		_Shadow		= _WordsList.GetComponent<Shadow> ().effectDistance;
		_ShadowColor = _WordsList.GetComponent<Shadow> ().effectColor;
		_initialized = true;
	}
	void Awake()
	{
		_MountsHandler = FindObjectOfType<MountsHandler> ();
		_NewStoreManager = FindObjectOfType<NewStoreManager> ();
		PlayLoop.OnFirstPlay( () =>
		{
			Initialize ();
		});
		// On every replay after the first, this hides the strip once no next rank exists and
		// resets both pulse counters, so each new run starts with the same number of pulses.
		PlayLoop.OnRepeatPlay(() =>
			{
				if(RankAndMissionsHandler.HasNextRank() == false)
				{
					_MissionPanel.SetActive(false);
					_WordsList.SetActive(false);
				}
				count = 1;
				_HeartBeatCount = 1;
			});
	}
	
	void OnEnable () {
		
	}

	// Use this for initialization
	void Start () {
		// The Text on _WordsList itself is hidden, so only its per-letter children render, while
		// its Outline and Shadow serve as templates.
		_WordsList.GetComponent<Text>().enabled = false;
	}
	
	void Update () {

	}
	void LateUpdate()
	{
		if (_MissionPanel.activeInHierarchy == true && _missionPanelPuppetObjectCharacter != null) {
			_missionPanelPuppetObjectCharacter.transform.localPosition = _NewStoreManager.GetPositionOffset(RankAndMissionsHandler.GetRankInfo()._PlayableCharacter);
		}
	}

	public void SetMissionText(string MissionText, string currentRank, Sprite nextUnlockImage)
	{
		_MissionWordText.text = MissionText;
		// The label is built from RankAndMissionsHandler's zero-based rank plus one, so rank 0
		// displays as 1.
		_currentRankText.text = (RankAndMissionsHandler.GetCurrentRank () + 1).ToString ();
		_CurrentRankTextBox.text = _CurrentRankString.ToString ();
		// Everything from the previous call is hidden and the old puppets are destroyed first, so
		// a null RankInfo leaves the preview empty. Destroy is deferred to the end of the frame,
		// which also keeps the child enumeration valid.
		_UnlockedCharacters.gameObject.SetActive (false);
		_AnimatedPuppet.SetActive (false);
		_NextUnlockImage.gameObject.SetActive (false);
		foreach (Transform t in _AnimatedPuppet.transform) {
			Destroy (t.gameObject);
		}
		_missionPanelPuppetObjectCharacter = null;
		RankInfo rankInfo = RankAndMissionsHandler.GetRankInfo ();
		if(rankInfo == null)
		{
			return;
		}
		// Only one preview is shown. A mount reward wins, then a character reward that is still
		// locked, and otherwise the sprite; a character reward that is already owned falls through
		// to the sprite.
		if (rankInfo._MountType != MountType.None) {
			_AnimatedPuppet.SetActive (true);
			MountConfigInfo mountInfo = _MountsHandler.GetMountConfig (rankInfo._MountType);
			if (mountInfo._MountAnimatorForStore != null) {
				Transform newAnimationObject = Instantiate (mountInfo._MountAnimatorForStore.transform);
				newAnimationObject.transform.parent = _AnimatedPuppet.transform;
				// Scale and position come from the helper per mount type and are set after
				// parenting, so they are local to _AnimatedPuppet.
				newAnimationObject.localScale = _MissionPanelPositionHelper.GetScaleForMount(rankInfo._MountType);
				newAnimationObject.localPosition = _MissionPanelPositionHelper.GetPositionForMount(rankInfo._MountType);
				newAnimationObject.gameObject.SetActive(true);
				MountUpgradeReferenceHandler mountUpgradeReference = newAnimationObject.GetComponent<MountUpgradeReferenceHandler>();
				if(mountUpgradeReference != null)
				{
					// Only the objects for this rank's upgrade level are switched on; a null or
					// empty result leaves the base mount as instantiated.
					GameObject[] allUpgradedObjects = mountUpgradeReference.GetUpgradeReferencesFor(rankInfo._MountUpgrade);
					if(allUpgradedObjects != null && allUpgradedObjects.Length > 0)
					{
						foreach(GameObject go in allUpgradedObjects)
						{
							go.SetActive(true);
						}
					}
				}
			}
		}
		else if(rankInfo._PlayableCharacter != PlayableCharacter.NONE && NewStoreManager.IsPlayableCharacterLocked(rankInfo._PlayableCharacter))
		{
			_AnimatedPuppet.SetActive (true);
			Transform newAnimationObject = (Transform)Instantiate(_NewStoreManager.GetPuppetAnimationForItem(rankInfo._PlayableCharacter).transform, Vector3.zero, Quaternion.identity);
			newAnimationObject.parent = _AnimatedPuppet.transform;
			newAnimationObject.localPosition = _MissionPanelPositionHelper.GetPositionForCharacter(rankInfo._PlayableCharacter);
			newAnimationObject.localScale = _MissionPanelPositionHelper.GetScaleForCharacter(rankInfo._PlayableCharacter);
		}
		else
		{
			_NextUnlockImage.gameObject.SetActive(true);
			// With no sprite, the Image object stays active but its component is disabled, so
			// nothing is drawn.
			if(nextUnlockImage != null)
			{
				_NextUnlockImage.enabled = true;
				_NextUnlockImage.sprite = nextUnlockImage;	
			}
			else
			{
				_NextUnlockImage.enabled = false;
			}
		}
	}
	
	public void SetWordForMission(string Word, int completed = 0)
	{
		if(_initialized == false)
		{
			Initialize();
		}
		// Old letters, including the previous collect letter, are destroyed before the new word is
		// built.
		_collectEffectLetter = null;
		RemoveWordsList ();
		_Letters = Word.ToCharArray ();
		Vector2	_Anchor = _WordsList.GetComponent<RectTransform>().anchoredPosition;
		
		// This call must come before the size computation because GetFontSize also sets
		// _DistanceBetweenLetters.
		int fontSize = GetFontSize (Word);
		// Half the span between the first and last letter centres, used to centre the word. A
		// 7-letter word gets spacing 50, so size is 6*50/2 = 150 and x runs -150, -100, ... 150.
		float size = (_Letters.Length - 1) * _DistanceBetweenLetters / 2;
		for (int i = 0; i < _Letters.Length; i++) 
		{			
			// Letters before index completed start in the collected color, so a partly finished
			// mission redraws its progress.
			GameObject _letter = AddLetterObject(fontSize, size, _Letters[i].ToString(), i < completed);
			if(_letter == null)
			{
				continue;
			}
			// The names "1".."n" are the keys SetLetterCompleted uses to find letters.
			_letter.name = (i + 1).ToString();
			RectTransform _Rect = _letter.GetComponent<RectTransform>();
			Vector2	_Pos = _Anchor;
			_Pos.x = i * _DistanceBetweenLetters - size;
			_Rect.anchoredPosition= _Pos;

		}
		// Built last, with empty text, and kept hidden; MoveLetterToPos fills it in and shows it
		// for each collected letter.
		_collectEffectLetter = AddLetterObject(fontSize, size, string.Empty);
		_collectEffectLetter.name = "collectLetter";
		_collectEffectLetter.SetActive (false);
		_wordComplete = false;
	}

	/// <summary>
	/// Creates one letter child with the shared font, the captured outline and shadow settings
	/// (shadow disabled), and a color chosen by completed.
	/// </summary>
	GameObject AddLetterObject(int fontSize, float wordSize, string txt, bool completed = false)
	{
		GameObject _letter = new GameObject ();
		_letter.transform.parent = _WordsList.transform;

		_letter.transform.localPosition = Vector3.zero;
		_letter.transform.localScale = Vector3.one;

		Text _text = _letter.AddComponent<Text>();
		_letter.AddComponent<Shadow>();
		_letter.AddComponent<Outline>();

		_letter.GetComponent<Shadow>().enabled = false;
		_letter.GetComponent<Outline>().effectColor = _OutlineColor;
		_letter.GetComponent<Outline>().effectDistance = _Outline;


		_letter.GetComponent<Shadow>().effectColor = _ShadowColor;
		_letter.GetComponent<Shadow>().effectDistance = _Shadow;

		_letter.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
		_text.font = _font;
		_text.fontSize = fontSize;
		if(completed == true)
			_text.color = _AfterCollecting;
		else
			_text.color = _BeforeCollecting;
		_text.text = txt;
		return _letter;
	}

	/// <summary>
	/// count is 1-based. For a 5-letter word with count 5, letters 1-4 are recolored at once, and
	/// letter 5 flies in and, being the last, triggers the whole-word pulse instead of a
	/// single-letter heartbeat.
	/// </summary>
	public void SetLetterCompleted(int count, bool collected = true)
	{
		Transform _letter = null;
		for (int i = 1; i < count; i++) {
			// Any earlier letter that is not yet colored is caught up here without animation.
			_letter = _WordsList.transform.FindChild(string.Empty + i);
			if(_letter != null)
			{
				_letter.GetComponent<Text>().color = _AfterCollecting;
			}
		}

		_letter = _WordsList.transform.FindChild (string.Empty + count);
		if (_letter == null) {
			return;
		}
		// In uncollected mode the letter is recolored instantly, with no flight or pulse.
		if (collected == false) {
			_letter.GetComponent<Text>().color = _AfterCollecting;
			return;
		}
		_wordComplete = false;
		if (count == _Letters.Length) {
			_wordComplete = true;
		}
		StartCoroutine (MoveLetterToPos (_letter.GetComponent<RectTransform> ()));
	}

	/// <summary>
	/// Thresholds by length: up to 8 letters gives font 90 and spacing 50, 9-12 gives 80 and 45,
	/// and longer words give 55 and 30. For example, 10 letters gives font 80 and spacing 45.
	/// </summary>
	public int GetFontSize(string word)
	{
		int count = word.Length;
		if (count <= 8) {
			_DistanceBetweenLetters = 50.0f;
			return 90;
		} else if (count <= 12) {
			_DistanceBetweenLetters = 45.0f;
			return 80;
		} else {
			_DistanceBetweenLetters = 30.0f;
			return 55;
		}
	}

	/// <summary>
	/// All flights share the single collect letter, which starts at x 0, half a screen height below
	/// the strip's anchor.
	/// </summary>
	IEnumerator MoveLetterToPos(RectTransform letter)
	{
		_collectEffectLetter.SetActive (true);
		Vector2 finalPos = letter.anchoredPosition;
		Vector2 startPos = finalPos;
		RectTransform effectLetterRect = _collectEffectLetter.GetComponent<RectTransform>();
		startPos.x = 0;
		startPos.y = -Screen.height / 2;
		effectLetterRect.anchoredPosition = startPos;
		Text effectLetterText = effectLetterRect.GetComponent<Text>();
		effectLetterText.color = _AfterCollecting;
		effectLetterText.text = letter.GetComponent<Text>().text;
		bool reached = false;
		while (reached == false) 
		{
			// Each frame moves 20% of the remaining distance, an ease-out: from 500 units away the
			// steps are 100, 80, 64 and so on. The loop stops once a step is shorter than 1 unit
			// (squared length under 1).
			Vector2 diff = (finalPos - effectLetterRect.anchoredPosition) * 0.2f;
			effectLetterRect.anchoredPosition += diff;
			if(diff.sqrMagnitude < 1.0f)
			{
				reached = true;
			}
			yield return null;
		}
		_collectEffectLetter.SetActive (false);
		// The target letter keeps its earlier color until the flying copy arrives.
		letter.GetComponent<Text>().color = _AfterCollecting;
		if (_wordComplete == false) {
			StartCoroutine (ScaleLetterUp (letter.transform));
		} else {
			StartCoroutine (ScaleWord());
		}
		yield return null;
	}

	/// <summary>
	/// Pulse bounds. Growing loops stop once x exceeds _MaxScale and shrinking loops once x is at
	/// or below _MinScale; with 0.05 steps, each can end up to one step past its bound.
	/// </summary>
	public float _MinScale;
	public float _MaxScale;
	/// <summary>
	/// Grows the whole strip by 0.05 per frame on x and y, then hands over to ScaleWordDown.
	/// </summary>
	IEnumerator ScaleWord()
	{
		while(_WordsList.transform.localScale.x <= _MaxScale)
		{
			Vector2 _scale  = _WordsList.transform.localScale;
			_scale.x += 0.05f;
			_scale.y += 0.05f;
			_WordsList.transform.localScale = _scale;
			yield return null;
		}

		StartCoroutine(ScaleWordDown());
	}
	
	IEnumerator ScaleWordDown()
	{
		
		while (_WordsList.transform.localScale.x > _MinScale)
		{
			Vector2 _scale  = _WordsList.transform.localScale;
			_scale.x -= 0.05f;
			_scale.y -= 0.05f;
			_WordsList.transform.localScale = _scale;
			yield return null;
		}
		
		// count chains the pulses. Starting from 1 (set on replay), the word pulses three times as
		// count goes 1, 2, 3 and then resets to 1; from the field default 0 it pulses four times.
		if(count < 3)
		{
			StartCoroutine(ScaleWord());
			count++;
		}
		else
		{
			count = 1;
		}
		
		
	}
	
	IEnumerator ScaleLetterUp(Transform Letter)
	{

		while(Letter.localScale.x <= _MaxScale)
		{
			Vector2 _scale  = Letter.localScale;
			_scale.x += 0.05f;
			_scale.y += 0.05f;
			Letter.localScale = _scale;
			yield return null;
		}
		// Holds the peak for _TimeBeforeScaleDown before the heartbeat starts.
		this.RunLater(_TimeBeforeScaleDown, () =>
		{
			StartCoroutine(HeartBeatDown(Letter));
		});
	}
	
	public float _TimeBeforeScaleDown;
	
	IEnumerator HeartBeatDown(Transform Letter)
	{
		// One beat dips the letter just below _MaxScale - 0.15, and HeartBeatUp raises it back
		// above _MaxScale.
		while(Letter.localScale.x >= _MaxScale - 0.15f)
		{
			Vector2 _Scale  = Letter.localScale;
			_Scale.x -= 0.05f;
			_Scale.y -= 0.05f;
			Letter.localScale = _Scale;
			yield return null;
		}
		
		StartCoroutine(HeartBeatUp(Letter));
		
	}
	
	IEnumerator HeartBeatUp(Transform Letter)
	{
		while(Letter.localScale.x <= _MaxScale)
		{
			Vector2 _Scale  = Letter.localScale;
			_Scale.x += 0.05f;
			_Scale.y += 0.05f;
			Letter.localScale = _Scale;
			yield return null;
		}
		
		// _HeartBeatCount is shared by all letters. Starting from 1, a letter gets two dips before
		// ScaleLetterDown, and then the counter returns to 1.
		if(_HeartBeatCount < 2)
		{
			StartCoroutine(HeartBeatDown(Letter));
			_HeartBeatCount++;
		}
		else
		{
			_HeartBeatCount = 1;
			StartCoroutine(ScaleLetterDown(Letter));
		}
	}
	
	IEnumerator ScaleLetterDown(Transform Letter)
	{
		
		while (Letter.localScale.x > _MinScale)
		{
			Vector2 _scale  = Letter.localScale;
			_scale.x -= 0.05f;
			_scale.y -= 0.05f;
			Letter.localScale = _scale;
			yield return null;
		}
	}

	public void RemoveWordsList()
	{
		// Every child is removed, letters and the collect letter alike; destruction is deferred to
		// the end of the frame.
		foreach (RectTransform t in _WordsList.GetComponent<RectTransform>()) {
			Destroy(t.gameObject);
		}
	}

	public void RestartGame()
	{

	}
	
	/// <summary>
	/// Letters still in _BeforeCollecting become _OnPauseWordsNotCollected. Every other child,
	/// including the hidden collect letter, becomes _OnPauseWords.
	/// </summary>
	public void MakeUIDisappear()
	{
		foreach(Transform t in _WordsList.transform)
		{
			if(t.GetComponent<Text>().color == _BeforeCollecting)
			{
				t.GetComponent<Text>().color = _OnPauseWordsNotCollected;
			}
			else
			{
				t.GetComponent<Text>().color = _OnPauseWords;
			}
			t.GetComponent<Outline>().effectColor = _OnPauseOutline;
			t.GetComponent<Shadow>().enabled = false;
		}
		_MissionPanel.SetActive(false);
	}
	
	/// <summary>
	/// Reverses MakeUIDisappear by matching colors, so the two pause colors must differ; if they
	/// are equal, the first branch sends every letter back to _BeforeCollecting. Collected letters
	/// get their shadow enabled here, and _MissionPanel is not reactivated.
	/// </summary>
	public void MakeUIReappear()
	{
		foreach(Transform t in _WordsList.transform)
		{
			if(t.GetComponent<Text>().color == _OnPauseWordsNotCollected)
			{
				t.GetComponent<Text>().color = _BeforeCollecting;
				t.GetComponent<Shadow>().enabled = false;
			}
			else if(t.GetComponent<Text>().color == _OnPauseWords)
			{
				t.GetComponent<Text>().color = _AfterCollecting;
				t.GetComponent<Shadow>().enabled = true;
			}
			t.GetComponent<Outline>().effectColor = _OutlineColor;
		}
	}

	/// <summary>
	/// Shared by every MoveLetterToPos run and rebuilt by each SetWordForMission.
	/// </summary>
	GameObject _collectEffectLetter = null;
	/// <summary>
	/// Set by SetLetterCompleted when the last letter is collected; it makes the flight end in the
	/// word pulse instead of the letter heartbeat.
	/// </summary>
	bool _wordComplete = false;
	/// <summary>
	/// Counts whole-word pulses in ScaleWordDown; reset to 1 on replay.
	/// </summary>
	int count;
	/// <summary>
	/// Counts heartbeat dips across all letters; reset to 1 on replay and after each letter's last
	/// dip.
	/// </summary>
	int _HeartBeatCount;
}
