// Stand-in for the Flurry Analytics plug-in: each call is written to the log with its parameters.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FlurryAnalytics
{
    static FlurryAnalytics _instance;

    public static FlurryAnalytics Instance()
    {
        return _instance ?? (_instance = new FlurryAnalytics());
    }

    static string Params(Dictionary<string, string> p)
    {
        return p == null ? "{}" : "{" + string.Join(", ", p.Select(kv => kv.Key + "=" + kv.Value)) + "}";
    }

    /// <summary>
    /// Nothing reaches the Flurry service, and no timing is kept between LogTimedEvent and
    /// EndTimedEvent.
    /// </summary>
    public void LogEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
    {
        Debug.Log("Flurry: event " + eventName + (isTimed ? " (timed) " : " ") + Params(parameters));
    }

    public void LogTimedEvent(string eventName, Dictionary<string, string> parameters)
    {
        LogEvent(eventName, parameters, true);
    }

    public void EndTimedEvent(string eventName, Dictionary<string, string> parameters)
    {
        Debug.Log("Flurry: end timed event " + eventName + " " + Params(parameters));
    }

    public void SetUserId(string userId) { Debug.Log("Flurry: user id " + userId); }
    public void SetUserAge(int age) { Debug.Log("Flurry: user age " + age); }
    public void SetUserGender(bool female) { Debug.Log("Flurry: user gender " + (female ? "female" : "male")); }
}
