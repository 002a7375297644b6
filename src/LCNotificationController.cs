/*
 * Builds and runs the letter-collect popup: the mission word is laid out as one Text object per
 * character, letters before the collected index tinted as collected and the next one scaled up.
 * The popup offers a rewarded ad; watching it moves the next letter into a glowing, animated
 * holder and swaps the Free button for Ok. The caller's exit handler is called with whether the
 * video was watched, from Ok, Close or a failed ad, then cleared. Reset and SlideDownFinish slide
 * the panel out and hide the canvas after the animation.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class LCNotificationController : MonoBehaviour
{
    public static LCNotificationController _Instance;
    public GameObject _LCCanvas;
    public GameObject _Word;
    public GameObject _GlowHolder;
    public GameObject _BgImage;
    public GameObject _LCPanel;
    public float _ScaleFactor;
    public Button _Free;
    public Button _Ok;
    public Text _Text;
    public Text _AfterText;
    public int _WordLimit;
    public Font _font;
    public int _FontSize;
    public Color _OutlineColor;
    public Vector2 _OutlineVector;
    public Color _Collected;
    public Color _UnCollected;
    public float _DiffInBetween;
    public float _YOffset;
    public Image _Glow;
    
    Action<bool> _ExitHandler;
    Animator _Anim;
    Animator _BgAnim;
    int _LastCollectedIndex;
    bool _DidWatchVideoJustNow;
    

    void Awake()
    {
        _Instance = this;
        _Anim = _GlowHolder.GetComponent<Animator>();
        _BgAnim = _BgImage.GetComponent<Animator>();

        // The back button goes through OnClose, so backing out after a watched video still reports
        // success.
        BackButtonHandler.forLetterCollectPopUp = delegate
        {
            OnClose();
        };
    }

    public void ShowLCPopUp(string word, int collectedIndex, Color panelColor, Action<bool> OnExit)
    {
        _ExitHandler = OnExit;
        _LastCollectedIndex = collectedIndex;
        _DidWatchVideoJustNow = false;

        _LCPanel.GetComponent<Image>().color = panelColor;
        _Free.gameObject.SetActive(true);
        _Ok.gameObject.SetActive(false);
        _Text.gameObject.SetActive(true);
        _AfterText.gameObject.SetActive(false);

        // Without a connection the popup is never shown and the caller hears false straight away.
        InternetConnectionHandler.MaybeShowNoInternetPopup((bool hasInternet) =>
        {
            if(hasInternet)
            {
                BackButtonHandler.IsLetterCollectPopUpActive = true;

                SetWord(word, collectedIndex);
                // The panel is placed 600 units above its rest position before the slide-in
                // animation starts.
                _BgImage.transform.localPosition = 600f * Vector3.up;
                
                _LCCanvas.SetActive(true);
                _BgAnim.SetBool("SlideIn", true);
            }
            else
            {
                _ExitHandler(false);
            }
        });
    }

    void RemoveWordsList()
    {
        _Word.RemoveAllChildren();
    }

    public void Reset()
    {
        SlideDownFinish();
        // The letter moved in by OnVideoWatchSuccessful is appended after the holder's existing
        // children, and the second child is the one removed here.
        if (_GlowHolder.transform.childCount >= 2)
        {
            GameObject Letter = _GlowHolder.transform.GetChild(1).gameObject;
            Destroy(Letter);
        }
        _Glow.GetComponent<GlowRotation>().StopGlow();
        _GlowHolder.SetActive(false);
        _Glow.gameObject.SetActive(false);
    }

    public void OnClose()
    {
        BackButtonHandler.IsLetterCollectPopUpActive = false;

        if(_ExitHandler != null)
        {
            _ExitHandler(_DidWatchVideoJustNow);
            _ExitHandler = null;
        }
    }

    IEnumerator WaitTillAnimationFinishes()
    {
        // Waits for the length of the current state on layer 0 of the background animator, then
        // hides the canvas.
        yield return new WaitForSeconds(_BgAnim.GetCurrentAnimatorStateInfo(0).length);
        _LCCanvas.SetActive(false);
    }

    public void SlideDownFinish()
    {
        _BgAnim.SetBool("SlideIn", false);
        StartCoroutine(WaitTillAnimationFinishes());
    }

    public void OnSubmit()
    {
        CBHAAnalyticsHandler.ReportUIButtonPress("LetterCollectPopUp", "Free");

        HeyZapHandler.ShowIncentivizedAd(HeyZapHandler.HEYZAP_GAMEPLAY_AD, (bool didWatch) => 
        {
            if(didWatch)
            {
                OnVideoWatchSuccessful(_LastCollectedIndex);
            }
            else
            {
                BackButtonHandler.IsLetterCollectPopUpActive = false;

                if(_ExitHandler != null)
                {
                    _ExitHandler(false);
                    _ExitHandler = null;
                }
            }
        }, null);
    }


    public void OnVideoWatchSuccessful(int index)
    {
        _DidWatchVideoJustNow = true;

        _Ok.gameObject.SetActive(true);
        _Free.gameObject.SetActive(false);
        _Text.gameObject.SetActive(false);
        _AfterText.gameObject.SetActive(true);

        // Child indices of _Word match character indices of the word because SetWord inserts a
        // spacer object where a line break replaces a space.
        GameObject NextLetter = _Word.transform.GetChild(index).gameObject;
        Vector3 LetterPosition = Vector3.zero;
        // The holder's position takes the letter's local x and the letter's y offset by _Word's
        // own y; the letter is then reparented keeping its world position and snapped to the
        // holder's centre.
        LetterPosition.y = _Word.transform.localPosition.y + NextLetter.transform.localPosition.y;
        LetterPosition.x = NextLetter.transform.localPosition.x;

        _GlowHolder.transform.localPosition = LetterPosition;

        NextLetter.transform.SetParent(_GlowHolder.transform, true);
        NextLetter.transform.localPosition = Vector3.zero;

        _GlowHolder.SetActive(true);
        _Glow.gameObject.SetActive(true);
        _Anim.SetBool("Start", true);
        _Glow.GetComponent<GlowRotation>().StartGlow();
        NextLetter.GetComponent<Text>().color = _Collected;
    }

    public void OnOk()
    {
        BackButtonHandler.IsLetterCollectPopUpActive = false;

        if (_ExitHandler != null)
        {
            _ExitHandler(true);
            _ExitHandler = null;
        }
    }

    void SetWord(string Word, int CollectedIndex)
    {
        RemoveWordsList();
        Vector3 RefPos = Vector3.zero;
        if (Word.Length < _WordLimit)
        {
            PositionWord(Word, RefPos, CollectedIndex);
        }
        else
        {
            // Looks back from index _WordLimit - 1 down to 1 for the last space, which becomes the
            // line break.
            int PrevIndexSpace = 0;
            for (int i = _WordLimit - 1; i > 0; i--)
            {
                if (Word[i].Equals(' '))
                {
                    PrevIndexSpace = i;
                    break;
                }
            }
            PositionWord(Word.Substring(0, PrevIndexSpace), RefPos, CollectedIndex);
            RefPos.y = _YOffset;
            // Example: "AB CD" with _WordLimit 4 breaks at index 2; CollectedIndex 3 becomes 0 on
            // the second line "CD", while an index at or before the break gives -1 so no
            // second-line letter is tinted or scaled.
            if (CollectedIndex > PrevIndexSpace)
            {
                CollectedIndex = CollectedIndex - (PrevIndexSpace + 1);
            }
            else
            {
                CollectedIndex = -1;
            }
            GameObject NewLine = new GameObject();
            NewLine.name = "space b4 new line";
            NewLine.transform.parent = _Word.transform;
            PositionWord(Word.Substring(PrevIndexSpace + 1, Word.Length - 1 - PrevIndexSpace), RefPos, CollectedIndex);
        }
    }

    void PositionWord(string Word, Vector3 RefPos, int CollectedIndex)
    {
        Vector3 Position = RefPos;
        char[] WordArray = Word.ToCharArray();
        // Letters are centred on RefPos: with 3 letters and _DiffInBetween 50, OffSet is 50 and x
        // runs -50, 0, 50.
        float OffSet = ((WordArray.Length - 1) * _DiffInBetween) / 2;

        for (int i = 0; i < WordArray.Length; i++)
        {
            GameObject Next = new GameObject();

            Next.transform.parent = _Word.transform;
            Next.transform.localPosition = Vector3.zero;
            Next.transform.localScale = Vector3.one;

            Next.AddComponent<Outline>();
            Next.GetComponent<Outline>().effectColor = _OutlineColor;
            Next.GetComponent<Outline>().effectDistance = _OutlineVector;
            
            Text NextWordText;
            NextWordText = Next.AddComponent<Text>();
            Next.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
            NextWordText.font = _font;
            NextWordText.fontSize = _FontSize;

            // Letters before CollectedIndex are tinted collected; the letter at CollectedIndex is
            // also scaled by _ScaleFactor.
            if (i < CollectedIndex)
            {
                NextWordText.color = _Collected;
            }
            else
            {
                NextWordText.color = _UnCollected;
            }

            NextWordText.text = WordArray[i].ToString();
            Next.name = (i + 1).ToString();

            RectTransform rect = Next.GetComponent<RectTransform>();
            Vector3 anchoredPosition = Position;
            anchoredPosition.x = (i * _DiffInBetween) - OffSet;

            rect.anchoredPosition = anchoredPosition;

            if (i == CollectedIndex)
            {
                Next.transform.localScale = Vector3.one * _ScaleFactor;
            }
        }
    }
}
