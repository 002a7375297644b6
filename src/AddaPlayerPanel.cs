/*
 * Drives one leaderboard row. SetPlayerInfo first resets everything through HideAll, then shows
 * either a player's rank, name, score and picture or, when the rank is zero or less, an invite
 * slot. A fixed row of poke slots is filled by AddPoke, which keeps the newest sprite in slot 0,
 * and _nextPokeSlot counts the slots in use. A coroutine pulses a highlight in scale and alpha
 * until it is stopped. Getters expose positions, the picture, and copies of the highlight and the
 * poke icon.
 */
using PelviVex.Core.UI;
using UnityEngine;
using UnityEngine.UI;

public class AddaPlayerPanel : UIControl
{
    [SerializeField]
    private Text _TxtPlayerRank;

    [SerializeField]
    private Text _TxtPlayerName;

    [SerializeField]
    private Text _TxtPlayerScore;

    [SerializeField]
    private Text _TxtInviteFriends;

    [SerializeField]
    private Image _ImgPanelBgEmpty;

    [SerializeField]
    private Image _ImgPanelBgPlayer;

    [SerializeField]
    private Image _ImgPlayerPic;

    [SerializeField]
    private Image _ImgCrown;

    [SerializeField]
    private Image _ImgWhatsApp;

    [SerializeField]
    private Image _PokeHighlight;

    /// <summary>
    /// Slot 0 holds the newest poke and gives GetPokeEndPosition its position; each slot is shown
    /// or hidden through its parent object.
    /// </summary>
    [SerializeField]
    private Image[] _Pokes;

    [SerializeField]
    private Animator _animatorRef;

    /// <summary>
    /// Optional; when it is not assigned, GetPokeStartPosition falls back to the player picture's
    /// world position.
    /// </summary>
    [SerializeField]
    private RectTransform _animStartPosition;

    private int _PlayerRank;
    private string _playerName;
    private string _playerId;

	[SerializeField]
	private Sprite _DefaultSprite;

    /// <summary>
    /// These fields are public, so Unity serializes them and inspector values replace these
    /// defaults for PokeNudgeEffect.
    /// </summary>
    public float _PokeHighlightMaxScale = 2.0f;
    public float _PokeHighlightMinScale = 0.7f;
    public float _PokeHighlightDelay = 0.031f;
    public float _PokeHighlightLerpFactor = 0.018f;

    public float _PokeHighlightMinAlpha = 0.01f;
    public float _PokeHighlightMaxAlpha = 0.4f;
    public float _PokeHighlightAlphaLerpFactor = 0.4f;

    /// <summary>
    /// Read only at the top of each pulse cycle, which is why StopPokeHighlightNudge also stops the
    /// coroutine itself.
    /// </summary>
    private bool _PokeHighlightAnimationStatus = false;
    private Coroutine _PokeHighlightAnimation;

    private bool _canReceivePoke = false;
    private string _playerPicUrl;

    private int _nextPokeSlot = 0;

    private System.Action _onPlayerPanelClicked;

    /// <summary>
    /// The setter also switches the poke animator on or off, so that animation runs only while
    /// pokes can be received.
    /// </summary>
    public bool CanReceivePoke
    {
        get
        {
            return _canReceivePoke;
        }

        set
        {
            _canReceivePoke = value;
            _animatorRef.enabled = _canReceivePoke;
        }
    }

    public int GetPlayerRank()
    {
        return _PlayerRank;
    }

    /// <summary>
    /// Each cycle grows from the minimum scale to the midpoint at full alpha, then to the maximum
    /// while fading, then waits four delays. With defaults 0.7 and 2.0 the midpoint is 1.35, so
    /// tempmin steps by 0.018 × 1.35 × 2 = 0.0486 (about 14 steps), then by 0.036. The shown scale
    /// is a Lerp only a few percent past tempmin, so it tracks tempmin closely.
    /// </summary>
    System.Collections.IEnumerator PokeNudgeEffect(GameObject pokehighlight)
    {
        var tempmin = _PokeHighlightMinScale;
        var tempmax = _PokeHighlightMaxScale;
        var tempmaxalpha = _PokeHighlightMaxAlpha;
        var tempminalpha = _PokeHighlightMinAlpha;

        var toControlAlpha = pokehighlight.GetComponent<Image>();

        while (_PokeHighlightAnimationStatus)
        {
            tempmax = _PokeHighlightMinScale + (_PokeHighlightMaxScale - _PokeHighlightMinScale) * 0.5f;
            tempmaxalpha = _PokeHighlightMaxAlpha;

			toControlAlpha.color = new Color(toControlAlpha.color.r, toControlAlpha.color.g, toControlAlpha.color.b, tempmaxalpha);
            while (tempmin < tempmax)
            {
                pokehighlight.GetComponent<RectTransform>().localScale = Vector3.one * Mathf.Lerp(tempmin, tempmax, _PokeHighlightLerpFactor * 2.0f);
                tempmin += _PokeHighlightLerpFactor * tempmax * 2.0f;

                yield return new WaitForSeconds(_PokeHighlightDelay);
            }

            tempmax = _PokeHighlightMaxScale;
            while (tempmin < tempmax)
            {
                pokehighlight.GetComponent<RectTransform>().localScale = Vector3.one * Mathf.Lerp(tempmin, tempmax, _PokeHighlightLerpFactor);
                tempmin += _PokeHighlightLerpFactor * tempmax;
                // Alpha goes 40% of the way to the minimum while tempmaxalpha drops by 40% each
                // step: starting from 0.4 it shows 0.244, then 0.148.
                toControlAlpha.color = new Color(toControlAlpha.color.r, toControlAlpha.color.g, toControlAlpha.color.b, Mathf.Lerp(tempmaxalpha, tempminalpha, _PokeHighlightAlphaLerpFactor));
                tempmaxalpha -= _PokeHighlightAlphaLerpFactor * tempmaxalpha;
                yield return new WaitForSeconds(_PokeHighlightDelay);
            }

            tempmin = _PokeHighlightMinScale;
            yield return new WaitForSeconds(_PokeHighlightDelay * 4);
        }
        yield return null;
    }

