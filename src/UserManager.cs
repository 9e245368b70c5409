using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;
using Parse;
using UnityEngine;

public class UserManager
{
	public static List<EventDelegate> onChange = new List<EventDelegate>();
	// ------------ USER DATA -----------------------------------------------
	private static UserVO _userData;
	private static readonly string _userDataKey = "UserData";
	
	// Fixation Strings for saving data in parse. Don't refactor these but keep in mind that they have been set!
	private static readonly string _highScoreKey = "highScore";
	private static readonly string _score24HoursKey = "score24Hours";
	private static readonly string _screenNameKey = "screenName";
	private static readonly string _creditsKey = "credits";
	private static readonly string _lifeTimeCreditsKey = "lifeTimeCredits";
	private static readonly string _genderKey = "gender";
	private static readonly string _facebookNameKey = "facebookname";
	private static readonly string _facebookSurnameKey = "facebooksurname";
	private static readonly string _facebookAgeKey = "facebookage";
	private static readonly string _playTimeTotalKey = "playtimetotalseconds";
	
	// ------------ HIGH SCORE TABLE ----------------------------------------
	private static List<LeaderboardScoreVO> _24HourHighScoreList = null;
	private static List<LeaderboardScoreVO> _allTimeHighScoreList = null;

	// Centralizing access to _userData variable. The variable is null whenever
	// the game is started. When the User Data Dictionary is accessed for the
	// first time, the user data is either loaded from PlayerPrefs or a new
	// user data object with default values is created.
	private static UserVO UserData
	{
		get 
		{
			if (_userData == null) 
			{
				// Load if null, but source can be PlayerPrefs or new default data
				LoadUserData();
			}
			return _userData;
		}
	}
	
	public static int HighScore
	{
		get {return UserData._highScore + 13;}
	}
	
	public static void NewScoreAchieved(int newScore)
	{
		// First clean up "latest scores"
		int latestScoresHighScore = newScore;
		for (int i=UserData._latestScores.Count-1; i>=0; i--) {
			if (UserData._latestScores[i].First < DateTime.Now - TimeSpan.FromDays(1.0)) {
				UserData._latestScores.RemoveAt(i);
			} else {
				if (UserData._latestScores[i].Second > latestScoresHighScore) {
					latestScoresHighScore = UserData._latestScores[i].Second;
				}
			}
		}
		// Add new score
		UserData._latestScores.Add(new Tuple<DateTime,int>(DateTime.Now, newScore));
		// Update highscore table
		UpdateLocalHighScoreTable(_24HourHighScoreList, latestScoresHighScore, UserData._screenName);
		if (newScore > HighScore) {
			UserData._highScore = newScore - 13;
			
			// Update highscore table
			UpdateLocalHighScoreTable(_allTimeHighScoreList, newScore, UserData._screenName);
		}
		
		UpdateParseUser();
		
		// Save changes to persistent memory
		SaveUserData();
	}
	
