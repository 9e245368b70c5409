/*
 * A store item asset: the SKU identifier, a display sprite, a consumable or non-consumable type,
 * and a credit amount.
 */
using UnityEngine;

public class Purchase : ScriptableObject
{
	public string _identifier;
	public UIAtlas _atlas;
	public string _spriteName;

	public PurchaseType _type;
	public int _credits;

	public enum PurchaseType{
		Consumable,
		NonConsumable
	}
}
