// Stand-in for the Facebook Unity SDK (FB, FBResult in the global namespace; HttpMethod and the
// delegates in Facebook). Answers come at once from the run's settings in Facebook.FBRun: login
// (unless Cancel), the app-request dialog (the friends the run picks) and the "me" Graph call (the
// run's account). Each call is logged.
using System.Collections.Generic;
using System.Linq;
using Facebook;
using SimpleJSON;
using UnityEngine;

namespace Facebook
{
    public enum HttpMethod { GET, POST, DELETE }
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate(FBResult result);

    /// <summary>Run settings: what the player does in the Facebook dialogs and who they are.</summary>
    public static class FBRun
    {
        public static bool Cancel;
        public static bool LoggedIn;
        public static List<string> Friends = new List<string>();
        public static string UserId = "100000000000001";
        public static string Birthday, Gender, FirstName, LastName;
    }
}

public class FBResult
{
    public FBResult(string text, string error = null) { Text = text; Error = error; }
    public string Text { get; private set; }
    public string Error { get; private set; }
}

public sealed class FB
{
    static int _requests;
    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get { return FBRun.LoggedIn; } }
    public static string UserId { get { return IsLoggedIn ? FBRun.UserId : ""; } }

    static void Answer(FacebookDelegate callback, FBResult result)
    {
        Debug.Log("Facebook: answer " + (result.Error != null ? "error " + result.Error : result.Text));
        if (callback != null) callback(result);
    }

    /// <summary>
    /// onHideUnity and authResponse are ignored and the callback runs at once. The real SDK calls
    /// onHideUnity when the game is hidden or shown.
    /// </summary>
    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        Debug.Log("Facebook: Init");
        IsInitialized = true;
        if (onInitComplete != null) onInitComplete();
    }

    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        Debug.Log("Facebook: Login scope '" + scope + "'" + (FBRun.Cancel ? " (cancelled)" : ""));
        FBRun.LoggedIn = IsLoggedIn || !FBRun.Cancel;
        var answer = new JSONClass();
        answer["is_logged_in"] = new JSONData(IsLoggedIn);
        if (IsLoggedIn) answer["user_id"] = FBRun.UserId;
        Answer(callback, new FBResult(answer.ToString()));
    }

    public static void AppRequest(string message, string[] to = null, string filters = "", string[] excludeIds = null,
        int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
    {
        Debug.Log("Facebook: AppRequest '" + title + "': " + message);
        IEnumerable<string> picked = to ?? (IEnumerable<string>)FBRun.Friends;
        if (excludeIds != null) picked = picked.Except(excludeIds);
        if (maxRecipients != null) picked = picked.Take(maxRecipients.Value);
        string[] ids = FBRun.Cancel ? new string[0] : picked.ToArray();
        if (ids.Length == 0)
        {
            Answer(callback, new FBResult(null, "User cancelled the request dialog"));
            return;
        }
        var answer = new JSONClass();
        answer["request"] = (++_requests).ToString();
        var toNode = new JSONArray();
        foreach (string id in ids) toNode.Add(null, id);
        answer["to"] = toNode;
        Answer(callback, new FBResult(answer.ToString()));
    }

    /// <summary>
    /// Only the "me" path is answered, formData is ignored and the method makes no difference. The
    /// real Graph API serves other paths and carries out POST and DELETE.
    /// </summary>
    public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
    {
        Debug.Log("Facebook: API " + method + " " + query);
        string[] parts = query.Split('?');
        if (!IsLoggedIn || parts[0].Trim('/') != "me")
        {
            Answer(callback, new FBResult(null, IsLoggedIn ? "Unsupported request: " + parts[0] : "Not logged in"));
            return;
        }
        var account = new Dictionary<string, string> {
            { "birthday", FBRun.Birthday }, { "gender", FBRun.Gender },
            { "first_name", FBRun.FirstName }, { "last_name", FBRun.LastName } };
        string fields = parts.Length > 1 ? parts[1].Split('&').FirstOrDefault(p => p.StartsWith("fields=")) : null;
        var answer = new JSONClass();
        answer["id"] = FBRun.UserId;
        foreach (string f in fields == null ? new[] { "first_name", "last_name" } : fields.Substring(7).Split(','))
            if (account.ContainsKey(f) && account[f] != null) answer[f] = account[f];
        Answer(callback, new FBResult(answer.ToString()));
    }
}