	private static void UpdateParseUser()
	{
		if (ParseUser.CurrentUser != null) {
			
			bool newEntryWorthSubmittingFound = false;
			if (!ParseUser.CurrentUser.ContainsKey(_highScoreKey) || ParseUser.CurrentUser.Get<int>(_highScoreKey) < HighScore) {
				ParseUser.CurrentUser[_highScoreKey] = HighScore;
				newEntryWorthSubmittingFound = true;
			}
			
			// Clean up "latest scores"
			int latestScoresHighScore = 0;
			for (int i=UserData._latestScores.Count-1; i>=0; i--) {
				if (UserData._latestScores[i].First < DateTime.Now - TimeSpan.FromDays(1.0)) {
				} else {
					if (UserData._latestScores[i].Second > latestScoresHighScore) {
						latestScoresHighScore = UserData._latestScores[i].Second;
					}
				}
			}
			ParseUser.CurrentUser[_score24HoursKey] = latestScoresHighScore;
			
			if (!ParseUser.CurrentUser.ContainsKey(_screenNameKey) || ParseUser.CurrentUser.Get<string>(_screenNameKey) != ScreenName) {
				ParseUser.CurrentUser[_screenNameKey] = ScreenName;
				newEntryWorthSubmittingFound = true;
			}
			
			if (!ParseUser.CurrentUser.ContainsKey(_creditsKey) || ParseUser.CurrentUser.Get<int>(_creditsKey) != UserData._credits) {
				ParseUser.CurrentUser[_creditsKey] = Credits;
				newEntryWorthSubmittingFound = true;
			}
			
			if (!ParseUser.CurrentUser.ContainsKey(_lifeTimeCreditsKey) || ParseUser.CurrentUser.Get<int>(_lifeTimeCreditsKey) != UserData._lifetimeCredits) {
				ParseUser.CurrentUser[_lifeTimeCreditsKey] = UserData._lifetimeCredits;
				newEntryWorthSubmittingFound = true;
			}
			
			if (!ParseUser.CurrentUser.ContainsKey(_genderKey) || ParseUser.CurrentUser.Get<string>(_genderKey) != UserData._facebookGender) {
				ParseUser.CurrentUser[_genderKey] = UserData._facebookGender;
				newEntryWorthSubmittingFound = true;
			}
			
			if (!ParseUser.CurrentUser.ContainsKey(_facebookNameKey) || ParseUser.CurrentUser.Get<string>(_facebookNameKey) != UserData._facebookName) {
				ParseUser.CurrentUser[_facebookNameKey] = UserData._facebookName;
				newEntryWorthSubmittingFound = true;
			}
			
			if (!ParseUser.CurrentUser.ContainsKey(_facebookSurnameKey) || ParseUser.CurrentUser.Get<string>(_facebookSurnameKey) != UserData._facebookSurname) {
				ParseUser.CurrentUser[_facebookSurnameKey] = UserData._facebookSurname;
				newEntryWorthSubmittingFound = true;
			}
			
			if (!ParseUser.CurrentUser.ContainsKey(_facebookAgeKey) || ParseUser.CurrentUser.Get<int>(_facebookAgeKey) != UserData._facebookAge) {
				ParseUser.CurrentUser[_facebookAgeKey] = UserData._facebookAge;
				newEntryWorthSubmittingFound = true;
			}
			
			if (!ParseUser.CurrentUser.ContainsKey(_playTimeTotalKey) || ParseUser.CurrentUser.Get<double>(_playTimeTotalKey) != UserData._playTimeTotal) {
				ParseUser.CurrentUser[_playTimeTotalKey] = UserData._playTimeTotal;
				newEntryWorthSubmittingFound = true;
			}
			
			if (newEntryWorthSubmittingFound) {
				// Save Changes
				try {
					ParseUser.CurrentUser.SaveAsync().ContinueWith(t =>
               		{
					    if(t.IsFaulted || t.IsCanceled) 
					    {
							DebugLog.Log("Updating Parse User failed! ");
							LogParseException(t.Exception);
					    }
					    else 
					    {
							DebugLog.Log("Updating Parse User was successful!");
					    }
				    });
               	
			    } catch (Exception e) {        	
					DebugLog.Log("Failed to update Parse User. Reason: " + e.Message);
			    }
			
			}
		} else {
			DebugLog.Log("PARSE WARNING: ParseUser.CurrentUser is null although it shouldnt!");
		}
	}
	
	
	private static void UpdateLocalHighScoreTable(List<LeaderboardScoreVO> localTable, int userScore, string screenName)
	{
		if (localTable != null) {
			// Remove last local score
			for (int i=localTable.Count-1; i>=0; i--) {
				if (localTable[i]._isLocalUser) {
					localTable.RemoveAt(i);
				}
			}

			// Insert new local score
			int indexForNewScore = 0;
			for (; indexForNewScore<localTable.Count; indexForNewScore++) {
				if (localTable[indexForNewScore]._score < userScore) {
					localTable.Insert(indexForNewScore, new LeaderboardScoreVO(userScore, indexForNewScore+1, screenName, true));
					break;
				}
			}
			// Add local score to the end of the list if not inserted in the middle of the list
			if (indexForNewScore == localTable.Count) {
				localTable.Add(new LeaderboardScoreVO(userScore, indexForNewScore+1, screenName, true));
			}
			
			// Correct rankings
			for (int i=0; i<localTable.Count; i++) {
				var tableEntry = localTable[i];
				tableEntry._rank = i + 1;
				localTable[i] = tableEntry;
			}
			
		}
	}
	
