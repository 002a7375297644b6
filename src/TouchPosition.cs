using UnityEngine;
using GameAnalyticsSDK;

public class TouchPosition : MonoBehaviour {

	bool _IsGameOn;
	
	//To be sent to analytics
	int v1;
	int v2;
	int v3;
	int v4;
	
	public static System.Action GameStarted;
	public static System.Action GameEnded;
	public static System.Action<float> TouchedAt;
	public static System.Action SendAnalytics;

	void Start () {
		ResetTouchCounts();
		// Removing first keeps a reload of this object from adding a second handler.
		GameStarted-=SetGameStarted;
		GameStarted+=SetGameStarted;
		GameEnded-=SetGameEnded;
		GameEnded+=SetGameEnded;	
		TouchedAt-=RecieveTouch;
		TouchedAt+=RecieveTouch;	
		SendAnalytics-=SendAnalyticsEvents;
		SendAnalytics+=SendAnalyticsEvents;		
	}

	// Update is called once per frame
	void Update ()
    {
		if(_IsGameOn)
        {
			InputManager.CheckForTouch();
		}
	}

	void SetGameStarted()
    {
		if(_IsGameOn) return;
		_IsGameOn=true;
	}

	void SetGameEnded()
    {
        if (!_IsGameOn) return;
        _IsGameOn = false;
	}

	void RecieveTouch(float position)
    {
		float screenWidth=Screen.width;
		// Divides by pixel width, so position must be in pixels; e.g. 300 on a 1000-wide screen
		// gives 0.3, counted in v2.
		float TouchPositionPercent=position/screenWidth;
		// Boundary values fall into the lower strip, so exactly 0.25 counts in v1.
		if(TouchPositionPercent <= 0.25f) v1++;
		else if(TouchPositionPercent <= 0.5f) v2++;
		else if(TouchPositionPercent <= 0.75f) v3++;
		else v4++;	
	}

	void SendAnalyticsEvents()
    {
		GameAnalytics.NewDesignEvent ("Touch:v1",v1 );
		GameAnalytics.NewDesignEvent ("Touch:v2",v2 );
		GameAnalytics.NewDesignEvent ("Touch:v3",v3 );
		GameAnalytics.NewDesignEvent ("Touch:v4",v4 );
		// Counts restart after each report, so each event holds only taps since the last send.
		ResetTouchCounts();
	}

	void ResetTouchCounts()
	{
		v1=v2=v3=v4=0;
	}

}
