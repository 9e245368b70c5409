/*
 * Shows the end-of-wave or game-over score panel. ShowScore stores the level's results and resets
 * every label, then the ShowScreen coroutine fades the panel in and counts up the score, the time
 * bonus, the credits and the Facebook invite multiplier in turn. Each counting step starts from
 * the number its label already shows, so a rerun after a friend invite animates only what changed.
 * The button handlers save the multiplied totals, then build the next wave, open the high-score
 * screen, or leave through an interstitial ad. HideScreen fades the panel out and deactivates it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;
using SimpleJSON;
using Facebook;

public class InterLevelScreenMediator : MonoBehaviour {
    /// <summary>
    /// Seconds for the panel fade in and out. waitTime also sets the pauses between steps and the
    /// length of the later credit-icon steps, and countTime sets the length of each count-up.
    /// </summary>
    private const float fadeInTime = .5f;
    private const float waitTime = .5f;
    private const float countTime = 1.0f;

    [SerializeField] private UISprite _backgroundBox;
    [SerializeField] private UILabel _titleLabel;
    [SerializeField] private UILabel _scoreLabel;
    [SerializeField] private UILabel _scoreValueLabel;
    [SerializeField] private UILabel _scoreBonusValueLabel;
    [SerializeField] private UILabel _timeLabel;
    [SerializeField] private UILabel _timeValueLabel;
    [SerializeField] private UILabel _creditsLabel;
    [SerializeField] private UILabel _creditsValueLabel;
    [SerializeField] private UILabel _creditsBonusValueLabel;
    [SerializeField] private UILabel _multiplierLabel;
    [SerializeField] private UILabel _multiplierValueLabel;
    [SerializeField] private UILabel _totalLabel;
    [SerializeField] private UILabel _totalValueLabel;
    [SerializeField] private UIButton _increaseMultiplierButton;
    [SerializeField] private UIButton _nextButton;
    [SerializeField] private UILabel _nextButtonLabel;
    [SerializeField] private UIButton _exitButton;
    [SerializeField] private ParticleEmitter _flareEmitter;
    [SerializeField] private HighScoreScreenMediator _highScoreScreenMediator;
    [SerializeField] private GameObject _creditAnimRoot;
    [SerializeField] private GameObject _creditAnimGo;
    [SerializeField] private GameObject _creditAnimGlowGo;
    [SerializeField] private UILabel _creditAnimUpCounter;
    [SerializeField] private UILabel _creditUpCounter;
    

    /// <summary>
    /// Level results passed to ShowScore, kept for the bonus properties and for reruns of
    /// ShowScreen.
    /// </summary>
    private int _levelScore;
    private int _levelCredits;
    /// <summary>
    /// Credits held before this level. ShowScore takes the controller's credits minus the level's,
    /// so the controller's credits must already include the level credits.
    /// </summary>
    private int _baseTotalCredits;
    private int _baseTotalScore;
    private bool _isGameOverScreen;
    private TimeSpan _remainingLevelTime;
    /// <summary>
    /// Set once an invite has finished, which keeps the invite button hidden on later reruns.
    /// </summary>
    private bool _multiplierIncreased;

    public void Start() {
        // Wired once; the handlers read the state that ShowScore leaves.
        EventDelegate.Add(_increaseMultiplierButton.onClick, OnIncreaseMultiplierClicked);
        EventDelegate.Add(_nextButton.onClick, OnNextClicked);
        EventDelegate.Add(_exitButton.onClick, OnExitClicked);
    }

    /// <summary>
    /// Adds 10 points per whole remaining second to the level score and multiplies that sum, not
    /// the base total. Example: base 5000, level 1000 and 30 s left add 1300 at 1.00, or about 1495
    /// at 1.15, truncated.
    /// </summary>
    private int FinalTotalScoreAfterBonus  {
        get {
            return (int)(_baseTotalScore + ((_levelScore + ((int)_remainingLevelTime.TotalSeconds * 10)) * FacebookMultiplier));
        }
    }

    /// <summary>
    /// Only the level's credits are multiplied; the credits held before stay as they are.
    /// </summary>
    private int FinalCreditsAfterBonus  {
        get {
            return (int)(_baseTotalCredits + (_levelCredits * FacebookMultiplier));
        }
    }

    /// <summary>
    /// Compares the multiplied total with the stored high score, so an invite made on this screen
    /// can turn a game over into a high score.
    /// </summary>
    private bool IsHighScore(){
        int highScore = UserManager.HighScore;
        int newScore = FinalTotalScoreAfterBonus;
        return newScore > highScore;
    }

    /// <summary>
    /// Grows by 0.03 per stored invited friend id: five ids give 1.15, and none give 1.
    /// </summary>
    private float FacebookMultiplier {
        get {
            return 1f + (ApplicationState.invitedFacebookUsers.Length * .03f);
        }
    }

    /// <summary>
    /// Each frame this holds the flare emitter 15 units in front of the main camera, centred
    /// horizontally and two thirds up the screen.
    /// </summary>
    private void Update() {
        //keep emitter fixed at reference to camera
        _flareEmitter.gameObject.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2f, (Screen.height * 2f) / 3f, 15f));
    }

    /// <summary>
    /// Stores the results and writes start values into the labels that ShowScreen parses back ("0",
    /// the time as mm:ss, "1.00 x"). It hides every row, then activates the object before starting
    /// the coroutine, which Unity can't start on an inactive object.
    /// </summary>
    public void ShowScore(int levelScore, int levelCredits, int baseTotalScore, TimeSpan remainingLevelTime, bool gameover = false) {        
        _isGameOverScreen = gameover;
        _levelScore = levelScore;
        _levelCredits = levelCredits;
        _baseTotalCredits = MainGameController.Instance.Credits - _levelCredits;
        _baseTotalScore = baseTotalScore;
        _remainingLevelTime = remainingLevelTime;

        if (_isGameOverScreen)
            _titleLabel.text = "Wave " + MainGameController.Instance.Wave + " incomplete";
        else
            _titleLabel.text = "Wave " + MainGameController.Instance.Wave + " complete";

        UpdateNextButtonText();
        _nextButton.gameObject.SetActive(false);
                
        _scoreLabel.gameObject.SetActive(false);
        _scoreValueLabel.text = "0";
        _scoreValueLabel.gameObject.SetActive(false);
        _scoreBonusValueLabel.text = string.Empty;
        _scoreBonusValueLabel.gameObject.SetActive(false);

        _totalLabel.gameObject.SetActive(false);
        _totalValueLabel.gameObject.SetActive(false);
        
        _timeLabel.gameObject.SetActive(false);
        // Holds only minutes and seconds. ShowScreen prefixes "00:" to parse it back, then counts
        // it down to zero for the bonus.
        _timeValueLabel.text = remainingLevelTime.Minutes.ToString("00") + ":" + remainingLevelTime.Seconds.ToString("00");
        _timeValueLabel.gameObject.SetActive(false);
        
        _creditsLabel.gameObject.SetActive(false);
        _creditsValueLabel.text = "0";
        _creditsValueLabel.gameObject.SetActive(false);
        _creditsBonusValueLabel.text = string.Empty;
        _creditsBonusValueLabel.gameObject.SetActive(false);

        _multiplierLabel.gameObject.SetActive(false);
        // Start value for the multiplier count. It must keep the "0.00 x" form so that ShowScreen
        // can parse it.
        _multiplierValueLabel.text = "1.00 x";
        _multiplierValueLabel.gameObject.SetActive(false);
        // Reset for each wave so the invite button can appear again.
        _multiplierIncreased = false;

        _increaseMultiplierButton.gameObject.SetActive(false);
        _backgroundBox.alpha = 0f;
        _exitButton.gameObject.SetActive(false);

        // Returns the credit-multiplier group to its origin at full scale, hidden, because the
        // last upgrade animation left it shrunk at the credit counter.
        Vector3 pos = _creditAnimRoot.transform.localPosition;
        pos.x = 0f;
        pos.y = 0f;
        _creditAnimRoot.transform.localPosition = pos;
        _creditAnimGo.SetActive(false);
        _creditAnimGlowGo.SetActive(false);
        _creditAnimUpCounter.gameObject.SetActive(false);
        _creditAnimRoot.transform.localScale = Vector3.one;

        this.gameObject.SetActive(true);
        UpdateScore();

        // On game over the current wave failed, so only the waves before it count: failing wave 7
        // records 6 if that beats the stored best.
        if (gameover && MainGameController.Instance.Wave - 1 > UserManager.MaxWaveCompleted)
            UserManager.MaxWaveCompleted = MainGameController.Instance.Wave - 1;
    }

    private void UpdateNextButtonText() {
        // Rechecked after an invite, since a higher multiplier can make the score a high score and
        // turn the button back to Next.
        if (_isGameOverScreen && !IsHighScore()) {
            _nextButtonLabel.text = "Try Again!";
        } else
            _nextButtonLabel.text = "Next";
    }

    /// <summary>
    /// Used after the invite flow. ShowScreen skips the fade and any rows already shown, and counts
    /// on from the values the labels hold.
    /// </summary>
    public void ShowScreenAgain() {        
        this.gameObject.SetActive(true);
        UpdateScore();
    }

    private void OnIncreaseMultiplierClicked () {
        // Accepting leads to the Facebook login and invite; declining only closes the message.
        MenuManager.Instance.ShowMessage("Increse Your Score Multiplier", "The more facebook friends you invite, the higher your score and credits multiplier gets", true, OnInviteFacebookFriends, "Why Not!", MenuManager.Instance.CloseMessage, "No Thanks!");	
    }

    private void OnInviteFacebookFriends() {
        // Hidden before login so the invite can't be started twice from this screen.
        _increaseMultiplierButton.gameObject.SetActive(false); 
        MenuManager.Instance.CloseMessage();
        FB.Login(string.Empty, OnFacebookLoggedIn);      
    }

    void OnFacebookLoggedIn(FBResult result) {
        // The invite dialog and the profile request both start right after a successful login, and
        // each has its own callback.
        if (FB.IsLoggedIn) {
            string[] to = ApplicationState.invitedFacebookUsers;
            FB.AppRequest("Help me save the universe!", null, null, to, null, "{}", "Invite your Friends", OnFacebookFriendsInvited);

            FB.API("me?fields=birthday,gender,first_name,last_name", HttpMethod.GET, OnFacebookUserInfo, null);      
        } else {
            DebugLog.Log("User Cancelled Facebook Login");
        }
    }

    void OnFacebookUserInfo(FBResult result) {
        DebugLog.Log("got facebook user info result");
        string resultText = string.Empty;
        // Some platforms return the empty string instead of null.
        if (!String.IsNullOrEmpty(result.Error)) {
            resultText = "Error Response:\n" + result.Error;
        } else {
            resultText = "retrieving info success: " + result.Text;

            JSONNode response = JSON.Parse(result.Text);

            JSONNode bd = response ["birthday"];
            DateTime birthday;
            // Facebook gives MM/DD/YYYY, or only YYYY or MM/DD when the user hides a part; a year
            // alone counts from 1 January, and month and day alone give no age.
            if (bd != null && DateTime.TryParseExact(bd.Value, new[] { "MM/dd/yyyy", "yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out birthday)) {
                // Whole years are the days divided by 365, truncated: 10,960 days give 30. Ages of
                // 5 or less are not stored.
                int age = (int)((DateTime.Now - birthday).TotalDays / 365);
                DebugLog.Log("age: " + age);
                if (age > 5) {
                    UserManager.FacebookAge = age;
                    //update userage on flurry
                    FlurryAnalytics.Instance().SetUserAge(age);
                }
            }
            
            JSONNode gnd = response ["gender"];
            if (gnd != null) {
                UserManager.FacebookGender = gnd;
                //update user gender on flurry
                string gender = (string)gnd;
                // Flurry gets the female flag only for the exact text "female"; any other value is
                // sent as not female.
                FlurryAnalytics.Instance().SetUserGender(gender == "female");
            }

            UserManager.FacebookName = response["first_name"];
            UserManager.FacebookSurname = response["last_name"];
        }

        DebugLog.Log(resultText);
    }

    void OnFacebookFriendsInvited (FBResult result) {
        DebugLog.Log("got facebook invite result");

        string resultText = string.Empty;
        // Some platforms return the empty string instead of null.
        if (!String.IsNullOrEmpty(result.Error)) {
            resultText = "Error Response:\n" + result.Error;
        } else {
            resultText = "invite success: " + result.Text;
            JSONNode response = JSON.Parse(result.Text);
            // The invite result lists the chosen friend ids under "to". They are copied out as
            // strings and appended after the ids already stored.
            JSONArray newFriends = response ["to"].AsArray;          
            string[] newfriendIds = new string[newFriends.Count];
            int count = 0;
            foreach(JSONNode userId in newFriends.Childs) {
                newfriendIds[count] = userId.Value;
                count++;
            }
            // Stored ids come first and the new ones follow. Nothing is removed or merged, so each
            // appended id raises FacebookMultiplier by 0.03.
            string[] newArray = new string[newfriendIds.Length + ApplicationState.invitedFacebookUsers.Length];
            ApplicationState.invitedFacebookUsers.CopyTo(newArray,0);
            newfriendIds.CopyTo(newArray,ApplicationState.invitedFacebookUsers.Length);
            ApplicationState.invitedFacebookUsers = newArray;
        }

        DebugLog.Log(resultText); 
        // Runs on success and on error alike. The invite counts as used, the button text is
        // rechecked, and ShowScreen reruns, counting the multiplier from its shown value up to the
        // new FacebookMultiplier.
        _increaseMultiplierButton.gameObject.SetActive(false);  
        _multiplierIncreased = true;
        UpdateNextButtonText();
        ShowScreenAgain();       
    }

    private void OnNextClicked() {
        // Writes the multiplied totals into the controller before EndScreen picks the next step.
        SaveFinalScore();
        EndScreen();
    }

    private void OnExitClicked() {
        // The ad plays first; leaving happens in its callback.
        AdManager.Instance.ShowInterstitialAd(OnExitScreenShown);
    }

    private void OnExitScreenShown() {
        // Like the failed-game path of EndScreen, this records the score and adds the session's
        // play time, then returns to the main menu's upgrade window.
        SaveFinalScore();
        UserManager.NewScoreAchieved(FinalTotalScoreAfterBonus);
        // Play time is the seconds since the controller's StartTime.
        UserManager.PlayTimeTotal += (DateTime.Now - MainGameController.Instance.StartTime).TotalSeconds;
        DebugLog.Log("loading MainMenu Scene");
        MenuManager.NextWindowToNavigateTo = MenuManager.WindowType.UpgradeWindow;

        LogFlurryEndSession();

        Application.LoadLevel("MainMenu");
    }

    private void LogFlurryEndSession() {
        Dictionary<string, string> articleParams = new Dictionary<string, string> {
            { "score", FinalTotalScoreAfterBonus.ToString() },
            { "waveReached", MainGameController.Instance.Wave.ToString() }
        };
        // Closes the timed play-session event with the final total and the wave reached.
        FlurryAnalytics.Instance().EndTimedEvent(Analytics.PlaySessionEvent, articleParams);
    }

    public void UpdateScore() {
        // Runs ShowScreen as a coroutine, so the object must be active; each caller activates it
        // first.
        StartCoroutine( ShowScreen() );
    }

    private void SaveFinalScore(){        
        MainGameController.Instance.Score = FinalTotalScoreAfterBonus;
        MainGameController.Instance.Credits = FinalCreditsAfterBonus;                
        // Persists the totals just written back to the controller.
        UserManager.SaveUserData();
    }

    private void EndScreen() {
        // Hide starts a fade coroutine and returns at once, so the next step begins while the
        // panel fades.
        Hide();

        if (_isGameOverScreen) {
            // On game over, a high score opens the high-score screen. Otherwise play time is added
            // and an ad plays before PlayAgain restarts. The score is recorded in both cases. A
            // completed wave only starts the next wave.
            if (IsHighScore()) {
                _highScoreScreenMediator.Show(FinalTotalScoreAfterBonus);
            } else {
                UserManager.PlayTimeTotal += (DateTime.Now - MainGameController.Instance.StartTime).TotalSeconds;
                AdManager.Instance.ShowInterstitialAd(PlayAgain);
            }

            UserManager.NewScoreAchieved(FinalTotalScoreAfterBonus);
        } else {
            MainGameController.Instance.CreateNextWave();
        }
    }

    private void PlayAgain(){
        DebugLog.Log("loading MainGame Scene");

        LogFlurryEndSession();

        // Restarts in the augmented scene or the plain one, following ApplicationState.
        if (ApplicationState.useAugmentation)
            Application.LoadLevel("AugmentedMainGame");
        else
            Application.LoadLevel("MainGame");
    }

    private IEnumerator ShowScreen() {
        // Start values come from the labels, not the fields. On the first run they are the values
        // ShowScore wrote; on a rerun they are what the last run left. Example: the label "01:05"
        // parses as 1 minute 5 seconds.
        TimeSpan timeBase = TimeSpan.Parse("00:" + _timeValueLabel.text);
        int creditsBase = int.Parse(_creditsValueLabel.text);
        int scoreBase = int.Parse(_scoreValueLabel.text);
        float multiplier = FacebookMultiplier;
        // Strips the trailing "x" from "1.00 x" so it can be parsed. The label is always written
        // with "." as the decimal point, whatever the device's culture.
        float multiplierBase = float.Parse(_multiplierValueLabel.text.Replace('x',' '), CultureInfo.InvariantCulture);

        // Every WaveGroupSize-th completed wave after the first plays the credit-multiplier
        // animation before the buttons appear, once: a rerun finds the credit icon already shown.
        bool isCreditsUpgradeWave = !_isGameOverScreen && MainGameController.Instance.Wave > 1 && MainGameController.Instance.Wave % MainGameController.Instance.WaveGroupSize == 0 && !_creditAnimGo.activeSelf;
        
        // Outside an upgrade wave, the buttons and the total row appear at once. In an upgrade
        // wave they wait until the icon animation ends.
        if (!isCreditsUpgradeWave) {
            _nextButton.gameObject.SetActive(true);
            _totalLabel.gameObject.SetActive(true);
            _totalValueLabel.gameObject.SetActive(true);

            if (_isGameOverScreen && !IsHighScore()) {
                _exitButton.gameObject.SetActive(true);
            }

            if (!_multiplierIncreased) {
                _increaseMultiplierButton.gameObject.SetActive(true);
            }
        }

        float time;

        // Only a fully hidden panel fades in. The fade also widens it as the anchors move from
        // ±200 to 0.
        if (_backgroundBox.alpha == 0f) {
            _flareEmitter.emit = true;

            time = 0f;
            while (time < fadeInTime) {
                time += RealTime.deltaTime;
                float frac = time / fadeInTime;
                _backgroundBox.alpha = frac;
                _backgroundBox.leftAnchor.absolute = (int)((1f - frac) * -200f);
                _backgroundBox.rightAnchor.absolute = (int)((1f - frac) * 200f);
                _backgroundBox.UpdateAnchors();
                yield return null;
            }

            _backgroundBox.alpha = 1f;
            _backgroundBox.leftAnchor.absolute = 0;
            _backgroundBox.rightAnchor.absolute = 0;
            _backgroundBox.UpdateAnchors();

            yield return new WaitForSeconds(waitTime);
        }

        // Upgrade animation: the icon grows from 0 to 1300 scale with two full turns, and its glow
        // grows to a fifth of that. The new multiplier label fades in, then the whole group flies
        // to the credit counter and shrinks to nothing.
        if (isCreditsUpgradeWave) {
            SoundManager.Instance.PlayOneShot(SoundManager.SoundEffect.LevelUp);

            _creditAnimRoot.transform.localScale = Vector3.one;
            _creditAnimGo.transform.localScale = Vector3.zero;
            _creditAnimGo.SetActive(true);
            _creditAnimGlowGo.transform.localScale = Vector3.zero;
            _creditAnimGlowGo.SetActive(true);

            time = 0f;
            while (time < countTime) {
                time += RealTime.deltaTime;
                time = Mathf.Min(time, countTime);
                // This equals time / countTime only because countTime is 1 second; a different
                // countTime would change both the scale and the spin.
                float frac = time;
                _creditAnimGo.transform.localScale = Vector3.one * frac * 1300;
                _creditAnimGo.transform.localRotation = Quaternion.Euler(0f, 2f *  360f * frac, 0f);
                float gs = 0.2f * frac * 1300;
                _creditAnimGlowGo.transform.localScale = new Vector3(gs, gs, gs);
                yield return null;
            }

            _creditAnimUpCounter.alpha = 0f;
            _creditAnimUpCounter.gameObject.SetActive(true);
            // Shows the next wave group's number with an x: group 2 shows "3x".
            _creditAnimUpCounter.text = (MainGameController.Instance.WaveGroup + 1) + "x";

            time = 0f;
            while (time < waitTime) {
                time += RealTime.deltaTime;
                time = Mathf.Min(time, waitTime);
                float frac = time / waitTime;
                _creditAnimUpCounter.alpha = frac;
                yield return null;
            }            

            yield return new WaitForSeconds(.2f);

            // The target is the credit counter's world position, turned into the local space of
            // the group's parent so the lerp can move localPosition toward it.
            Vector3 targetPos = _creditAnimRoot.transform.parent.InverseTransformPoint(_creditUpCounter.transform.position);
            Vector3 pos = _creditAnimRoot.transform.localPosition;
            time = 0f;
            while (time < waitTime) {
                time += RealTime.deltaTime;
                time = Mathf.Min(time, waitTime);
                float frac = time / waitTime;
                pos.x = frac * targetPos.x;
                pos.y = frac * targetPos.y;
                _creditAnimRoot.transform.localPosition = pos;
                _creditAnimRoot.transform.localScale = Vector3.one * (1f - frac);
                yield return null;
            }            
            
            _creditUpCounter.text = _creditAnimUpCounter.text;

            _nextButton.gameObject.SetActive(true);
            _totalLabel.gameObject.SetActive(true);
            _totalValueLabel.gameObject.SetActive(true);
            if (_isGameOverScreen && !IsHighScore()) {
                _exitButton.gameObject.SetActive(true);
            }
            if (!_multiplierIncreased) {
                _increaseMultiplierButton.gameObject.SetActive(true);
            }
        }


        // Each row is revealed only the first time. On reruns the row is already active and its
        // pause is skipped.
        if (!_scoreLabel.gameObject.activeSelf) {
            _scoreLabel.gameObject.SetActive(true);
            _scoreValueLabel.gameObject.SetActive(true);
            yield return new WaitForSeconds(waitTime);
        }

        // Counts only upward. frac may pass 1 on the last frame, so the exact value is written
        // after the loop. Example: counting from 0 to 1000 over one second shows 500 half-way,
        // with a total of base + 500.
        if (_levelScore > scoreBase) {
        
            time = 0f;
            while (time < countTime) {
                time += RealTime.deltaTime;
                float frac = time / countTime;
                int scr = (int)((frac * _levelScore) + ((1f - frac) * scoreBase));
                _scoreValueLabel.text = scr.ToString();
                _totalValueLabel.text = (_baseTotalScore + scr).ToString();
                yield return null;
            }

            _scoreValueLabel.text = _levelScore.ToString();
            _totalValueLabel.text = (_baseTotalScore + _levelScore).ToString();
        }
                
        if (!_timeLabel.gameObject.activeSelf) {
            _timeLabel.gameObject.SetActive(true);
            _timeValueLabel.gameObject.SetActive(true);
            yield return new WaitForSeconds(waitTime);
        }

        if (timeBase > TimeSpan.Zero) {
    
            // Adds 10 points per remaining second, one second per frame, and counts the time label
            // down to 00:00, so a rerun finds no time left and skips this step.
            int scr = _levelScore;
            while (timeBase > TimeSpan.Zero) {
                scr += 10;
                _scoreValueLabel.text = scr.ToString();
                _totalValueLabel.text = (_baseTotalScore + scr).ToString();
                timeBase -= TimeSpan.FromSeconds(1d);
                _timeValueLabel.text = timeBase.Minutes.ToString("00") + ":" + timeBase.Seconds.ToString("00");
                yield return null;
            }

            yield return new WaitForSeconds(waitTime);
        }
        
        if (!_creditsLabel.gameObject.activeSelf) {
            _creditsLabel.gameObject.SetActive(true);
            _creditsValueLabel.gameObject.SetActive(true);
            yield return new WaitForSeconds(waitTime);
        }

        // Uses the same upward count as the score, from the shown credits to the level credits.
        if (_levelCredits > creditsBase) {
            
            time = 0f;
            while (time < countTime) {
                time += RealTime.deltaTime;
                float frac = time / countTime;
                _creditsValueLabel.text = ((int)((frac * _levelCredits) + ((1f - frac) * creditsBase))).ToString();
                yield return null;
            }
            _creditsValueLabel.text = _levelCredits.ToString();
        }
        
        if (!_multiplierLabel.gameObject.activeSelf) {
            _multiplierLabel.gameObject.SetActive(true);
            _multiplierValueLabel.gameObject.SetActive(true);
            _scoreBonusValueLabel.gameObject.SetActive(true);
            _creditsBonusValueLabel.gameObject.SetActive(true);
            yield return new WaitForSeconds(waitTime);
        }

        int creditsBonus = 0;
        // Runs only when the invite multiplier is above the shown one. The first run animates from
        // 1.00 to the current multiplier; a rerun animates only the rise. Example: 200 credits at
        // 1.15 show about +30, as the product is truncated.
        if (multiplier > multiplierBase) {

            int scr = 0;
            time = 0f;
            while (time < countTime) {
                time += RealTime.deltaTime;
                float frac = time / countTime;
                float mult = multiplierBase + (frac * (multiplier - multiplierBase));
                _multiplierValueLabel.text = mult.ToString("0.00", CultureInfo.InvariantCulture) + " x";
                int newCreditsBonus = (int)(mult * _levelCredits) - _levelCredits;
                _creditsBonusValueLabel.text = "+" + newCreditsBonus;
                creditsBonus = newCreditsBonus;
                // The controller's credits rise along with the animation and are set to
                // FinalCreditsAfterBonus when it ends.
                MainGameController.Instance.Credits = _baseTotalCredits + (int)(mult * _levelCredits);
                scr = (int)(mult * (_levelScore + ((int)_remainingLevelTime.TotalSeconds * 10 )));
                _scoreBonusValueLabel.text = "+" + (scr - (_levelScore + ((int)_remainingLevelTime.TotalSeconds * 10 ))).ToString();
                _totalValueLabel.text = (_baseTotalScore + scr).ToString();
                yield return null;
            }

            _creditsBonusValueLabel.text = "+" + ((int)(multiplier * _levelCredits) - _levelCredits);            
            scr = (int)(multiplier * (_levelScore + ((int)_remainingLevelTime.TotalSeconds * 10 )));            
            _scoreBonusValueLabel.text = "+" + (scr - (_levelScore + ((int)_remainingLevelTime.TotalSeconds * 10 ))).ToString();
            _totalValueLabel.text = FinalTotalScoreAfterBonus.ToString();
            MainGameController.Instance.Credits = FinalCreditsAfterBonus;
            yield return new WaitForSeconds(waitTime);            
        }

        // Saves at the end of every run, whether or not any step animated.
        UserManager.SaveUserData();
    }

    public void Hide() {
        StartCoroutine(HideScreen());
    }

    private IEnumerator HideScreen() {        
        // Reverses the fade-in and leaves the panel at alpha 0 with its anchors at ±200, which is
        // the state ShowScreen checks before fading in again. The object is deactivated only after
        // the fade, so this coroutine can finish.
        if (_backgroundBox.alpha > 0f) {
            _flareEmitter.emit = false;

            float time = 0f;
            while (time < fadeInTime) {
                time += RealTime.deltaTime;
                float frac = time / fadeInTime;
                _backgroundBox.alpha = 1f - frac;
                _backgroundBox.leftAnchor.absolute = (int)(frac * -200f);
                _backgroundBox.rightAnchor.absolute = (int)(frac * 200f);
                _backgroundBox.UpdateAnchors();
                yield return null;
            }
            _backgroundBox.alpha = 0f;
            _backgroundBox.leftAnchor.absolute = -200;
            _backgroundBox.rightAnchor.absolute = 200;
            _backgroundBox.UpdateAnchors();
        }

        this.gameObject.SetActive(false);
    }
}
