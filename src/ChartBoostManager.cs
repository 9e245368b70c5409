/*
 * Drives Chartboost for the single "Default" interstitial location. It keeps an ad cached, shows
 * it on request, and runs waiting callbacks once the ad flow ends. ShowAd adds the caller's
 * callback to onCallBack. CallBack runs and clears the whole list, so each callback fires once: on
 * dismiss, on a load failure, or at once when nothing is cached. Caching is requested in Init (on
 * Start and on resume), after each dismiss, and after a failure with a 10 second delay, for at
 * most 30 tries. A successful cache or show resets the retry count. Awake publishes the singleton
 * and keeps it across scenes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Chartboost;

public class ChartBoostManager : MonoBehaviour
{
    // EventDelegates added to this list are called when the Chartboost calls back with an error or with an impression filled.
    List<EventDelegate> onCallBack = new List<EventDelegate>();

    /// <summary>
    /// Counts retry requests scheduled since the last successful cache or show; it stops at
    /// _maxCachingRetries.
    /// </summary>
    private int _cachingRetries;
    private int _maxCachingRetries = 30;

    #region Static variables
    private static ChartBoostManager _instance;
    #endregion

    #region Properties
    /// <summary>
    /// Returns the ChartBoostManager singleton.
    /// </summary>
    public static ChartBoostManager Instance
    {
        get { return _instance; }
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Calls Chartboost showInterstitial if there a is an add cached.
    /// </summary>
    public bool ShowAd(EventDelegate.Callback callback)
    {
        DebugLog.Log("ShowAd called. CBBinding.hasCachedInterstitial(\"Default\") is " + CBBinding.hasCachedInterstitial("Default").ToString());

        if (callback != null)
        {
            EventDelegate.Add(onCallBack, callback);
        }
        if (!CBBinding.hasCachedInterstitial("Default"))
        {
            DebugLog.Log("No ad is cached");
            // A fresh request restarts the retry budget.
            _cachingRetries = 0;
            CacheInterstitial();
            // Runs waiting callbacks now so the game continues without an ad; false tells
            // AdManager the request was not filled.
            CallBack();
            return false;
        }
        DebugLog.Log("calling CBBinding.showInterstitial(\"Default\");");
        CBBinding.showInterstitial("Default");
        return true;
    }
    #endregion

    #region UnityExtensions
    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        _instance = this;
    }

    // Use this for initialization
    void Start()
    {
        Init();
    }

    // Update is called once per frame
    public void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (CBBinding.onBackPressed())
            {
                // If an ad is showing, close it and return. Do not close your app
                return;
            }
        }
    }

    /// <summary>
    /// Pauses Chartboost when going to background and re-initializes it when returning to the game.
    /// </summary>
    /// <param name="pause">Pause.</param>
    void OnApplicationPause(bool pause)
    {
        // Passes the pause state to Chartboost. On resume, Init runs again, which also asks for a
        // new cache.
        CBBinding.pause(pause);
        if (pause)
        {
            Debug.Log("backgrounding app");
        }
        else
        {
            Debug.Log("resume from background");
            Init();
        }
    }
    #endregion

    #region private methods
    private void Init()
    {
        CBBinding.init("YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE");
        CacheInterstitial();
    }


    private void CacheInterstitial()
    {
        // Skips the request when an ad is already cached.
        if (!CBBinding.hasCachedInterstitial("Default"))
        {
            CBBinding.cacheInterstitial("Default");
        }
    }

    void OnEnable()
    {
        CBManager.didFailToLoadInterstitialEvent += DidFailToLoadInterstitialEvent;
        CBManager.didDismissInterstitialEvent += DidDismissInterstitialEvent;
        CBManager.didCacheInterstitialEvent += DidCacheInterstitialEvent;
        CBManager.didShowInterstitialEvent += DidShowInterstitialEvent;
        CBManager.didClickInterstitialEvent += DidClickInterstitialEvent;
    }


    void OnDisable()
    {
        CBManager.didFailToLoadInterstitialEvent -= DidFailToLoadInterstitialEvent;
        CBManager.didDismissInterstitialEvent -= DidDismissInterstitialEvent;
        CBManager.didCacheInterstitialEvent -= DidCacheInterstitialEvent;
        CBManager.didShowInterstitialEvent -= DidShowInterstitialEvent;
        CBManager.didClickInterstitialEvent -= DidClickInterstitialEvent;
    }
    #endregion

    #region event handlers
    private void DidFailToLoadInterstitialEvent(string msg, CBManager.CBImpressionError error)
    {
        Debug.Log("DidFailToLoadInterstitialEvent: " + msg + " error: " + error.ToString());

        // Example: after 30 failures in a row, no further retries are scheduled until a cache or
        // show event, or a no-cache ShowAd, resets the count. Invoke calls CacheInterstitial by
        // name, so renaming that method breaks the retry.
        if (_cachingRetries < _maxCachingRetries)
        {
            Invoke("CacheInterstitial", 10);
            _cachingRetries++;
        }

        // A failure also releases any waiting callbacks.
        CallBack();
    }

    private void DidDismissInterstitialEvent(string msg)
    {
        Debug.Log("DidCloseInterstitialEvent: " + msg);
        // After a dismiss the next ad is requested straight away, with no cached-ad check.
        CBBinding.cacheInterstitial("Default");
        CallBack();
    }

    private void DidCacheInterstitialEvent(string msg)
    {
        _cachingRetries = 0;
        Debug.Log("DidCacheInterstitialEvent: " + msg);
    }

    private void DidShowInterstitialEvent(string msg)
    {
        _cachingRetries = 0;
        Debug.Log("DidShowInterstitialEvent: " + msg);
    }

    private void DidClickInterstitialEvent(string msg)
    {
        // Records interstitial clicks with system language and the Facebook age and gender from
        // UserManager.
        Dictionary<string, string> logInfo = new Dictionary<string, string>{
                {"systemLanguage", Application.systemLanguage.ToString()},
                {"age", UserManager.FacebookAge.ToString()},
                {"gender", UserManager.FacebookGender.ToString()}
            };

        FlurryAnalytics.Instance().LogEvent(Analytics.ClickedChartboostInterstitialEvent, logInfo, false);
    }
    #endregion

    private void CallBack()
    {
        EventDelegate.Execute(this.onCallBack);
        onCallBack.Clear();
    }
}
