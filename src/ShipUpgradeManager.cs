/*
 * Singleton that tracks ship upgrades by identifier, plus temporary power-ups on top of the user's
 * stored levels. Awake builds the dictionaries, so it must run before any registration.
 * RegisterUpgrade sets an upgrade to its stored level. PowerUpUpgrade raises that level by one,
 * adds power-up time and animates a floating label. Update counts those times down, lowers levels
 * again as they run out and drives the matching counter bars.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class ShipUpgradeManager : MonoBehaviour
{
	/// <summary>
	/// Seconds granted per stacked power-up level; Update divides the remaining time by this to get
	/// the number of levels still active.
	/// </summary>
	const float _powerUpTime = 15f;
	
	private static ShipUpgradeManager _instance;
	public static ShipUpgradeManager Instance
	{
		get { return _instance; }
	}
	
	// Grid of Upgrades with default values
	private	Dictionary< string, ShipUpgrade > _upgrades;
	private	Dictionary< string, float > _powerUpTimes;
	private Dictionary< string, UpgradeCounterViewMediator > _upgradeCounters;
	
	[SerializeField] private GameObject _upgradeLabelPrefab;
	[SerializeField] private UpgradeCounterViewMediator[] _upgradeCounterViewMediator;
	
	// Use this for initialization
	void Awake()
	{
		_instance = this;

		_upgrades = new Dictionary< string, ShipUpgrade >();
		_powerUpTimes = new Dictionary< string, float >();
		_upgradeCounters = new Dictionary< string, UpgradeCounterViewMediator >();

		if (_upgradeCounterViewMediator != null)
		{	
			foreach (UpgradeCounterViewMediator upgradeCounterViewMediator in _upgradeCounterViewMediator)
			{
				// Counters are keyed by their Upgrade's _identifier, which must equal the
				// ShipUpgrade.Identifier used in RegisterUpgrade for the lookups to match.
				_upgradeCounters[ upgradeCounterViewMediator.Upgrade._identifier ] = upgradeCounterViewMediator;
			}
		}
	}
	

	void Update()
	{
		if (_upgradeCounterViewMediator != null)
		{
			foreach (UpgradeCounterViewMediator counter in _upgradeCounterViewMediator)
			{
				// Every counter is first reset to 0, and the loop below then overwrites those
				// belonging to registered upgrades.
				counter.SetValue( 0 );
			}
		}
		
		
		// The keys are copied because the loop assigns into _powerUpTimes, which would otherwise
		// change the dictionary while its key collection is being enumerated.
		string[] upgradeNames = new string[_powerUpTimes.Count];
		_powerUpTimes.Keys.CopyTo(upgradeNames, 0);
		
		// Reduce time on all power-ups
		foreach (string upgradeName in upgradeNames)
		{
			_powerUpTimes[ upgradeName ] = Mathf.Max(0f, _powerUpTimes[ upgradeName ] - Time.deltaTime);
			
			float percentage = _powerUpTimes[ upgradeName ] / _powerUpTime;
			// Example: 20 s left gives 1.33, so 2 levels are still active; 5 s gives 1 level; only
			// exactly 0 s gives 0.
			int numberOfPowerUps = (int)percentage + 1;
			
			if (percentage == 0)
			{
				numberOfPowerUps = 0;
			}
			
			// Set power-up level again
			int originalLevel = UserManager.GetCurrentUpgradeLevel(upgradeName) + numberOfPowerUps;
			
			if ( _upgradeCounters != null && _upgradeCounters.ContainsKey( upgradeName ) )
			{
				_upgradeCounters[ upgradeName ].SetValue( _powerUpTimes[ upgradeName ] / _powerUpTime );	
			}

			
			// Levels only go down here; an upgrade already at or below its stored level plus its
			// active power-ups is left unchanged.
			if (_upgrades[upgradeName].Level > originalLevel)
			{
				// Performing a downgrade
				_upgrades[ upgradeName ].SetLevel(originalLevel);
			}
		}
	}
	
	// Register an upgrade in the manager
	public void RegisterUpgrade(ShipUpgrade upgrade)
	{
		if (_upgrades.ContainsKey(upgrade.Identifier))
		{
			// If you try to register the same upgrade twice, we assume you want to overwrite
			DebugLog.Log("Warning: upgrade '" + upgrade.Identifier + "' already registered. Registering again..");
		}
		_upgrades[ upgrade.Identifier ] = upgrade;
		_powerUpTimes[ upgrade.Identifier ] = 0;
		
		// Once any counter is configured, every registered identifier needs one, because the
		// indexer throws for a missing key.
		if (_upgradeCounters != null && _upgradeCounters.Count > 0)
		{
			_upgradeCounters[ upgrade.Identifier ].SetValue( 0 );
		}
		
		upgrade.SetLevel( UserManager.GetCurrentUpgradeLevel( upgrade.Identifier ) );
	}
	
	public void ReApplyAllUpgradeLevels ()
	{
		foreach(ShipUpgrade upgrade in _upgrades.Values)
		{
			upgrade.SetLevel( UserManager.GetCurrentUpgradeLevel( upgrade.Identifier ) );
		}
	}
	
	public void UnregisterAll()
	{
		_upgrades.Clear();
		_powerUpTimes.Clear();
	}
	
	public bool PowerUpUpgrade(UpgradePowerUp upgradePowerup, float timeToLive)
	{
		// play a fancy sound
		SoundManager.Instance.PlayOneShot(SoundManager.SoundEffect.LevelUp, 1.0f);

		var upgradeName = upgradePowerup.Identifier;
		if (! _upgrades.ContainsKey(upgradeName))
		{
			throw new ArgumentException("there is no upgrade named '" + upgradeName + "'", "upgradeName");
		}
		
		// Ship Upgrade
		var upgrade = _upgrades[ upgradeName ];
		
		bool result = upgrade.SetLevel(upgrade.Level + 1);

		if (result)
		{
			_powerUpTimes[ upgradeName ] += _powerUpTime;
		}
		else
		{
			// Correct power-up times when the power-up is maximal
			_powerUpTimes[ upgradeName ] = (upgrade.Level - UserManager.GetCurrentUpgradeLevel(upgradeName)) * _powerUpTime;	
		}
		
		// Create floating label
		GameObject label = NGUITools.AddChild(UIRoot.list[0].gameObject, _upgradeLabelPrefab);

		label.GetComponent<UILabel>().text = upgradePowerup.Title + "+1";
		label.GetComponent<UILabel>().color = upgradePowerup.Color;
		
		StartCoroutine(AnimateLabel(label, upgradePowerup.transform.position));
		
		return result;

	}
	
	IEnumerator AnimateLabel(GameObject label, Vector3 worldPos)
	{
		// Ignore Z!
		Vector3 viewPortPos = Camera.main.WorldToViewportPoint(worldPos);
		
		// Maps viewport 0..1 to -1..1, then scales y by half the UI root's active height and x by
		// that times the aspect ratio, giving root-local coordinates centred on the screen.
		float x = viewPortPos.x * 2 - 1;
		float y = viewPortPos.y * 2 - 1;
		
		float yMult = UIRoot.list[0].activeHeight * 0.5f;
		float xMult = yMult * ((float)Screen.width / Screen.height);
		
		x *= xMult;
		
		float time = 0;
		float animTime = 3f;
		
		while (time < animTime)
		{
			time += Time.deltaTime;
			
			float alpha = 1f - time / animTime;
			alpha = Mathf.Max(0, alpha);

			// Over 3 s the label rises by 0.4 of half the root height and fades from alpha 1 to 0,
			// after which it is destroyed.
			label.transform.localPosition = new Vector3(x, (y + time * 0.4f / animTime) * yMult, 0f);
			label.GetComponent<UIWidget>().alpha = alpha;


			yield return null;
		}
		
		// Now destroy the label
		
		Destroy(label);
				
	}
	
}
