using UnityEngine;
using GameAnalyticsSDK;

public class TouchPosition : MonoBehaviour {

	bool _IsGameOn;
	
	//To be sent to analytics
	int _touchesQuarter1;
	int _touchesQuarter2;
	int _touchesQuarter3;
	int _touchesQuarter4;
	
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
		// gives 0.3, counted in _touchesQuarter2.
		float touchFraction=position/screenWidth;
		// Boundary values fall into the lower strip, so exactly 0.25 counts in _touchesQuarter1.
		if(touchFraction <= 0.25f) _touchesQuarter1++;
		else if(touchFraction <= 0.5f) _touchesQuarter2++;
		else if(touchFraction <= 0.75f) _touchesQuarter3++;
		else _touchesQuarter4++;	
	}

	void SendAnalyticsEvents()
    {
		GameAnalytics.NewDesignEvent ("Touch:v1",_touchesQuarter1 );
		GameAnalytics.NewDesignEvent ("Touch:v2",_touchesQuarter2 );
		GameAnalytics.NewDesignEvent ("Touch:v3",_touchesQuarter3 );
		GameAnalytics.NewDesignEvent ("Touch:v4",_touchesQuarter4 );
		// Counts restart after each report, so each event holds only taps since the last send.
		ResetTouchCounts();
	}

	void ResetTouchCounts()
	{
		_touchesQuarter1=_touchesQuarter2=_touchesQuarter3=_touchesQuarter4=0;
	}

}
