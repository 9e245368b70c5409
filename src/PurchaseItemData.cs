/*
 * A display record that GetPurchaseItemData fills from a Purchase asset plus the store's title,
 * description and price.
 */
using UnityEngine;

public class PurchaseItemData {
	public string _identifier;
	public string _title;
	public string _description;
	public UIAtlas _atlas;
	public string _spriteName;
	public string _price;
	public Purchase.PurchaseType _type;
	public int _credits;

}
