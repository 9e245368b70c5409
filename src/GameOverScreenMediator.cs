/*
 * Runs the game-over panel. ShowGameOver resets the widgets and fills in the reason and rank
 * texts, then ShowScreen fades the title in and reveals the rest one second apart, buttons last.
 * Continue starts an in-app purchase: success hides the panel and respawns the ship, and failure
 * shows a message. End game hides the panel and shows the score results.
 */
using System.Collections;
using UnityEngine;

public class GameOverScreenMediator : MonoBehaviour
{
    const float fadeInTime = 1f;
    const float waitTime = 1f;

    #region Editor stuffs
    [SerializeField]
    private UILabel _titleLabel;

    [SerializeField]
    private UILabel _reasonLabel;

    [SerializeField]
    private UILabel _rankLabel;

    [SerializeField]
    private UILabel _messageLabel;

    [SerializeField]
    private UIButton _continueButton;

    [SerializeField]
    private UIButton _endGameButton;

    [SerializeField]
    private ParticleEmitter _flareEmitter;

    [SerializeField]
    private Purchase _continuePurchase;
    #endregion

    public void Start()
    {
        // Start connects the two buttons once; ShowGameOver can run again later without adding
        // handlers twice.
        EventDelegate.Add(_continueButton.onClick, OnContinueClicked);
        EventDelegate.Add(_endGameButton.onClick, OnEndGameClicked);
    }

    public void ShowGameOver(bool timeUp = false)
    {
        _titleLabel.gameObject.SetActive(true);
        _titleLabel.alpha = 0;
        _reasonLabel.gameObject.SetActive(false);
        _reasonLabel.text = timeUp? "Time is up!" : "You wrecked your Spaceship!";
        _messageLabel.gameObject.SetActive(false);
        _rankLabel.gameObject.SetActive(false);

        // A rank above 0 is shown as an ordinal, such as "3rd"; otherwise the panel reads "Not
        // ranked".
        int rank = UserManager.GetRank(MainGameController.Instance.Score,false);
        string message;
        if(rank > 0)
        {
            message = "With your current score, you would be ranking " + OrdinalNumber.GetString(rank) + " on the global leaderboard. Would you like to get another life to keep playing?";
            _rankLabel.text = OrdinalNumber.GetString(rank);
        }
        else
        {
            _rankLabel.text = "Not ranked";
            message = "Bad luck space cowboy! Would you like to get another life to keep playing?";
        }
        _messageLabel.text = message;

        // Everything after the title starts hidden, so the buttons can't be pressed before the
        // reveal sequence reaches them.
        _continueButton.gameObject.SetActive(false);
        _endGameButton.gameObject.SetActive(false);
        this.gameObject.SetActive(true);

        // HideScreen leaves the widget alpha at 0, so it is restored before showing again.
        GetComponent<UIWidget>().alpha = 1;
        StartCoroutine(ShowScreen());
    }

    private void OnContinueClicked()
    {
        // The success and failure handlers are passed by name, with this object, so they must stay
        // public and keep these names.
        IAPManager.Instance.MakePurchase(_continuePurchase._identifier, gameObject, "OnContinuePurchaseSuccessful", "OnPurchaseCancelledOrFailed");
    }

    public void OnContinuePurchaseSuccessful()
    {
        StartCoroutine( HideScreen() );
        MainGameController.Instance.RespawnSpaceship(true);
    }

    public void OnPurchaseCancelledOrFailed(string reason)
    {
        DebugLog.Log("GameOverScreenMediator.OnPurchaseCancelledOrFailed(string reason) ... showing message");
        MenuManager.Instance.ShowMessage("Purchase failed", reason, false, MenuManager.Instance.CloseMessage, "OK", null, "Cancel");
    }

    private void OnEndGameClicked()
    {
        StartCoroutine( HideScreen() );
        MainGameController.Instance.ShowScoreResults(true);
    }

    private IEnumerator ShowScreen()
    {
        _flareEmitter.emit = true;
        float time = 0;
        // Example: halfway through, alpha is 0.5 and letter spacing is 50, shrinking to 0. The
        // final values are set after the loop because the last step can overshoot.
        while(time < fadeInTime)
        {
            time += RealTime.deltaTime;
            float frac = time / fadeInTime;
            _titleLabel.alpha = frac;
            _titleLabel.spacingX = (int)(100 * (1f - frac));
            yield return null;
        }
        _titleLabel.alpha = 1;
        _titleLabel.spacingX = 0;

        yield return new WaitForSeconds(waitTime);

        // Each reveal waits a further second before the next one. The checks skip anything already
        // visible.
        if(!_reasonLabel.gameObject.activeSelf)
        {
            _reasonLabel.gameObject.SetActive(true);
            yield return new WaitForSeconds(waitTime);
        }

        if(!_rankLabel.gameObject.activeSelf)
        {
            _rankLabel.gameObject.SetActive(true);
            yield return new WaitForSeconds(waitTime);
        }

        if(!_messageLabel.gameObject.activeSelf)
        {
            _messageLabel.gameObject.SetActive(true);
            yield return new WaitForSeconds(waitTime);
        }

        if(!_continueButton.gameObject.activeSelf)
        {
            _continueButton.gameObject.SetActive(true);
            yield return new WaitForSeconds(waitTime);
        }

        if(!_endGameButton.gameObject.activeSelf)
        {
            _endGameButton.gameObject.SetActive(true);
        }
    }

    private IEnumerator HideScreen()
    {
        UIWidget widget = GetComponent<UIWidget>();
        _flareEmitter.emit = false;
        float time = 0;
        // Hiding takes half the fade-in time, 0.5 s.
        float t = fadeInTime / 2;
        while(time < t)
        {
            time += RealTime.deltaTime;
            float frac = time / t;
            widget.alpha = 1 - frac;
            yield return null;
        }
        widget.alpha = 0;
        gameObject.SetActive(false);
    }
}