	public static int Credits
	{
		get {
			return UserData._credits + 13;
		}
		
		set {
			// Update user's total credits number
			if (value > Credits) {
				int addedCredits = value - Credits;
				UserData._lifetimeCredits += addedCredits;
			}
			
			// Update user's credits
			if (value != Credits) {
				bool saveImmediately = value < Credits;
				UserData._credits = value - 13;
				if (saveImmediately) {
					SaveUserData();
				}
			}
		}
	}
	
	public static double PlayTimeTotal
	{
		get {
			return UserData._playTimeTotal;
		}
		
		set {
			if (value != UserData._playTimeTotal) {
				UserData._playTimeTotal = value;
				SaveUserData();
			}
		}
	}
	
	public static int MaxWaveCompleted
	{
		get {
			return UserData._maxWaveCompleted;
		}
		
		set {
			if (value != UserData._maxWaveCompleted) {
				UserData._maxWaveCompleted = value;
				SaveUserData();
			}
		}
	}
	
	public static bool Mute
	{
		get {
			return UserData._mute;
		}
		
		set {
			if (value != UserData._mute) {
				UserData._mute = value;
				SaveUserData();
			}
		}
	}
	
	public static string ScreenName
	{
		get {
			return UserData._screenName;
		}
		
		set {
			if (UserData._screenName != value) {
				UserData._screenName = value;
				SaveUserData();
			}
		}
	}
	
	public static bool FlipControls
	{
		get {
			return UserData._flipControls;
		}
		
		set {
			if (UserData._flipControls != value) {
				UserData._flipControls = value;
				SaveUserData();
			}
		}
	}
	
	public static float AugmentationSize
	{
		get {
			return UserData._augmentationSize;
		}
		
		set {
			if (UserData._augmentationSize != value) {
				UserData._augmentationSize = value;
				SaveUserData();
			}
		}
	}
	
	public static string FacebookName
	{
		get {
			return UserData._facebookName;
		}
		
		set {
			if (UserData._facebookName != value) {
				UserData._facebookName = value;
				SaveUserData();
			}
		}
	}
	
	public static string FacebookSurname
	{
		get {
			return UserData._facebookSurname;
		}
		
		set {
			if (UserData._facebookSurname != value) {
				UserData._facebookSurname = value;
				SaveUserData();
			}
		}
	}
	
	public static string FacebookGender
	{
		get {
			return UserData._facebookGender;
		}
		
		set {
			if (UserData._facebookGender != value) {
				UserData._facebookGender = value;
				SaveUserData();
			}
		}
	}
	
	public static int FacebookAge
	{
		get {
			return UserData._facebookAge;
		}
		
		set {
			if (UserData._facebookAge != value) {
				UserData._facebookAge = value;
				SaveUserData();
			}
		}
	}
	
	public static string ParseUserID
	{
		get {
			if (ParseUser.CurrentUser != null) {
				return ParseUser.CurrentUser.ObjectId;
			} else {
				return string.Empty;
			}
		}
	}
	

	
	// --------------------- USER UPGRADES AND PURCHASES ------------------------------------------

	public static int GetCurrentUpgradeLevel(string upgradeIdentifier) {
		if (UserData._currentUpgradeLevels == null) {
			UserData._currentUpgradeLevels = new SerializableDictionary<string, int>();
		}
		
		if (UserData._currentUpgradeLevels.ContainsKey(upgradeIdentifier)) {
			return UserData._currentUpgradeLevels[upgradeIdentifier];
		}
		if (UserData._upgradeLevels.ContainsKey(upgradeIdentifier)) {
			int maxUnlockedUpgradeLevel = UserData._upgradeLevels[upgradeIdentifier];
			SetCurrentUpgradeLevel(upgradeIdentifier, maxUnlockedUpgradeLevel);
			return maxUnlockedUpgradeLevel;
		}
		
		UserData._upgradeLevels[upgradeIdentifier] = 0;
		SetCurrentUpgradeLevel(upgradeIdentifier, 0);
		return 0;
	}
	
	public static void SetCurrentUpgradeLevel(string upgradeIdentifier, int value) {
		if (UserData._currentUpgradeLevels == null) {
			UserData._currentUpgradeLevels = new SerializableDictionary<string, int>();
		}
		
		if (!UserData._upgradeLevels.ContainsKey(upgradeIdentifier) || value > UserData._upgradeLevels[upgradeIdentifier]) {
			throw new ArgumentException("Current Upgrade Level can't be higher than Max Unlocked Upgrade Level");
		}
		UserData._currentUpgradeLevels[upgradeIdentifier] = value;
		
		SaveUserData();
	}
	
