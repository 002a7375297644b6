/*
 * Plays configured clips through ten AudioSources created in Awake, one per channel, where a
 * channel is an EffexSource value cast to an index. PlayEffect looks up a clip's settings by
 * SoundEffects id. It checks the music flag for BACKGROUND_MUSIC and UI_LEVEL_3, or the SFX flag
 * for the other channels, then plays the clip on its channel. Both flags persist in ZPlayerPrefs,
 * are cached statically on first read and default to on. HandleUI and UnHandleUI crossfade between
 * BG_MUSIC and UI_MUSIC with coroutines.
 */
using UnityEngine;
using System.Collections;

public class SoundManager : MonoBehaviour {

	[System.Serializable]
	public class SoundEffectInfo
	{
		/// <summary>
		/// Its integer value picks the AudioSource, so it must lie from 0 to 9; entries sharing a
		/// channel replace each other's clip.
		/// </summary>
		public EffexSource _EffectSource;
		
		public SoundEffects _ClipID;
		public AudioClip _Clip;
		[Range(0,1)]public float _Volume;
		public bool _Loop;
	}

	public SoundEffectInfo[] _SoundEffectsInfo;
	private AudioSource[] _AudioSources;
	public static SoundManager _instance;

	private static string PLAYER_SETTINGS_MUSIC = "Music";
	private static string PLAYER_SETTINGS_SFX   = "SFX";

	private static bool   _Inited				= false;
	private static bool   _CachedMusicState 	= true;
	private static bool   _CachedSFXState   	= true;

	public static void HandleInited()
	{
		if(_Inited)
		{
			return;
		}

		_Inited = true;

		_CachedMusicState = GetMusicStateFromPref();
		_CachedSFXState = GetSFXStateFromPref();
	}

	public static bool GetMusicStateFromPref()
	{
		// A missing key is stored as 1, so music starts on at first launch; the SFX read below
		// does the same.
		if(!ZPlayerPrefs.HasKey(PLAYER_SETTINGS_MUSIC))
		{
			ZPlayerPrefs.SetInt(PLAYER_SETTINGS_MUSIC, 1);
			PlayerPrefs.Save();
		}

		if(ZPlayerPrefs.GetInt(PLAYER_SETTINGS_MUSIC) == 1)
		{
			return true;
		}

		return false;
	}

	public static bool GetMusicState()
	{
		HandleInited();

		return _CachedMusicState;
	}

	public static void SetMusic(bool state)
	{
		// Turning music off stops both music channels; turning it on only saves the flag and
		// restarts nothing.
		if(state)
		{
			ZPlayerPrefs.SetInt(PLAYER_SETTINGS_MUSIC, 1);
			PlayerPrefs.Save();

			_CachedMusicState = state;

		}
		else
		{
			ZPlayerPrefs.SetInt (PLAYER_SETTINGS_MUSIC, 0);
			PlayerPrefs.Save();

			_CachedMusicState = state;

			StopMusic();
		}
	}

	public static bool GetSFXStateFromPref()
	{
		if(!ZPlayerPrefs.HasKey(PLAYER_SETTINGS_SFX))
		{
			ZPlayerPrefs.SetInt(PLAYER_SETTINGS_SFX, 1);
			PlayerPrefs.Save();
		}
		
		if(ZPlayerPrefs.GetInt(PLAYER_SETTINGS_SFX) == 1)
		{
			return true;
		}
		
		return false;
	}

	public static bool GetSFXState()
	{
		HandleInited();

		return _CachedSFXState;
	}

	public static void SetSFX(bool state)
	{
		int i = 0;

		// Turning effects off stops every channel except the two music ones; the flag is saved as
		// 1 or 0.
		if(state)
		{
			i = 1;
		}
		else
		{
			StopEffects();
		}

		_CachedSFXState = state;

		ZPlayerPrefs.SetInt (PLAYER_SETTINGS_SFX, i);
		PlayerPrefs.Save();
	}

	void Awake() {
		_AudioSources = new AudioSource[10];
		
		for(int i = 0; i < _AudioSources.Length; i++) {
			_AudioSources[i] = gameObject.AddComponent<AudioSource>();
		}

		_instance = this;
	}

	void Start () {
	
	}
	public SoundEffectInfo FindEffexAudio(SoundEffects effectId) {
		foreach(var effectInfo in _SoundEffectsInfo) {
			if(effectInfo._ClipID == effectId) {
				return effectInfo;
			}
		}
		
		return null;
	}
	
