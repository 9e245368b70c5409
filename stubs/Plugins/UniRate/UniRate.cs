// Stand-in for the UniRate rating-prompt plug-in. Once per UniRate object (once a run: it is kept
// across scene loads) it asks ShouldUniRatePromptForRating on its first Update and shows the prompt
// itself unless a handler returns false. A shown prompt is answered on the next Update with the
// run's RunAnswer ("yes", "no" or "later"), raising the matching event.
using System;
using UnityEngine;

public class UniRate : MonoBehaviour
{
    public delegate bool ShouldUniRatePromptDelegate();

    public event ShouldUniRatePromptDelegate ShouldUniRatePromptForRating;
    public event Action OnUserAttemptToRate;
    public event Action OnUserDeclinedToRate;
    public event Action OnUserWantReminderToRate;

    /// <summary>Run setting: the player's answer to a shown prompt: "yes", "no" or "later".</summary>
    public static string RunAnswer = "later";

    static UniRate _instance;
    bool _asked;
    bool _prompting;

    public static UniRate Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("UniRate");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<UniRate>();
            }
            return _instance;
        }
    }

    public void ShowPrompt()
    {
        Debug.Log("UniRate: prompt shown: Rate this app? (Rate it now / No, thanks / Remind me later)");
        _prompting = true;
    }

    void Update()
    {
        if (_prompting)
        {
            _prompting = false;
            string answer = (RunAnswer ?? "later").ToLowerInvariant();
            Debug.Log("UniRate: answer " + answer);
            Action handler = answer == "yes" ? OnUserAttemptToRate : answer == "no" ? OnUserDeclinedToRate : OnUserWantReminderToRate;
            if (handler != null) handler();
            return;
        }
        if (_asked) return;
        _asked = true;
        bool show = true;
        if (ShouldUniRatePromptForRating != null)
            foreach (ShouldUniRatePromptDelegate d in ShouldUniRatePromptForRating.GetInvocationList())
                show &= d();
        Debug.Log("UniRate: rating is due; prompt now: " + show);
        if (show) ShowPrompt();
    }
}
