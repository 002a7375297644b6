/*
 * Reads state from SoundManager and GooglePlayGamesController to set button sprites and labels.
 * Each toggle flips that state and then updates only its own control to match.
 */
using UnityEngine;
using UnityEngine.UI;

/*Handles the Settings Screen Panel which includes the SFX and Music button states. Also handles Google Play Services Login Button working*/
public class SettingsScreen : MonoBehaviour {

	public Sprite _MusicOn;
	public Sprite _MusicOff;

	public Sprite _SFXOn;
	public Sprite _SFXOff;

	public Button _SFX;
	public Button _Music;

	public Text _Version;
	public Text _GPGText;

	/// <summary>
	/// Refreshes every control from the current states, so the panel is correct whenever this is
	/// called.
	/// </summary>
	public void SetSettingsScreen()
	{
		if(SoundManager.GetMusicState())
		{
			_Music.GetComponent<Image>().sprite = _MusicOn;
		}
		else
		{
			_Music.GetComponent<Image>().sprite = _MusicOff;
		}

		if(SoundManager.GetSFXState())
		{
			_SFX.GetComponent<Image>().sprite = _SFXOn;
		}
		else
		{
			_SFX.GetComponent<Image>().sprite = _SFXOff;
		}
		_Version.text = "Version: v" + Application.version.ToString();

		if(GooglePlayGamesController.GetLoginStatus())
		{
			_GPGText.text = "Logout";
		}
		else
		{
			_GPGText.text = "Login";
		}
	}

	public void ToggleMusic()
	{
		// Turning music off also stops UI_MUSIC, and turning it on starts it again.
		if(SoundManager.GetMusicState())
		{
			SoundManager.SetMusic(false);
			_Music.GetComponent<Image>().sprite = _MusicOff;
			SoundManager.StopEffect(SoundEffects.UI_MUSIC);
		}
		else
		{
			SoundManager.SetMusic(true);
			_Music.GetComponent<Image>().sprite = _MusicOn;	
			SoundManager.PlayEffect(SoundEffects.UI_MUSIC);
		}
	}

	public void ToggleSFX()
	{
		if(SoundManager.GetSFXState())
		{
			SoundManager.SetSFX(false);
			_SFX.GetComponent<Image>().sprite = _SFXOff;
		}
		else
		{
			SoundManager.SetSFX(true);
			_SFX.GetComponent<Image>().sprite = _SFXOn;
		}
	}

	public void ToggleGPG()
	{
		
		if(GooglePlayGamesController.GetLoginStatus()) 
		{
			GooglePlayGamesController.LogoutFromUI();
			_GPGText.text = "Login";
		}
		else 
		{
			// The label shows Please Wait after the login request is made, and the callback then
			// sets Logout or Login from the result.
			GooglePlayGamesController.LoginFromUI((bool didSucceed) => 
            {
				_GPGText.text = didSucceed ? "Logout" : "Login";
			});

			_GPGText.text = "Please Wait";
		}
	}

	public void ShowAchievements()
	{
		// The callback's login flag also updates the sign-in label.
		GooglePlayGamesController.ShowAchievementsUI((bool isLoggedIn) => 
        {
			_GPGText.text = isLoggedIn ? "Logout" : "Login";
		});
	}
}
