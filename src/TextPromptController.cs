/*
 * Shows short-lived UI messages: a prompt line, an optional laddoo count and a game-over line.
 * Prompt wording comes at random from a TextPrompts component, chosen by message type. Awake and
 * Start tie the enemy's sliding-into-view event and the player's back-flip event to prompts. Each
 * prompt starts a RemoveText coroutine that waits two seconds and then fades the text. When a fade
 * ends it clears the texts, restores their alpha and shows the score again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextPromptController : MonoBehaviour
{
    public Text _TextPrompt;
    public Text _GOText;
    public Text _ScoreText;
    public Text _LaddooText;
    public ScoreManager _ScoreDisplay;

    TextPrompts _TextPromptHolder;
    EnemyController _EnemyController;
    PlayerController _PlayerController;

	// Use this for initialization
	void Awake ()
    {
        _TextPromptHolder = FindObjectOfType<TextPrompts>();

        // When enemies are disabled, both the enemy lookup and the fall-prompt subscription are
        // skipped, so _EnemyController stays null.
        if (!PlayerUtil.IsEnemyDisabled())
        {
            _EnemyController = FindObjectOfType<EnemyController>();
            _EnemyController._SlidingIntoViewHandlers += SetFallTextPrompt;
        }
    }

    private void Start()
    {
        _TextPrompt.text = string.Empty;
        _PlayerController = FindObjectOfType<PlayerController>();
        _PlayerController.OnBackFlipCompleteCallback(() =>
        {
            SetTextPrompt(_TextPromptHolder. GetRandomText(TextMessageType.BackFlipComplete));
        });
    }

    // Update is called once per frame
    void Update ()
    {
		
	}

    /// <summary>
    /// Example: if GetBoostScore returns 50 for the type, "Nice" shows as "Nice +50". A laddoo
    /// count of 0 leaves the laddoo text untouched.
    /// </summary>
    public void SetTextPrompt(string _Text, BoostType type, int _Laddoos = 0)
    {
        int BoostScore = _ScoreDisplay.GetBoostScore(type);
        _TextPrompt.text = _Text.ToString() + " +" + BoostScore.ToString();
        StartCoroutine("RemoveText", _TextPrompt);
        if(_Laddoos != 0)
        {
            _LaddooText.text = "+" + _Laddoos.ToString();
            StartCoroutine("RemoveText", _LaddooText);
        }
    }

    public void SetTextPrompt(string _Text)
    {
        _TextPrompt.text = _Text.ToString();
        StartCoroutine("RemoveText", _TextPrompt);
    }

    public void SetRandomTextMessageTypePrompt(TextMessageType type)
    {
        SetTextPrompt(_TextPromptHolder.GetRandomText(type));
    }

    public void SetGOText(string _Text)
    {
        _GOText.text = _Text.ToString();
    }

    IEnumerator RemoveText(Text _text)
    {
        while (true)
        {
            // This loop repeats only until the first fade finishes, because FadeText's
            // StopAllCoroutines also stops it.
            yield return new WaitForSeconds(2);
            StartCoroutine("FadeText", _text);
        }
    }

    IEnumerator FadeText(Text _text)
    {
        float a = 1;
        // Alpha starts at 1 and drops by 0.1 each frame, so the fade lasts about ten frames.
        while (a >= 0)
        {
            Color c = _text.color;
            c.a = a;
            _text.color = c;
            yield return null;
            a -= 0.1f;
        }

        _text.text = string.Empty;
        // This stops every coroutine on this component, including other pending removals and
        // fades, which is why all three texts are reset together below.
        StopAllCoroutines();
        Color C = _TextPrompt.color;
        C.a = 1;
        _TextPrompt.color = C;

        Color C1 = _GOText.color;
        C1.a = 1;
        _GOText.color = C1;

        Color C3 = _LaddooText.color;
        C3.a = 1;
        _LaddooText.color = C3;

        _LaddooText.text = string.Empty;

        // Brings back a score text that MakeScoreDisappear hid.
        if (!IsScoreVisible())
        {
            _ScoreText.enabled = true;
        }
    }

    public void SetFallTextPrompt()
    {
        SetTextPrompt(_TextPromptHolder.GetRandomText(TextMessageType.FallenAlive));
    }

    public void SetReviveText()
    {
        SetGOText(_TextPromptHolder.GetRandomText(TextMessageType.ReviveScreen));
    }

    public void ResetDeadText()
    {
        _GOText.text = string.Empty;
    }

    public void MakeTextPromptDisappear ()
    {
        _TextPrompt.enabled = false;
        _LaddooText.enabled = false;
    }
   
    public void MakeTextReappear()
    {
        _TextPrompt.enabled = true;
        _LaddooText.enabled = true;
    }

    public bool IsScoreVisible()
    {
        return _ScoreText.enabled;
    }

    public void MakeScoreDisappear()
    {
        if (IsScoreVisible())
        {
            _ScoreText.enabled = false;
        }
    }

    public void RestartGame()
    {
        // Reruns Start to clear the prompt and look up the player again.
        Start();
    }
}
