using System;

using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GreedyGame.Commons;
using System.Collections.Generic;

using GreedyGame.Runtime;

#if DUPLICATE_TYPE // built once, from ContextType.cs
public enum ContextType
{
    BeatFriends,
    RankUp,
    Bobble
}
#endif

public class RateAppController : MonoBehaviour {
    [SerializeField]
    public GameObject _RatePopUp;
    
    [SerializeField]
    public GameObject _SRK, _Bhai;
    
    [SerializeField]
    public Image _Photo;

    [SerializeField]
    public GameObject _RateAppNoStar, _RateAppFiveStar;
    [SerializeField]
    public GameObject _SRK5Star, _Bhai5Star;

    [SerializeField]
    public Animator _StarAnimator;
    [SerializeField]
    public GameObject _CloseButton;
    [SerializeField]
    public GameObject _RateMeButton;
    [SerializeField]
    public Sprite _EmptyStar;
    
    [SerializeField]
    public Text _ContextText;
    [SerializeField]
    public Text _ContextText5Star;
    
    private static bool _ReviewInitialized = false;
    private FBHandler _FBHandler;
    private GameManager _GameManager;
    public int _MinCountForNoStar;
    private static int _CachedReviewPref;
    
    private static string DID_REVIEW = "Review";
    private static string MIN_COUNT_FOR_NO_STAR = "MinCount";
    public float _DelayForRatePopUp = 0.75f;

    public static RateAppController _Instance;

    public int _MinRankForRate;

    private static string VERSION_NUM_REVIEW = "VersionNumberOnReview";
    private static string REVIEW_DAY = "ReviewDayOfYear";

    // ============================================================================  CHECK FOR DISPLAYING REVIEW POPUP

    private static void IncrementCountForNoStar()
    {
        if (!ZPlayerPrefs.HasKey(MIN_COUNT_FOR_NO_STAR))
        {
            ZPlayerPrefs.SetInt(MIN_COUNT_FOR_NO_STAR, 1);
            ZPlayerPrefs.Save();
            return;
        }
        int count = ZPlayerPrefs.GetInt(MIN_COUNT_FOR_NO_STAR);
        count++;
        ZPlayerPrefs.SetInt(MIN_COUNT_FOR_NO_STAR, count);
        ZPlayerPrefs.Save();
    }

    private static int GetCountDoneForNoStar()
    {
        if (!ZPlayerPrefs.HasKey(MIN_COUNT_FOR_NO_STAR))
        {
            ZPlayerPrefs.SetInt(MIN_COUNT_FOR_NO_STAR, 1);
            ZPlayerPrefs.Save();
        }
        return ZPlayerPrefs.GetInt(MIN_COUNT_FOR_NO_STAR);
    }

    private static int GetReviewPref()
    {
        if (!ZPlayerPrefs.HasKey(DID_REVIEW))
        {
            ZPlayerPrefs.SetInt(DID_REVIEW, 0);
            ZPlayerPrefs.Save();
        }
        return ZPlayerPrefs.GetInt(DID_REVIEW);
    }

    /// <summary>
    /// The version and day are saved before the flag. CheckIfUpdated and IsMoreThan30Days both
    /// measure from these values once the flag is 1.
    /// </summary>
    public static void SetReviewDone()
    {
        _CachedReviewPref = 1;
        int currentUpdateVersion = VersionUpdateManager._instance._CurrentUpdateVersion;
        SetVersionNumber(currentUpdateVersion);
        SetReviewDate();
        ZPlayerPrefs.SetInt(DID_REVIEW, _CachedReviewPref);
        ZPlayerPrefs.Save();
    }

    /// <summary>
    /// The review flag is read from prefs once per process and cached in statics. SetReviewDone
    /// keeps the cache in step, so writes to DID_REVIEW from any other place would not be seen
    /// until restart.
    /// </summary>
    private static int GetReviewStatus()
    {
        InitializeReview();
        return _CachedReviewPref;
    }
    
