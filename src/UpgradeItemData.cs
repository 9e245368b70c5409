/*
 * A serializable display record for an upgrade: level, price, current and next level descriptions,
 * sprites, and an IAP identifier and price string for store-sold levels.
 */
using System;
using UnityEngine;

[Serializable]
public class UpgradeItemData {
	public string _identifier;
	
	public bool _isIAP;

	public string _iAPIdentifier;
	public string _iAPprice;
	
	public string _title;
	public int _level;
	public int _price;
	public string _currentLevelDescription;

	public bool _hasNext;
	public string _nextLevelDescription;
	
	public UIAtlas _atlas;
	public string _spriteName;

	public UIAtlas _iconAtlas;
	public string _iconName;
}
