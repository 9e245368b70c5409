/*
 * Decides what a request for an interstitial turns into: a UniRate rating prompt, nothing when the
 * no-ads purchase is owned, or a Chartboost ad followed by an analytics event. The caller's
 * callback is run at once, handed to ChartBoostManager, or parked in _callback until a rating
 * choice or AdDidClose runs and clears it. UniRate readiness arrives through the
 * ShouldUniRatePromptForRating handler, which only sets _uniRateReady and returns false, so the
 * prompt is shown from ShowInterstitialAd instead. Awake publishes the singleton, and OnEnable and
 * OnDisable add and remove the same four UniRate handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// This manager is responsible for controlling GUI for chartboost and unirate.
public class AdManager : MonoBehaviour {
    // Delegates and Events
    public event System.Action<bool> bannerAdVisibilityDidChange;

    #region Inspector variables
    [SerializeField]
    Purchase _noAdsPurchase;
    #endregion

    #region Private variables
    private bool _bannerWasVisibleLastFrame = false;
    private EventDelegate.Callback _callback;
    private bool _uniRateReady = false;
    private bool _shouldBannerBeVisible;
    #endregion

    #region Properties
    public bool ShowUniRateNextTime
    {
        get;
        set;
    }

    public int CurrentBannerHeight
    {
        get
        {
            return 0;
        }
    }

    public bool BannerVisible
    {
        get { return false; }
        set { _shouldBannerBeVisible = value; }
    }

    /// <summary>
    /// Returns the AdManager singleton.
    /// </summary>
    public static AdManager Instance
    {
        get { return _instance; }
    }
    #endregion

    #region Static variables
    private static AdManager _instance;
    #endregion

    #region Public methods
    public void ShowInterstitialAd(EventDelegate.Callback callback)
    {
		// The rating prompt wins over ads only when UniRate has reported readiness and a caller
		// has set ShowUniRateNextTime. Both flags are cleared, so the next request falls through
		// to the ads. The callback is stored rather than run because it must wait for the user's
		// rating choice.
		if (_uniRateReady && ShowUniRateNextTime)
		{
			this._callback = callback;

			UniRate.Instance.ShowPrompt();
			_uniRateReady = false;
			ShowUniRateNextTime = false;
		}
		else if (UserManager.HasBeenPurchased(_noAdsPurchase._identifier))
		{
			DebugLog.Log("NoAds has been purchased, skipping chartboost ads.");
			// In this branch the callback runs synchronously, before ShowInterstitialAd returns.
			callback();
		}
		else
		{
			bool adWasFilled = false;
			string filledNetwork = string.Empty;
			
			// ShowAd registers the callback with ChartBoostManager. When no ad is cached, ShowAd
			// has already run the callback and returns false, so the caller is never left waiting.
			if (ChartBoostManager.Instance.ShowAd(callback))
			{
				adWasFilled = true;
				filledNetwork = "chartboost";
			}
			
			// Example: with no cached ad, "filled" is logged as "False" and adNetwork stays empty;
			// with an ad shown, they are "True" and "chartboost".
			Dictionary<string, string> logInfo = new Dictionary<string, string>{
				{"filled", adWasFilled.ToString()},
				{"adNetwork", filledNetwork},
				{"systemLanguage", Application.systemLanguage.ToString()},
				{"appVersion", new TrackedBundleVersion().current.ToString()},
				{"isGenuine", Application.genuineCheckAvailable ? Application.genuine.ToString() : "unavailable"}
			};
			FlurryAnalytics.Instance().LogEvent(Analytics.ShowInterstitialEvent, logInfo, false);
		}
    }
	
	/// <summary>
	/// Called from outside, when IAP state has changed.
	/// </summary>
	public void CheckAdPurchaseChange()
	{
		
		// Only hides the banner; the setter just records the wish in _shouldBannerBeVisible.
		if (UserManager.HasBeenPurchased(_noAdsPurchase._identifier))
		{
			BannerVisible = false;
		}
	}
    #endregion

    #region Event Handlers
    /// <summary>
    /// The argument is ignored. The pending callback is run once and then cleared, so repeated
    /// close messages do nothing.
    /// </summary>
    public void AdDidClose(string dummyMessage)
    {
        if (_callback != null)
        {
            _callback();
            _callback = null;
        }


    }
    #endregion

    #region UnityExtension
    // Awake is called when the script instance is being loaded.
    private void Awake()
    {
        // Survives scene loads; the most recent Awake becomes the instance.
        DontDestroyOnLoad(this.gameObject);
        _instance = this;
    }
	
	#region UniRate
	//Message Handles need to be registered so that UniRate knows what to do
	//based on what the user wants.
	void OnEnable()
	{
		UniRate.Instance.ShouldUniRatePromptForRating += ShouldUniRatePromptForRatingDelegate;
		UniRate.Instance.OnUserAttemptToRate += UniRateOkClickedDelegate;
		UniRate.Instance.OnUserDeclinedToRate += UniRateNoClickedDelegate;
		UniRate.Instance.OnUserWantReminderToRate += UniRateRemindMeClickedDelegate;
	}
	
	void OnDisable()
	{
		UniRate.Instance.ShouldUniRatePromptForRating -= ShouldUniRatePromptForRatingDelegate;
		UniRate.Instance.OnUserAttemptToRate -= UniRateOkClickedDelegate;
		UniRate.Instance.OnUserDeclinedToRate -= UniRateNoClickedDelegate;
		UniRate.Instance.OnUserWantReminderToRate -= UniRateRemindMeClickedDelegate;
	}
	
	bool ShouldUniRatePromptForRatingDelegate()
	{
		_uniRateReady = true;
		return false;
	}
	
	/// <summary>
	/// Each of the three rating choices logs which button was picked, then releases the callback
	/// parked by ShowInterstitialAd, at most once.
	/// </summary>
	void UniRateOkClickedDelegate()
	{
		LogUniRateResult("Yes");
		if (_callback != null)
		{
			_callback();
			_callback = null;
		}
	}
	
	void UniRateNoClickedDelegate()
	{
		LogUniRateResult("No");
		if (_callback != null)
		{
			_callback();
			_callback = null;
		}
	}
	
	void UniRateRemindMeClickedDelegate()
	{
		LogUniRateResult("RemindMe");
		if (_callback != null)
		{
			_callback();
			_callback = null;
		}
	}
	
	void LogUniRateResult(string choice)
	{
		// Sends the choice together with user id, total play time, credits, app version and
		// genuine status; "unavailable" is sent when the genuine check can't run.
		Dictionary<string, string> logInfo = new Dictionary<string, string>{
			{"userChoice", choice},
			{"userID", UserManager.ParseUserID},
			{"totalInGamePlayTime", UserManager.PlayTimeTotal.ToString()},
			{"currentCredits", UserManager.Credits.ToString()},
			{"appVersion", new TrackedBundleVersion().current.ToString()},
			{"isGenuine", Application.genuineCheckAvailable ? Application.genuine.ToString() : "unavailable"}
		};
		FlurryAnalytics.Instance().LogEvent(Analytics.UniRateEvent, logInfo, false);
	}
	#endregion
	
	#endregion
}