    private static void InitializeReview()
    {
        if (_ReviewInitialized)
        {
            return;
        }
        _ReviewInitialized = true;
        _CachedReviewPref = GetReviewPref();
    }

    /// <summary>
    /// A player who has not reviewed is asked once their rank reaches _MinRankForRate. A player who
    /// has reviewed is asked again only after an update version bump or more than 30 days since the
    /// review.
    /// </summary>
    public bool ShouldShowReviewPopUp()
    {
        if (GetReviewStatus() == 0)
        {
            int currentRank = RankAndMissionsHandler.GetCurrentRank();
            if (currentRank < _MinRankForRate)
            {
                return false;
            }
            return true;
        }
		else if (CheckIfUpdated() || IsMoreThan30Days())
		{
			return true;
		}

        return false;
    }

    private static bool CheckIfUpdated()
    {
        int currentUpdateVersion = VersionUpdateManager._instance._CurrentUpdateVersion;
        if (currentUpdateVersion > GetVersionNumberWhenReviewed())
        {
            return true;
        }
        return false;
    }

    private static void SetVersionNumber(int version)
    {
        ZPlayerPrefs.SetInt(VERSION_NUM_REVIEW, version);
        ZPlayerPrefs.Save();
    }

    private static int GetVersionNumberWhenReviewed()
    {
        if (!ZPlayerPrefs.HasKey(VERSION_NUM_REVIEW))
        {
            // With no stored version this writes 100 as the baseline. An update counts as newer
            // only when _CurrentUpdateVersion is above 100.
            SetVersionNumber(100);
        }
        return ZPlayerPrefs.GetInt(VERSION_NUM_REVIEW);
    }

    private static bool IsMoreThan30Days()
    {
        if (GetDaysSinceReview()>30)
        {
            return true;
        }
        return false;
    }
    
    private static void SetReviewDate()
    {
        DateTime dateTime = DateTime.Now;
        int dayOfYear = dateTime.DayOfYear;
        ZPlayerPrefs.SetInt(REVIEW_DAY, dayOfYear);
        ZPlayerPrefs.Save();
    }

    private static int GetDaysSinceReview()
    {
        DateTime dateTime = DateTime.Now;
        int dayOfYear = dateTime.DayOfYear;
        // If REVIEW_DAY was never written, GetInt returns 0. The result is then simply today's day
        // of year.
        int reviewDate = ZPlayerPrefs.GetInt(REVIEW_DAY);
        // Only the day of the year is stored, so a review in an earlier year reads as a larger
        // number. For example, reviewed on day 350 and checked on day 10, this branch is skipped
        // and 31 is returned, which passes the more-than-30-days test. A review on day 10 of an
        // earlier year checked on day 20 gives 10.
        if (dayOfYear >= reviewDate)
        {
            return dayOfYear - reviewDate;
        }
        return 31;
    }

    // ============================================================================  MONOBEHVAIOUR METHODS

    void Start () {
        _Instance = this;
        _FBHandler = FindObjectOfType<FBHandler>();
        // The back button is routed to close, which reports "Close" to analytics just like the
        // button does.
        BackButtonHandler.forRateScreen = () => { CloseRatePopUp(); };
    }

    void Update() {

	}

    string _ScreenNameForGA = string.Empty;

    // ============================================================================  SHOW/HIDE REVIEW POP UP
    
