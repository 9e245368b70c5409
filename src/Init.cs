/*
 * Startup scene: plays the menu music, picks a quality level from the screen height, and starts
 * Facebook, Loom and Parse app-open tracking. A Facebook or Parse exception is only logged, so
 * startup goes on. It then chooses the start screen and loads MainMenu asynchronously.
 */
using UnityEngine;
using Parse;

public class Init : MonoBehaviour
{
    private float _startTime;

    void Awake()
    {
        _startTime = Time.time;
        
    }

    void Start()
    {
        SoundManager.Instance.PlayTrack(SoundManager.MusicTrack.MenuMusic, 1f, 0f, true);
        int levelToSet = 0;
        // Example: height 640 gives level 2; height 600 gives level 1, since it is not above 600;
        // height 480 gives level 0.
        if(Screen.height > 600)
        {
            // HD
            levelToSet = 2;
        }
        else if(Screen.height > 480)
        {
            // Retina
            levelToSet = 1;
        }
        else
        {
            // Medium quality
            levelToSet = 0;
        }
        DebugLog.Log("Setting Quality Level to " + levelToSet);
        QualitySettings.SetQualityLevel(levelToSet);
        try
        {
            FB.Init(OnFacebookInit);
        }
        catch (System.Exception e)
        {
            DebugLog.Log("Failed to initialize facebook: " + e.Message);
        }

        Loom.Initialize();
        
        try
        {
            ParseAnalytics.TrackAppOpenedAsync();
        }
        catch (System.Exception e)
        {
            DebugLog.Log("Failed to start Parse analytics app open tracking: " + e.Message);
        }

        // Set before the asynchronous load begins.
        MenuManager.NextWindowToNavigateTo = MenuManager.WindowType.StartScreenWindow;
        Application.LoadLevelAsync("MainMenu");
    }

    void OnFacebookInit()
    {
    }
}
