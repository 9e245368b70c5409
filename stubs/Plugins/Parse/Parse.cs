// Stand-in for the Parse Unity SDK, backed by a file store that plays the game server: one JSON file
// per class (<ParseClient.StorePath>/<Class>.json, objectId -> fields), shared by every run naming the
// same folder. Work is done at once, under a lock; tasks come back completed or faulted with a
// ParseException. With no StorePath the server is unreachable (ConnectionFailed).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Parse
{
    public static class ParseClient
    {
        /// <summary>Run setting: the store folder (the "server"); null = unreachable.</summary>
        public static string StorePath;
    }

    public class ParseException : Exception
    {
        public enum ErrorCode
        {
            OtherCause = -1, InternalServerError = 1, ConnectionFailed = 100, ObjectNotFound = 101,
            InvalidQuery = 102, UsernameMissing = 200, PasswordMissing = 201, UsernameTaken = 202
        }

        public ParseException(ErrorCode code, string message, Exception cause = null) : base(message, cause) { Code = code; }
        public ErrorCode Code { get; private set; }
    }

    internal static class ParseStore
    {
        static readonly object Gate = new object();
        static readonly System.Random Rng = new System.Random();
        const string Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        internal static Task<T> Async<T>(Func<T> work)
        {
            try
            {
                if (ParseClient.StorePath == null)
                    throw new ParseException(ParseException.ErrorCode.ConnectionFailed, "The Parse server could not be reached.");
                lock (Gate) return Task.FromResult(work());
            }
            catch (ParseException e) { return Task.FromException<T>(e); }
            catch (Exception e) { return Task.FromException<T>(new ParseException(ParseException.ErrorCode.OtherCause, e.Message, e)); }
        }

        static string FileOf(string cls) { return Path.Combine(ParseClient.StorePath, cls + ".json"); }

        internal static Dictionary<string, Dictionary<string, object>> Load(string cls)
        {
            var all = new Dictionary<string, Dictionary<string, object>>();
            if (!File.Exists(FileOf(cls))) return all;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FileOf(cls))))
                foreach (JsonProperty obj in doc.RootElement.EnumerateObject())
                    all[obj.Name] = obj.Value.EnumerateObject().ToDictionary(p => p.Name, p => Decode(p.Value));
            return all;
        }

        internal static void Write(string cls, Dictionary<string, Dictionary<string, object>> all)
        {
            Directory.CreateDirectory(ParseClient.StorePath);
            var encoded = all.ToDictionary(o => o.Key, o => o.Value.ToDictionary(p => p.Key, p => Encode(p.Value)));
            string tmp = FileOf(cls) + "." + Guid.NewGuid().ToString("N") + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(encoded, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(tmp, FileOf(cls), true);
        }

        internal static string NewId(Dictionary<string, Dictionary<string, object>> all)
        {
            string id;
            do id = new string(Enumerable.Range(0, 10).Select(_ => Chars[Rng.Next(Chars.Length)]).ToArray());
            while (all.ContainsKey(id));
            return id;
        }

        static object Encode(object v)
        {
            if (v is DateTime)
                return new Dictionary<string, object> { { "__type", "Date" }, { "iso", ((DateTime)v).ToUniversalTime().ToString("o") } };
            return v;
        }

        static object Decode(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Number: long l; return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
                case JsonValueKind.Array: return e.EnumerateArray().Select(Decode).ToList();
                case JsonValueKind.Object:
                    JsonElement t;
                    if (e.TryGetProperty("__type", out t) && t.GetString() == "Date")
                        return DateTime.Parse(e.GetProperty("iso").GetString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                    return e.EnumerateObject().ToDictionary(p => p.Name, p => Decode(p.Value));
                default: return null;
            }
        }

        /// <summary>Orders numbers, dates and strings; null when the two cannot be compared.</summary>
        internal static int? Compare(object a, object b)
        {
            if (a is DateTime && b is DateTime) return ((DateTime)a).ToUniversalTime().CompareTo(((DateTime)b).ToUniversalTime());
            if (a is string && b is string) return string.CompareOrdinal((string)a, (string)b);
            if (IsNumber(a) && IsNumber(b))
                return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
            return null;
        }

        static bool IsNumber(object o) { return o is int || o is long || o is float || o is double || o is short || o is byte || o is decimal; }
    }

    public class ParseObject
    {
        internal readonly Dictionary<string, object> Data = new Dictionary<string, object>();

        public ParseObject(string className) { ClassName = className; }

        public string ClassName { get; private set; }
        public string ObjectId { get; internal set; }
        public DateTime? CreatedAt { get; internal set; }
        public DateTime? UpdatedAt { get; internal set; }

        public object this[string key]
        {
            get
            {
                object v;
                if (!Data.TryGetValue(key, out v)) throw new KeyNotFoundException("Key " + key + " not found on " + ClassName);
                return v;
            }
            set { Data[key] = value; }
        }

        public bool ContainsKey(string key) { return Data.ContainsKey(key); }

        public T Get<T>(string key)
        {
            object v = this[key];
            if (v is T) return (T)v;
            return (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
        }

        public Task SaveAsync() { return ParseStore.Async(() => { Save(null); return true; }); }

        /// <summary>Writes this object's fields to the store (creating it when new); call under the store lock.</summary>
        internal void Save(string password)
        {
            var all = ParseStore.Load(ClassName);
            Dictionary<string, object> rec;
            if (ObjectId == null)
            {
                ObjectId = ParseStore.NewId(all);
                CreatedAt = DateTime.UtcNow;
                all[ObjectId] = rec = new Dictionary<string, object> { { "createdAt", CreatedAt.Value } };
            }
            else if (!all.TryGetValue(ObjectId, out rec))
                throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Object " + ObjectId + " not found.");
            foreach (KeyValuePair<string, object> kv in Data) rec[kv.Key] = kv.Value;
            if (password != null) rec["password"] = password;
            UpdatedAt = DateTime.UtcNow;
            rec["updatedAt"] = UpdatedAt.Value;
            ParseStore.Write(ClassName, all);
        }

        internal static ParseObject FromRecord(string cls, string id, Dictionary<string, object> rec)
        {
            ParseObject o = cls == "_User" ? new ParseUser() : new ParseObject(cls);
            o.ObjectId = id;
            foreach (KeyValuePair<string, object> kv in rec)
            {
                if (kv.Key == "createdAt") o.CreatedAt = (DateTime)kv.Value;
                else if (kv.Key == "updatedAt") o.UpdatedAt = (DateTime)kv.Value;
                else if (kv.Key != "password") o.Data[kv.Key] = kv.Value;
            }
            return o;
        }

        /// <summary>A field as queries see it, including objectId, createdAt and updatedAt.</summary>
        internal bool TryGetField(string key, out object value)
        {
            value = key == "objectId" ? ObjectId : key == "createdAt" ? (object)CreatedAt : key == "updatedAt" ? (object)UpdatedAt : null;
            return value != null || Data.TryGetValue(key, out value);
        }
    }

    public class ParseUser : ParseObject
    {
        string _password;

        public ParseUser() : base("_User") { }

        /// <summary>
        /// Held only in memory, so a restart begins logged out. The real SDK keeps the current user
        /// on the device between runs.
        /// </summary>
        public static ParseUser CurrentUser { get; private set; }
        public static ParseQuery<ParseUser> Query { get { return new ParseQuery<ParseUser>("_User"); } }

        public string Username
        {
            get { object v; return Data.TryGetValue("username", out v) ? v as string : null; }
            set { Data["username"] = value; }
        }
        public string Password { set { _password = value; } }
        /// <summary>
        /// Sign-up here never checks that the email is unused, while the Parse server rejects an
        /// email address that is already taken.
        /// </summary>
        public string Email
        {
            get { object v; return Data.TryGetValue("email", out v) ? v as string : null; }
            set { Data["email"] = value; }
        }

        public Task SignUpAsync()
        {
            return ParseStore.Async(() =>
            {
                if (string.IsNullOrEmpty(Username)) throw new ParseException(ParseException.ErrorCode.UsernameMissing, "Cannot sign up user with an empty name.");
                if (string.IsNullOrEmpty(_password)) throw new ParseException(ParseException.ErrorCode.PasswordMissing, "Cannot sign up user with an empty password.");
                if (ObjectId != null) throw new ParseException(ParseException.ErrorCode.OtherCause, "Cannot sign up a user that already exists.");
                if (ParseStore.Load("_User").Values.Any(r => Equals(r.GetValueOrDefault("username"), Username)))
                    throw new ParseException(ParseException.ErrorCode.UsernameTaken, "username " + Username + " already taken");
                Save(_password);
                CurrentUser = this;
                return true;
            });
        }

        public static Task<ParseUser> LogInAsync(string username, string password)
        {
            return ParseStore.Async(() =>
            {
                foreach (KeyValuePair<string, Dictionary<string, object>> r in ParseStore.Load("_User"))
                    if (Equals(r.Value.GetValueOrDefault("username"), username) && Equals(r.Value.GetValueOrDefault("password"), password))
                        return CurrentUser = (ParseUser)FromRecord("_User", r.Key, r.Value);
                throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "invalid login parameters");
            });
        }

        public static void LogOut() { CurrentUser = null; }
    }

    /// <summary>An immutable query: each constraint gives a new query.</summary>
    public class ParseQuery<T> where T : ParseObject
    {
        readonly string _className;
        List<Func<ParseObject, bool>> _where = new List<Func<ParseObject, bool>>();
        string _descending;
        int _limit = 100;

        internal ParseQuery(string className) { _className = className; }

        ParseQuery<T> With(Action<ParseQuery<T>> change)
        {
            var q = (ParseQuery<T>)MemberwiseClone();
            q._where = new List<Func<ParseObject, bool>>(_where);
            change(q);
            return q;
        }

        public ParseQuery<T> WhereGreaterThan(string key, object value)
        {
            return With(q => q._where.Add(o => { object v; return o.TryGetField(key, out v) && ParseStore.Compare(v, value) > 0; }));
        }

        public ParseQuery<T> OrderByDescending(string key) { return With(q => q._descending = key); }

        public ParseQuery<T> Limit(int count) { return With(q => q._limit = count); }

        public Task<IEnumerable<T>> FindAsync()
        {
            return ParseStore.Async(() =>
            {
                List<ParseObject> found = ParseStore.Load(_className)
                    .Select(r => ParseObject.FromRecord(_className, r.Key, r.Value))
                    .Where(o => _where.All(w => w(o))).OrderBy(o => o.CreatedAt).ToList();
                if (_descending != null)
                    found = found.OrderByDescending(o => o, Comparer<ParseObject>.Create((a, b) =>
                    {
                        object va, vb;
                        bool ha = a.TryGetField(_descending, out va), hb = b.TryGetField(_descending, out vb);
                        return ha && hb ? ParseStore.Compare(va, vb) ?? 0 : ha.CompareTo(hb);
                    })).ToList();
                return (IEnumerable<T>)found.Take(_limit).Cast<T>().ToList();
            });
        }
    }

    public static class ParseAnalytics
    {
        /// <summary>Records an app open in the store (a line in AppOpened.log).</summary>
        public static Task TrackAppOpenedAsync()
        {
            // The count in the log line includes opens recorded by any run sharing the folder.
            // Nothing reaches Parse Analytics.
            return ParseStore.Async(() =>
            {
                Directory.CreateDirectory(ParseClient.StorePath);
                string file = Path.Combine(ParseClient.StorePath, "AppOpened.log");
                File.AppendAllText(file, DateTime.UtcNow.ToString("o") + "\n");
                Debug.Log("Parse: app open recorded (" + File.ReadAllLines(file).Length + " in the store)");
                return true;
            });
        }
    }
}
