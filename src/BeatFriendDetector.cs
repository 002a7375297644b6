using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BeatFriendDetector : MonoBehaviour
{
	private List<FBHandler.ScoreEntry> _ReferenceScoreEntry;
	private ScoreManager _ScoreManager;
	private LeaderBoardUIController _LeaderBoardUIController;
	private FBHandler.ScoreEntry _MyEntry;
	private FBHandler.ScoreEntry _MyFriendsEntry;
	
	// Use this for initialization
	void Awake () {
		_LeaderBoardUIController = FindObjectOfType<LeaderBoardUIController>();
		_ScoreManager = FindObjectOfType<ScoreManager>();
		
		// The reference list is taken again at the start of each replay.
		PlayLoop.OnRepeatPlay(()=>{ CreateScoreEntryCopy(); });
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void Start(){
	}
	
	public void CreateScoreEntryCopy(){
		//Before the game has started
		//Take the entry and copy it to the reference score entry
		_ReferenceScoreEntry = _LeaderBoardUIController._CachedScoreEntry;
	}
	
	public bool CheckForBeatFriend(){
		//We assume we have an up to date list 
		int myScore = _ScoreManager.GetScore();
		if(_ReferenceScoreEntry.Count > 0){//Only if the list is loaded and ready
			//Find the entry which represents me
			foreach(var score in _ReferenceScoreEntry){
				if(score.IsMe()){
					_MyEntry = score;
					// Only a strictly higher score counts. A tie keeps the old score and reports
					// no overtake.
					if(myScore <= score.score) return false;
					score.score = myScore;
					int prevIndex = _ReferenceScoreEntry.IndexOf(_MyEntry);
					RearrangeScoreEntry();

					int currIndex = _ReferenceScoreEntry.IndexOf(_MyEntry);

					// An unchanged position means the new score passed nobody.
					if(prevIndex == currIndex) return false;
					// My entry only moves toward the front, so the entry right after it is the
					// friend just overtaken. It always exists because someone was pushed below me.
					_MyFriendsEntry = _ReferenceScoreEntry[currIndex+1];
					return true;
				}
			}
			//If we haven't found my entry return false
			return false;
		}
		//If the list is empty, return false
		return false;
	}
	
	public FBHandler.ScoreEntry GetMyScoreEntry(){
		return _MyEntry;
	}
	
	public FBHandler.ScoreEntry GetFriendsScoreEntry(){
		return _MyFriendsEntry;
	}
	
	private void RearrangeScoreEntry(){
		// Sorts by score descending, so index 0 holds the highest score and a smaller index means
		// a better rank.
		_ReferenceScoreEntry.Sort((x, y) => x.score > y.score ? -1 : (x.score < y.score ? 1 : 0));
	}
}