	public void StartPokeHighlightNudge(GameObject pokehighlight)
    {
        pokehighlight.SetActive(true);
        _PokeHighlightAnimationStatus = true;
		_PokeHighlightAnimation = StartCoroutine(PokeNudgeEffect(pokehighlight));
    }

	/// <summary>
	/// Hiding is skipped for a null object; the flag is cleared and any started coroutine is
	/// stopped regardless.
	/// </summary>
	public void StopPokeHighlightNudge(GameObject pokehighlight)
    {
        _PokeHighlightAnimationStatus = false;

        if (_PokeHighlightAnimation != null)
        {
            StopCoroutine(_PokeHighlightAnimation);
        }

        if (pokehighlight != null)
        {
            pokehighlight.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Resets the row before filling it: all elements are hidden, poke slots emptied, the tint set
    /// to white, the animator turned off and the pulse stopped. Name and URL are cleared so an
    /// invite row reports an empty name. A rank above 0 picks the player layout; 0 or below picks
    /// the invite layout.
    /// </summary>
    public void SetPlayerInfo(int rank, int score = 0, string name = "", string imgUrl = null, string playerId = null)
    {
        HideAll();

        SetPanelHighlight(Color.white);
        CanReceivePoke = false;
        HidePokeHighlight();

        _playerPicUrl = null;
        _playerName = string.Empty;

        if (rank > 0)
        {
            SetPanelPlayer(rank, score, name, imgUrl, playerId);
        }
        else
        {
            SetPanelInvite();
        }
    }

    public Vector3 GetPokeStartPosition()
    {
        if (_animStartPosition != null)
        {
            return _animStartPosition.position;
        }
        return _ImgPlayerPic.GetComponent<RectTransform>().position;
    }

    public Vector3 GetPokeEndPosition()
    {
        return _Pokes[0].GetComponent<RectTransform>().position;
    }

    public Sprite GetPlayerSprite()
    {
        return _ImgPlayerPic.sprite;
    }

    public string GetPlayerName()
    {
        return _playerName;
    }

    public string GetPlayerId()
    {
        return _playerId;
    }

    public void HidePokeHighlight()
    {
        StopPokeHighlightNudge(_PokeHighlight.gameObject);
    }

    public void ShowPokeHighlight()
    {
        StartPokeHighlightNudge(_PokeHighlight.gameObject);
    }

    /// <summary>
    /// The copy is made without a parent, so world position and local scale are copied explicitly;
    /// this class keeps no reference to it.
    /// </summary>
    public GameObject GetPokeHighlightObjectCopy()
    {
        var obj = UnityEngine.Object.Instantiate(_PokeHighlight.gameObject);
        obj.transform.position = _PokeHighlight.gameObject.transform.position;
        obj.transform.localScale = _PokeHighlight.gameObject.transform.localScale;
        return obj;
    }

    public GameObject GetPokeIconObjectCopy()
    {
        GameObject obj = UnityEngine.Object.Instantiate(_animatorRef.gameObject);
        obj.transform.position = _animatorRef.gameObject.transform.position;
        obj.transform.localScale = _animatorRef.gameObject.transform.localScale;
        return obj;
    }

    /// <summary>
    /// Calls AddPoke for each sprite and hides the slots past the array; sprites beyond the slot
    /// count are dropped. AddPoke pushes to the front, so from an empty row, A, B, C end as slot 0
    /// = C, slot 1 = B, slot 2 = A. _nextPokeSlot is not reset here.
    /// </summary>
    public void UpdatePokes(Sprite[] pokes)
    {
        for (int i = 0; i < _Pokes.Length; i++)
        {
            if (i < pokes.Length)
            {
                AddPoke(pokes[i]);
            }
            else
            {
                SetPokeObjectState(_Pokes[i], false);
            }
        }
    }

    /// <summary>
    /// The picture's grandparent image is the frame that SetPlayerPicHighlight tints on its own;
    /// SetPlayerInfo resets all three to white.
    /// </summary>
    public void SetPanelHighlight(Color color)
    {
        _ImgPanelBgPlayer.GetComponent<Image>().color = color;
        _ImgPanelBgEmpty.GetComponent<Image>().color = color;
        _ImgPlayerPic.transform.parent.parent.GetComponent<Image>().color = color;
    }

    public void SetPlayerPicHighlight(UnityEngine.Color color)
    {
        _ImgPlayerPic.transform.parent.parent.GetComponent<Image>().color = color;
    }

    public void ShowCrown()
    {
        _ImgCrown.gameObject.SetActive(true);
    }

    private void SetPokeObjectState(Image poke, bool state)
    {
        poke.transform.parent.gameObject.SetActive(state);
    }

    /// <summary>
    /// Without replace, the call does nothing when every slot is in use. Otherwise it shows slot
    /// _nextPokeSlot, shifts each sprite one slot right and puts the new one in slot 0. For
    /// example, with two slots used, slot 2 takes slot 1's sprite and slot 1 takes slot 0's. With
    /// replace, only slot 0's sprite changes, and nothing is shown or counted.
    /// </summary>
    public void AddPoke(Sprite pokeSprite, bool replace = false)
    {
        if (!replace)
        {
            if (_nextPokeSlot >= _Pokes.Length)
            {
                return;
            }

            SetPokeObjectState(_Pokes[_nextPokeSlot], true);

            for (int i = _nextPokeSlot; i-- > 0; )
            {
                _Pokes[i + 1].sprite = _Pokes[i].sprite;
            }
            ++_nextPokeSlot;
        }
        _Pokes[0].sprite = pokeSprite;
    }

    private void SetPanelPlayer(int rank, int score, string name, string imgUrl, string playerId)
    {
        _PlayerRank = rank;
        _playerName = name;
        _playerId = playerId;
        _TxtPlayerRank.gameObject.SetActive(true);
        _TxtPlayerRank.text = string.Empty + rank;

        _TxtPlayerScore.gameObject.SetActive(true);
        _TxtPlayerScore.text = string.Empty + score;

        _TxtPlayerName.gameObject.SetActive(true);
        _TxtPlayerName.text = name;

        // Kept so UpdatePlayerPic can repeat the same cache request later.
        _playerPicUrl = imgUrl;

		ChehraCache.CachedChehraWithURL(imgUrl, (s) => _ImgPlayerPic.sprite = s);

		_ImgPlayerPic.sprite = ChehraCache.DefaultChehra;
		_ImgPlayerPic.gameObject.SetActive(true);

        _ImgPanelBgPlayer.gameObject.SetActive(true);
    }

    public void UpdatePlayerPic()
    {
		ChehraCache.CachedChehraWithURL(_playerPicUrl, (s) => _ImgPlayerPic.sprite = s);
    }

    private void SetPanelInvite()
    {
        _TxtPlayerRank.gameObject.SetActive(true);
        _TxtPlayerRank.text = "+";

        _TxtInviteFriends.gameObject.SetActive(true);
        _ImgWhatsApp.gameObject.SetActive(true);
        _ImgPanelBgEmpty.gameObject.SetActive(true);

        _ImgPlayerPic.gameObject.SetActive(true);
		_ImgPlayerPic.sprite = ChehraCache.DefaultChehra;
    }

    /// <summary>
    /// Resetting _nextPokeSlot lets the next AddPoke start at slot 0, and UpdatePokes with an empty
    /// array hides every slot.
    /// </summary>
    private void HideAll()
    {
        _TxtPlayerRank.gameObject.SetActive(false);
        _TxtPlayerName.gameObject.SetActive(false);
        _TxtPlayerScore.gameObject.SetActive(false);
        _TxtInviteFriends.gameObject.SetActive(false);
        _ImgPlayerPic.gameObject.SetActive(false);
        _ImgPanelBgEmpty.gameObject.SetActive(false);
        _ImgPanelBgPlayer.gameObject.SetActive(false);
        _ImgCrown.gameObject.SetActive(false);
        _ImgWhatsApp.gameObject.SetActive(false);
        _nextPokeSlot = 0;

        UpdatePokes(new Sprite[0]);
    }

    public void SetOnPlayerPanelClicked(System.Action callback)
    {
        _onPlayerPanelClicked = callback;
    }

    /// <summary>
    /// Does nothing when no callback has been set.
    /// </summary>
    public void OnClicked()
    {
        if (_onPlayerPanelClicked != null)
        {
            _onPlayerPanelClicked();
        }
    }
}
