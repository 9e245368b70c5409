/*
 * Bootstraps the main-menu scene: Start shows the main menu, sets the shadow distance, switches to
 * menu music only when another track is playing, shows the ad banner and starts an update check.
 * Update maps Escape to MenuManager's back handling. The update coroutine downloads a JSON file
 * and compares its currentVersion with the bundle version. If the remote version is newer, it
 * shows a message whose OK callback opens the okURL stored in _updateURL.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class MainMenuStart : MonoBehaviour
{
	
	// Use this for initialization
	void Start ()
	{
		MenuManager.Instance.ShowMainMenu();
		
		QualitySettings.shadowDistance = 1;
		
		if (SoundManager.Instance.PlayingTrack != SoundManager.MusicTrack.MenuMusic)
		{
			SoundManager.Instance.PlayTrack(SoundManager.MusicTrack.MenuMusic);
		}
		
		AdManager.Instance.BannerVisible = true;
		
		StartCoroutine( CheckForUpdates() );
	}
	
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape, which Unity also reports for the Android back key, goes to HandleBackButton
			// first, and GoBack is the fallback when that returns false.
			if (!MenuManager.Instance.HandleBackButton())
			{
				MenuManager.Instance.GoBack(true);
			}
		}
	}

	/// <summary>
	/// Written by CheckForUpdates once the JSON parses, and read by OnUpdate; stays null before
	/// that.
	/// </summary>
	string _updateURL = null;
	IEnumerator CheckForUpdates()
	{
		string url = "https://www.solrizo.com/augmentedasteroidsfiles/upgrade_android.txt";
		
		WWW www = new WWW( url );
		yield return www;

		DebugLog.Log("updateinfo: " + www.text);

		if (www.text != null && www.text != string.Empty)
		{
			try
			{
				// Parse the file with SimpleJSON:
				var N = JSON.Parse( www.text );

				DebugLog.Log("extracting info from JSON...");
					
				string newVersion = (string) N["currentVersion"];
				string message = (string) N["message"];
				string title = (string) N["title"];
				bool canCancel = N["canCancel"].AsBool;
				string okText = (string) N["okText"];
				string cancelText = (string) N["cancelText"];
				
				_updateURL = (string) N["okURL"];
					 			
				string currentVersion = new TrackedBundleVersion().current.ToString();
				DebugLog.Log("current version is: " + currentVersion);
				
				bool upgrade = false;
				
				char[] delimiter = {'.', '-', '-'};
					
				string[] newVersionNumbers = newVersion.Split(delimiter);
				string[] currentVersionNumbers = currentVersion.Split(delimiter);
				
				DebugLog.Log("comparing versions...");
					
				// Compares the parts from the left, and the first part that differs decides. A
				// missing or non-numeric part throws inside its try block and counts as 0.
				// Example: new 1.3 against current 1.2.9 sets upgrade at the second part, while
				// 1.2 against 1.2.0 ends equal, so no upgrade.
				for (int i = 0; i < Mathf.Max( newVersionNumbers.Length, currentVersionNumbers.Length ); i++)
				{
					if (currentVersionNumbers.Length >= i + 1)
					{
						DebugLog.Log("curVal: " + currentVersionNumbers[i]);
					}

					int curVal;

					try
					{
						curVal = int.Parse( currentVersionNumbers[ i ] );
					}
					catch (Exception e)
					{
						DebugLog.Log(e.Message);
						curVal = 0;
					}
					
					if (newVersionNumbers.Length >= i + 1)
					{
						DebugLog.Log("newVal: " + newVersionNumbers[i]);
					}																		
					int newVal;

					try
					{
						newVal = int.Parse(newVersionNumbers[i]);
					}
					catch (Exception e)
					{
						DebugLog.Log(e.Message);
						newVal = 0;
					}
						
					if (newVal > curVal)
					{
						// Upgrade
						upgrade = true;
						break;
					}
					
					if (newVal < curVal)
					{
						// don't upgrade
						break;
					}
				}
					
					
				if (upgrade)
				{
					MenuManager.Instance.ShowMessage(title, message, canCancel, OnUpdate, okText, MenuManager.Instance.CloseMessage, cancelText);
						
				}
			}
			catch (Exception e)
			{
				DebugLog.Log(e.Message);
			}
		}
	}
	
	void OnUpdate()
	{
		DebugLog.Log("opening Update URL: " + _updateURL);
		
		Application.OpenURL(_updateURL);
	}
}