	public static void PlayEffect(SoundEffects effectId) {
		SoundEffectInfo effectInfo = _instance.FindEffexAudio(effectId);
		
		if(effectInfo != null) {
			if(effectInfo._EffectSource == EffexSource.BACKGROUND_MUSIC ||
			   effectInfo._EffectSource == EffexSource.UI_LEVEL_3)
			{
				if(!GetMusicState())
				{
					return;
				}
			}
			else
			{
				if(!GetSFXState())
				{
					return;
				}
			}

			_instance._AudioSources[(int)effectInfo._EffectSource].volume = effectInfo._Volume;
			_instance._AudioSources[(int)effectInfo._EffectSource].clip = effectInfo._Clip;
			
			// A looping clip starts only if its channel is idle, so a repeated call does not
			// restart a running loop.
			if(effectInfo._Loop) {
				_instance._AudioSources[(int)effectInfo._EffectSource].loop = true;
				if(!_instance._AudioSources[(int)effectInfo._EffectSource].isPlaying)
					_instance._AudioSources[(int)effectInfo._EffectSource].Play();
			}
			else {
				_instance._AudioSources[(int)effectInfo._EffectSource].loop = false;
				// Play restarts the channel and cuts off what it was playing, while PlayOneShot
				// layers the clip over sounds already on that channel.
				if(effectInfo._EffectSource == EffexSource.SFX_LEVEL_3)
				{
					_instance._AudioSources[(int)effectInfo._EffectSource].Play();
				}
				else
				{
					_instance._AudioSources[(int)effectInfo._EffectSource].PlayOneShot(effectInfo._Clip);
				}
			}
		}
	}
	public static void StopMusic()
	{
		_instance._AudioSources[(int)EffexSource.BACKGROUND_MUSIC].Stop();
		_instance._AudioSources[(int)EffexSource.UI_LEVEL_3].Stop ();
	}
	public static void ResumeMusic()
	{
		_instance._AudioSources[(int)EffexSource.BACKGROUND_MUSIC].Play();
	}
	public static void StopEffect(SoundEffects effectId) {
		SoundEffectInfo effectInfo = _instance.FindEffexAudio(effectId);
		
		if(effectInfo != null) {
			_instance._AudioSources[(int)effectInfo._EffectSource].Stop();
		}
	}
	public static void ResumeEffect(SoundEffects effectId) {
		SoundEffectInfo effectInfo = _instance.FindEffexAudio(effectId);
		
		if(effectInfo != null) {
			_instance._AudioSources[(int)effectInfo._EffectSource].Play();
		}
	}
	
	public static void StopEffects() {

		for(int i = 0; i < _instance._AudioSources.Length; i++)
		{
			if(i != (int)EffexSource.BACKGROUND_MUSIC &&
			   i != (int)EffexSource.UI_LEVEL_3)
			{
				_instance._AudioSources[i].Stop();
			}
		}
	}

	public static void ResumeEffects()
	{
		for(int i = 0; i < _instance._AudioSources.Length; i++)
		{
			if(i != (int)EffexSource.BACKGROUND_MUSIC &&
			   i != (int)EffexSource.UI_LEVEL_3)
			{
				// Play starts whatever clip each channel last held from its beginning.
				_instance._AudioSources[i].Play();
			}
		}
	}

	public EffexSource FindEffexSource(SoundEffects effectID) {
		
		foreach(var effectInfo in _SoundEffectsInfo) {
			
			if(effectInfo._ClipID == effectID) {
				return effectInfo._EffectSource;
			}
		}
		
		// An unknown id falls back to OTHER_EFFECT_1, so fades for unconfigured ids act on that
		// channel.
		return EffexSource.OTHER_EFFECT_1;
		
	}

	public static void HandleUI(){
		
		// Stopping running coroutines first keeps an earlier fade from still changing a channel's
		// volume during the new pair. The string names must match the FadeIn and FadeOut methods.
		_instance.StopAllCoroutines();
		_instance.StartCoroutine("FadeOut", SoundEffects.BG_MUSIC);
		_instance.StartCoroutine("FadeIn", SoundEffects.UI_MUSIC);
		
		StopEffect (SoundEffects.ON_GROUND);
		
	}
	public static void UnHandleUI() {
		
		_instance.StopAllCoroutines();
		
		_instance.StartCoroutine("FadeOut", SoundEffects.UI_MUSIC);
		_instance.StartCoroutine("FadeIn", SoundEffects.BG_MUSIC);
		
		if(GetSFXState())
		{
			ResumeEffect(SoundEffects.ON_GROUND);
		}
	}

	IEnumerator FadeIn(SoundEffects toEffect) {
		
		SoundEffectInfo toClip = _instance.FindEffexAudio(toEffect);
		if(toClip == null)
		{
			yield break;
		}
		
		// If a setting makes PlayEffect return early, the volume is still ramped on the silent
		// channel.
		PlayEffect(toEffect);
		
		EffexSource _Source = _instance.FindEffexSource(toEffect);
		
		_instance._AudioSources[(int)_Source].volume = 0.01f;
		
		// Volume starts at 0.01 and climbs 0.01 per fixed-update step until it passes the clip's
		// configured volume. A target of 0.5 takes about 50 steps, roughly one second at Unity's
		// default 0.02 s fixed step.
		while(_instance._AudioSources[(int)_Source].volume <= toClip._Volume) {
			
			_instance._AudioSources[(int)_Source].volume += 0.01f;
			
			yield return new WaitForFixedUpdate();
			
		}
		
	}
	
	IEnumerator FadeOut(SoundEffects fromEffect) {
		
		EffexSource _Source = _instance.FindEffexSource(fromEffect);
		
		
		// Drops 0.01 per fixed step until silent, then stops the channel so a later Play starts
		// the clip from its beginning.
		while(_instance._AudioSources[(int)_Source].volume > 0.0f) {
			
			_instance._AudioSources[(int)_Source].volume -= 0.01f;
			
			yield return new WaitForFixedUpdate();
			
		}
		
		StopEffect(fromEffect);
	}
	
	void Update () {
	}
}