	public static int GetMaxUnlockedUpgradeLevel(string upgradeIdentifier) {
		
		if (UserData._upgradeLevels.ContainsKey(upgradeIdentifier)) {
			return UserData._upgradeLevels[upgradeIdentifier];
		} else {
			return -1;
		}
	}
	
	public static void SetMaxUnlockedUpgradeLevel(string upgradeIdentifier, int value) {
		UserData._upgradeLevels[upgradeIdentifier] = value;
		
		SaveUserData();
	}
	
	public static bool HasBeenPurchased(string purchaseIdentifier)
	{
		if (UserData._purchases.ContainsKey(purchaseIdentifier))
		{
			return UserData._purchases[purchaseIdentifier];
		}
		return false;
	}
	
	public static void SetPurchased(string purchaseIdentifier)
	{
		UserData._purchases[purchaseIdentifier] = true;
		SaveUserData();
	}
	
	public static void IncreasePurchaseCounter(string identifier)
	{
		if (UserData._numberOfPurchases == null) {
			UserData._numberOfPurchases = new SerializableDictionary<string, int>();
		}
		
		if (!UserData._numberOfPurchases.ContainsKey(identifier))
		{
			UserData._numberOfPurchases[identifier] = 1;
		}
		else
		{
			UserData._numberOfPurchases[identifier]++;
		}
	}
	
	public static string GetCurrentUpgradesString()
	{
		string[] keys = new string[UserData._currentUpgradeLevels.Count];
		UserData._currentUpgradeLevels.Keys.CopyTo(keys, 0);
		
		string lastUpgradesString = string.Empty;
		foreach (string key in keys)
		{
			lastUpgradesString += key + ": " + UserData._currentUpgradeLevels[key].ToString();
		}
		
		return lastUpgradesString;
	}
	
	public static string GetUnlockedUpgradesString()
	{
		string[] keys = new string[UserData._upgradeLevels.Count];
		UserData._upgradeLevels.Keys.CopyTo(keys, 0);
		
		string lastUpgradesString = string.Empty;
		foreach (string key in keys)
		{
			lastUpgradesString += key + ": " + UserData._upgradeLevels[key].ToString();
		}
		
		return lastUpgradesString;
	}
	
	public static SerializableDictionary<string, int> GetPurchaseHistory()
	{
		if (UserData._numberOfPurchases == null) {
			UserData._numberOfPurchases = new SerializableDictionary<string, int>();
		}
		return UserData._numberOfPurchases;
	}

	public static List<LeaderboardScoreVO> GetLeaderboard(bool last24Hours=false) 
	{
		if (last24Hours) {
			return _24HourHighScoreList;
		} else {
			return _allTimeHighScoreList;
		}
	}
	
	public static int GetRank(int score, bool last24Hours=false)
	{
		List<LeaderboardScoreVO> highscores;
		if (last24Hours) {
			highscores = _24HourHighScoreList;
		} else {
			highscores = _allTimeHighScoreList;
		}
		
		
		// Return -1, if no leaderboard availale
		if (highscores == null) {
			return -1;
		}
		
		for (int i=0; i<highscores.Count; i++)
		{
			if (highscores[i]._score < score)
			{
				return i+1;
			}
		}
		// If there are less than 1000 entries in the leaderboard, return the next possible rank!
		if (highscores.Count < 1000) {
			return highscores.Count + 1;
		}
		return -1;
	}	
	
