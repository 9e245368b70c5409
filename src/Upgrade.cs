/*
 * An upgrade asset with display sprites, a colour and per-level data. IAPManager sells
 * real-currency levels under their IAP identifier and, when restoring, uses a level's position in
 * the list rather than its _level value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Upgrade : ScriptableObject {

	public string _identifier;
	
	public string _title;
	
	public UIAtlas _atlas;
	public string _spriteName;

	public UIAtlas _iconAtlas;
	public string _iconName;
	
	public List<UpgradeVO> _upgradeLevels;
	
	public Color _color;

}

[Serializable]
public class UpgradeVO{
	public int _level;
	public int _price;
	public bool _realCurrency;
	public string _iapIdentifier;
	public string _description;
}
