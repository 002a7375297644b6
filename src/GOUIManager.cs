/*
 * Shows the saved score and laddoo count in two text labels when the scene starts, and its button
 * handlers load the game or main menu scene asynchronously.
 */
using UnityEngine;
using UnityEngine.UI;
using GreedyGame;
using GreedyGame.Commons;
using GreedyGame.Commons.Canvas;
using GreedyGame.Commons.Framework;
using GreedyGame.Interstitial;

public class GOUIManager : MonoBehaviour {

    public Text score;
    public Text laddoo;
    GameObject manager;

	void Awake () {
		
	}
	void Start(){
		setScoreNumber ();
		setLaddooCount ();

	}
	// Update is called once per frame
	void Update () {
	

		}
	void setScoreNumber(){
		// An unset "Score" key reads as 0, so the label shows "0" until a score is saved.
		int s = PlayerPrefs.GetInt ("Score");
		score.text = "" + s;

	}
	
	public void setLaddooCount(){
		//show number of Laddoo.
		int lad = PlayerPrefs.GetInt ("LaddooCount");
		laddoo.text = "" + lad;
	}
	public void restartButtonClicked(){
		restartGame ();

	}
	public void HomeButtonClicked(){
		goHome ();
	}
	void restartGame(){
		// Loads by scene name, so the name must match a scene in the build settings.
		Application.LoadLevelAsync ("GameScene");
	}
	void goHome(){
		Application.LoadLevelAsync ("MainMenu");
	}
}