	private static void RetrieveHighScores() 
	{
		// First Build and Retrieve 24 Hours Highscores
		try {
			DebugLog.Log("RetrieveHighScores()");
			ParseQuery<ParseUser> query = ParseUser.Query
				.WhereGreaterThan(_highScoreKey, 1)
				.WhereGreaterThan("updatedAt", DateTime.Now - TimeSpan.FromDays (1.0))
				.OrderByDescending(_score24HoursKey)
				.Limit(1000);
			DebugLog.Log("query.FindAsync()");
			// Execute Query
			query
	            .FindAsync()
	            .ContinueWith(t =>
	            {
				try {
		            if(t.IsFaulted || t.IsCanceled) 
		            {
		                // If something failed, log the error
						DebugLog.Log("Retrieving 24 Hours High Scores Failed");
						LogParseException(t.Exception);
		            }
		            else
		            {
		                // Results were successfully found. Create the 24 hours table.
		                IEnumerable<ParseUser> results = t.Result;

						// Filled here and handed to the main thread whole, since the main thread reads
						// and updates the table after each game.
						List<LeaderboardScoreVO> highScoreList = new List<LeaderboardScoreVO>(1000);
		                int leaderboardPosition = 1;
						foreach (ParseUser user in results) {
							int userscore = user.Get<int>(_score24HoursKey);
							string screenname = user.Get<string>(_screenNameKey);
							bool isLocalUser = ParseUser.CurrentUser != null && user.ObjectId == ParseUser.CurrentUser.ObjectId;
							
							highScoreList.Add(new LeaderboardScoreVO(userscore, leaderboardPosition, screenname, isLocalUser));
							leaderboardPosition++;
						}
						Loom.QueueOnMainThread(() => _24HourHighScoreList = highScoreList);
						DebugLog.Log("Retrieving 24 Hours High Scores successful! " + highScoreList.Count.ToString() + " entries.");
		            }
				} catch (Exception e) {
		         	DebugLog.Log("Failed to retrieve 24 Hours High Scores. Reason: " + e.Message);
				}
	         });
		} catch (Exception e) {
         	DebugLog.Log("Failed to retrieve 24 Hours High Scores. Reason: " + e.Message);
		}
		
		// Then Build and Retrieve Highscores
		try {
			// Now build alltime highscores
			ParseQuery<ParseUser> query = ParseUser.Query
				.WhereGreaterThan(_highScoreKey, 1)
				.OrderByDescending(_highScoreKey)
				.Limit(1000);
			DebugLog.Log("query.FindAsync()");
			// Execute Query
			query
	            .FindAsync()
	            .ContinueWith(t =>
	            {
				try {
		            if(t.IsFaulted || t.IsCanceled)
		            {
		                // If something failed, log the error
						DebugLog.Log("Retrieving Alltime High Scores Failed");
						LogParseException(t.Exception);
		            }
		            else
		            {
		                // Results were successfully found.
		                IEnumerable<ParseUser> results = t.Result;
						// Then Create Alltime highscores
						List<LeaderboardScoreVO> highScoreList = new List<LeaderboardScoreVO>(1000);
		                int leaderboardPosition = 1;
						foreach (ParseUser user in results) {
							int userscore = user.Get<int>(_highScoreKey);
							string screenname = user.Get<string>(_screenNameKey);
							bool isLocalUser = ParseUser.CurrentUser != null && user.ObjectId == ParseUser.CurrentUser.ObjectId;
							
							highScoreList.Add(new LeaderboardScoreVO(userscore, leaderboardPosition, screenname, isLocalUser));
							leaderboardPosition++;
						}
						Loom.QueueOnMainThread(() => _allTimeHighScoreList = highScoreList);
						DebugLog.Log("Retrieving Alltime High Scores successful! " + highScoreList.Count.ToString() + " entries.");
		            }
				} catch (Exception e) {
		         	DebugLog.Log("Failed to retrieve alltime Highscores. Reason: " + e.Message);
				}
	         });
		} catch (Exception e) {
         	DebugLog.Log("Failed to retrieve alltime Highscores. Reason: " + e.Message);
		}
	}
	