    public void ShowRateTheAppWithContext(ContextType type)
    {
        // if currently active then return
        if (IsRateAppOpen())
        {
            return;
        }

        // fetch from AppConfigUpdater, if it's not assigned then continue to use hard assigned value
        string reviewCountString = AppConfigUpdater.GetBackendValueFor("_MinCountForNoStar");
        if (reviewCountString != null)
        {
            // Convert.ToInt32 throws on a non-numeric string. A null value keeps the value set in
            // the inspector.
            _MinCountForNoStar = Convert.ToInt32(reviewCountString);
        }

        // fetch from AppConfigUpdater, if it's not assigned then continue to use hard assigned value
        string reviewRankString = AppConfigUpdater.GetBackendValueFor("_MinRankForRate");
        if (reviewRankString != null)
        {
            _MinRankForRate = Convert.ToInt32(reviewRankString);
        }

        // set text on UI
        SetText(type);

        // show review popUp
        ShowRateTheApp();
    }

    private void SetText(ContextType type)
    {
        // fetch text message type from given context type
       TextMessageType textType = FindTextMessageTypeFor(type);

       // using the textMessageType get a random textMessage string from textPrompt class
       string contexString = TextPrompts._Instance.GetRandomText(textType);        

       // set review popUp texts
       if (GetCountDoneForNoStar() <= _MinCountForNoStar)
       {
           _ContextText.text = contexString;
       }
       else
       {
           _ContextText5Star.text = contexString;
       }        
    }

    private bool IsRateAppOpen()
    {
        return _RatePopUp.activeSelf;
    }

    private TextMessageType FindTextMessageTypeFor (ContextType type)
    {
        switch (type) {
            case ContextType.BeatFriends:
                return TextMessageType.Rate_BeatFriends;
            case ContextType.RankUp:
                return TextMessageType.Rate_RankUp;
            case ContextType.Bobble:
                return TextMessageType.Rate_Bobble;
            default:
                return TextMessageType.Rate_RankUp;
        }
    }

    // ============================================================================  SHOW/HIDE REVIEW POP UP

	void ShowRateTheAppNoStar()
    {
        _RateAppFiveStar.SetActive(false);
        _RateAppNoStar.SetActive(true);
        _Photo.sprite = _FBHandler.GetMyFBPic();
        _RatePopUp.GetComponentInChildren<Animator>().SetBool("SlideIn", true);
        // Each host is picked with equal odds. The analytics screen name records which one was
        // shown, and later button reports reuse that name.
        float chance = UnityEngine.Random.Range(0.0f, 1.0f);
        if (chance < 0.5f)
        {

            _ScreenNameForGA = "ReviewSRK_NoStar";

            CBHAAnalyticsHandler.ReportScreen(_ScreenNameForGA);
            _SRK.SetActive(true);
			_Bhai.SetActive(false);

        }
        else
        {

            _ScreenNameForGA = "ReviewSalman_NoStar";

            CBHAAnalyticsHandler.ReportScreen(_ScreenNameForGA);
			_SRK.SetActive(false);
            _Bhai.SetActive(true);
        }
        _CloseButton.SetActive(true);
        _RateMeButton.SetActive(true);
    }

    void ShowRateTheAppFiveStar()
    {
		_RateAppFiveStar.SetActive(true);
        _RateAppNoStar.SetActive(false);
        _Photo.sprite = _FBHandler.GetMyFBPic();
        _RatePopUp.GetComponentInChildren<Animator>().SetBool("SlideIn", true);
        float chance = UnityEngine.Random.Range(0.0f, 1.0f);
        if (chance < 0.5f)
        {
            _ScreenNameForGA = "ReviewSRK_FiveStar";

            CBHAAnalyticsHandler.ReportScreen(_ScreenNameForGA);
            _SRK5Star.SetActive(true);
			_Bhai5Star.SetActive(false);
        }
        else
        {

            _ScreenNameForGA = "ReviewSalman_FiveStar";

            CBHAAnalyticsHandler.ReportScreen(_ScreenNameForGA);
			_SRK5Star.SetActive(false);
			_Bhai5Star.SetActive (true);

        }
        // These buttons are turned on right away even though UponFinishAnimation turns them on
        // again later.
        _CloseButton.SetActive(true);
        _RateMeButton.SetActive(true);

        // The buttons stay hidden until the delayed star animation has played. UponFinishAnimation
        // re-enables them after the animator's current state length.
        this.RunLater(_DelayForRatePopUp, () =>
        {
            _StarAnimator.SetTrigger("ShowStarAnimation");
            StartCoroutine("UponFinishAnimation");
        });
    }