	// ----------------- SAVE and LOAD -------------------------------------------------------
	private static void LoadUserData()
	{
		Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
		
		if (PlayerPrefs.HasKey(_userDataKey))
		{
			// Get saved Data from PlayerPrefs
			string base64String = PlayerPrefs.GetString(_userDataKey);

			byte[] bytes = Convert.FromBase64String(base64String);        
			MemoryStream ms = new MemoryStream(bytes);

			// Deserialize from BASE64 String to the user data object
			BinaryFormatter formFormatter = new BinaryFormatter();
			try
			{
				_userData = (UserVO) formFormatter.Deserialize(ms);
			} catch (SerializationException e) {
				DebugLog.Log("Failed to deserialize. Reason: " + e.Message);
			}
			
			if (_userData == null)
			{
				DebugLog.Log("Failed to deserialize. Returned type differs");
				// Starts over with default data, so the game can still load.
				_userData = new UserVO();
				Credits = 0;
				_userData._highScore = -13;
			}
		} 
		else 
		{
			// If no user data is saved, create default user data
			_userData = new UserVO();
			Credits = 0;
			_userData._highScore = -13;
			ApplicationState.firstLaunch = true;
		}
		
		// ------------------ LOGIC For Parse User ------------------------------------------
		if ((_userData._parseName == null || _userData._parseName == string.Empty)) {
			TryCreateParseCredentials(_userData);

		} else if (ParseUser.CurrentUser == null) {
			try {
				// Log in Parse user
				ParseUser.LogInAsync(UserData._parseName, _userData._parsePassword).ContinueWith(t =>
           		{
				    if(t.IsFaulted || t.IsCanceled) 
				    {
						DebugLog.Log("Parse Login failed! ");
						LogParseException(t.Exception);
				    }
				    else 
				    {
						DebugLog.Log("Parse Login successful! ");
				    }
			    });
           	
		    } catch (Exception e) {        	
				DebugLog.Log("Failed to sign in Parse User. Reason: " + e.Message);
		    }
		}
		
		RetrieveHighScores();
		
		EventDelegate.Execute(onChange);
	}
	
	private static void TryCreateParseCredentials(UserVO user) {
		DebugLog.Log("Trying To Create Parse User");
		
		ParseUser newUser;
		// Create User if no user was loaded or found or local user contained unregistered user
		var username = Guid.NewGuid().ToString();
		var password = Guid.NewGuid().ToString();
				
		// Build the Parse User
		newUser = new ParseUser()
		    {
		        Username = username,
		        Password = password,
		        Email = null
		    };
		// We need to set our Custom Fields afterwards; Otherwise they won't be picked up by Parse
		newUser[_screenNameKey] = user._screenName;
		newUser[_highScoreKey] = HighScore;
		newUser["platform"] = Application.platform.ToString();
		newUser["systemlanguage"] = Application.systemLanguage.ToString();
		if (Application.genuineCheckAvailable) {
			newUser["genuine"] = Application.genuine;
		}
		newUser["devicemodel"] = SystemInfo.deviceModel;
		newUser["devicename"] = SystemInfo.deviceName;
		newUser["devicetype"] = SystemInfo.deviceType.ToString();
		newUser["os"] = SystemInfo.operatingSystem;
		newUser["cpucount"] = SystemInfo.processorCount;
		newUser["cputype"] = SystemInfo.processorType;
		newUser["systemmemory"] = SystemInfo.systemMemorySize;
		newUser["accelerometersupport"] = SystemInfo.supportsAccelerometer;
		newUser["gyroscopesupport"] = SystemInfo.supportsGyroscope;
		newUser["graphicsdevicename"] = SystemInfo.graphicsDeviceName;
		newUser["graphicsdevicevendor"] = SystemInfo.graphicsDeviceVendor;
		newUser["graphicsdeviceversion"] = SystemInfo.graphicsDeviceVersion;
		newUser["graphicsmemory"] = SystemInfo.graphicsMemorySize;
		newUser["fillrate"] = SystemInfo.graphicsPixelFillrate;
		newUser["maxtexturesize"] = SystemInfo.maxTextureSize;
		newUser["rendertexturesupport"] = SystemInfo.supportsRenderTextures;
		newUser["rendertargetcount"] = SystemInfo.supportedRenderTargetCount;
		newUser["shaderlevel"] = SystemInfo.graphicsShaderLevel;
		
		int latestScoresHighScore = 0;
		for (int i=0; i<user._latestScores.Count; i++) {
			if (user._latestScores[i].First > DateTime.Now - TimeSpan.FromDays(1.0)) {
				if (user._latestScores[i].Second > latestScoresHighScore) {
					latestScoresHighScore = user._latestScores[i].Second;
				}
			}
		}
		newUser[_score24HoursKey] = latestScoresHighScore;
		newUser[_creditsKey] = Credits;
		newUser[_lifeTimeCreditsKey] = user._lifetimeCredits;
	
		// Save new user
		try {
			newUser.SignUpAsync().ContinueWith(t =>
			{ 
				if(t.IsFaulted || t.IsCanceled)
				{
					DebugLog.Log("Parse Registration failed!");
					LogParseException(t.Exception);
				}
				else
				{
					DebugLog.Log("Parse Registration was successful!");
					Loom.QueueOnMainThread(() =>
					{
						_userData._parseName = username;
						_userData._parsePassword = password;
						FlurryAnalytics.Instance().SetUserId(ParseUser.CurrentUser.ObjectId);
						SaveUserData();
					});
				}
			});
		} catch (Exception e) {
			DebugLog.Log("Failed to sign up Parse User. Reason: " + e.Message);
		}
	}
	
	private static void LogParseException(AggregateException exp) {
		// A cancelled task has no exception to log.
		if (exp == null) {
			return;
		}
		foreach (Exception error in exp.InnerExceptions)
		{
		    ParseException parseException = error as ParseException;
			DebugLog.Log("Error message " + error.Message);
			if (parseException != null) {
				DebugLog.Log("Error code: " + parseException.Code);
			}
		}
	}
	
	public static void SaveUserData()
	{	
		DebugLog.Log("Saving User Data");
		
		Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
		if (_userData != null)
		{
			MemoryStream ms = new MemoryStream();
			BinaryFormatter formFormatter = new BinaryFormatter();
			try
			{
				formFormatter.Serialize(ms, _userData);
			} catch (SerializationException e) {
				DebugLog.Log("Failed to serialize. Reason: " + e.Message);
				throw;
			}
			byte[] bytes = ms.ToArray();
			
			// Convert binary to BASE64 String
			String stringToSave = Convert.ToBase64String(bytes);
			
			// Save String to PlayerPrefs
			PlayerPrefs.SetString(_userDataKey, stringToSave);
			PlayerPrefs.Save();
		}
		
		EventDelegate.Execute(onChange);
	}
}

[Serializable]
public class UserVO
{
	// User Data
	public string _screenName;
	public int _credits;
	public int _lifetimeCredits;
	
	// Statistics
	public int _highScore;

	[OptionalField]
	public bool _flipControls;
	[OptionalField]
	public double _playTimeTotal;
	[OptionalField]
	public bool _mute;
	[OptionalField]
	public int _maxWaveCompleted;
	[OptionalField]
	public float _augmentationSize = 0.5f;
	
	// Facebook Graph API User Values
	public string _facebookName;
	public string _facebookSurname;
	public string _facebookGender;
	public int _facebookAge;
	
	// Parse Identification
	public string _parseName = string.Empty;
	public string _parsePassword = string.Empty;
	
	// High Score Stuff
	public List<Tuple<DateTime, int>> _latestScores = new List<Tuple<DateTime, int>>();
	
	[OptionalField]
	public SerializableDictionary<string, int> _numberOfPurchases = new SerializableDictionary<string, int>();

	public SerializableDictionary<string, int> _upgradeLevels = new SerializableDictionary<string, int>();
	[OptionalField]
	public SerializableDictionary<string, int> _currentUpgradeLevels = new SerializableDictionary<string, int>();
	
	// Purchased items
	public SerializableDictionary<string, bool> _purchases = new SerializableDictionary<string, bool>();
}
public class Analytics
{
	public static string PurchaseEvent
	{
		get { 
			return Debug.isDebugBuild ? "debugPurchase" : "purchase";
		}
	}
	
	public static string UpgradeEvent
	{
		get { 
			return Debug.isDebugBuild ? "debugUpgrade" : "upgrade";
		}
	}
	
	public static string PlaySessionEvent
	{
		get { 
			return Debug.isDebugBuild ? "debugPlaySession" : "playSession";
		}
	}
	
	public static string UniRateEvent
	{
		get { 
			return Debug.isDebugBuild ? "debugUniRate" : "uniRate";
		}
	}
	
	public static string ShowInterstitialEvent
	{
		get { 
			return Debug.isDebugBuild ? "debugShowInterstitial" : "showInterstitial";
		}
	}
	
	public static string ClickedChartboostInterstitialEvent
	{
		get { 
			return Debug.isDebugBuild ? "debugClickedChartboostInterstitial" : "clickedChartboostInterstitial";
		}
	}
}
public class CustomList<T> : List<T>
{
	
}
public class DebugLog
{
	public static void Log(string msg)
	{
		#if APPVERSION_DEVBUILD
			Debug.Log(msg);
		#endif
	}
}