    public void ShowRateTheApp()
    {
        if (!ShouldShowReviewPopUp())
        {
            return;
        }
        
        // ResetRatePopUp hides the buttons and empties every star except Sad and Happy, and also
        // hides Happy. This clears what the previous showing left on screen.
        ResetRatePopUp();
        _RatePopUp.SetActive(true);
        // This must come before IncrementCountForNoStar so that the layout choice matches the one
        // SetText made for the same showing.
        if (GetCountDoneForNoStar() <= _MinCountForNoStar)
        {
            ShowRateTheAppNoStar();
        }
        else
        {
            ShowRateTheAppFiveStar();
        }
        IncrementCountForNoStar();
        BackButtonHandler.IsRateScreenActive = true;
    }

    public void RateMeOnClick()
    {
        if (_RateAppNoStar.activeSelf)
        {
            CBHAAnalyticsHandler.ReportUIButtonPress(_ScreenNameForGA, "Rate_NoStar");
        }
        else if (_RateAppFiveStar.activeSelf)
        {
            CBHAAnalyticsHandler.ReportUIButtonPress(_ScreenNameForGA, "Rate_FiveStar");
        }
        // The market: scheme is tried first. The web store URL is used only if OpenURL throws.
        try
        {
            Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
        }
        catch (Exception ex)
        {
            Debug.Log("Exception  = " + ex.Message);
            Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.bundleIdentifier);
        }
        // The review is recorded as done once the store page is requested, whether or not the
        // player actually submits a rating.
        SetReviewDone();
        ClosePopUpAfterRating();
    }

    private void ClosePopUpAfterRating()
    {
        _RatePopUp.GetComponentInChildren<Animator>().SetBool("SlideIn", false);
        BackButtonHandler.IsRateScreenActive = false;
        StartCoroutine("ClosePopUp");
    }

    public void CloseRatePopUp()
    {
        CBHAAnalyticsHandler.ReportUIButtonPress(_ScreenNameForGA, "Close");

        if (_RateAppNoStar.activeSelf)
        {
            _RateAppNoStar.GetComponent<Animator>().SetBool("SlideIn", false);
        }
        else if(_RateAppFiveStar.activeSelf)
        {
            _RateAppFiveStar.GetComponent<Animator>().SetBool("SlideIn", false);
        }
        BackButtonHandler.IsRateScreenActive = false;
        StartCoroutine("ClosePopUp");
    }

    IEnumerator ClosePopUp()
    {
        // The wait lasts for the length of the popup animator's current state, so the close
        // animation can finish before objects are deactivated.
        yield return new WaitForSeconds(_RatePopUp.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).length);
        if (_RateAppNoStar.activeSelf)
        {
            _RateAppNoStar.SetActive(false);
        }
        else if (_RateAppFiveStar.activeSelf)
        {
            _RateAppFiveStar.SetActive(false);
        }
        _RatePopUp.SetActive(false);
    }

    IEnumerator UponFinishAnimation()
    {
        yield return new WaitForSeconds(_StarAnimator.GetCurrentAnimatorStateInfo(0).length);
        _CloseButton.SetActive(true);
        _RateMeButton.SetActive(true);
    }

    private void ResetRatePopUp()
    {
        _CloseButton.SetActive(false);
        _RateMeButton.SetActive(false);
        foreach (Transform star in _StarAnimator.transform)
        {
            if (star.name != "Sad" && star.name != "Happy") {
                star.GetComponent<Image>().sprite = _EmptyStar;
            }
            if(star.name == "Happy")
            {
                star.gameObject.SetActive(false);
            }
        }
    }
}
