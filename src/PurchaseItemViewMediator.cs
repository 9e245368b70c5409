/*
 * Shows one purchasable item and runs its buy flow. Assigning PurchaseItemData fills the labels
 * and icon at once, and Start fills them again and wires the button. A click either reports an
 * existing purchase or asks IAPManager to buy, which answers through PurchaseSuccess or
 * PurchaseFailure. Success flags non-consumables, adds credits, saves and asks the purchase window
 * to add its items again.
 */
using UnityEngine;

public class PurchaseItemViewMediator : ViewMediatorBase
{	
	[SerializeField] private UILabel _titelLabel;
	[SerializeField] private UILabel _priceLabel;
	[SerializeField] private UILabel _descriptionLabel;
	[SerializeField] private UISprite _icon;
	[SerializeField] private UIButton _purchaseButton;
	
	private PurchaseItemData _purchaseItemData;
	
	//----------------------------------
	//  PurchaseItemData
	//----------------------------------
	public PurchaseItemData PurchaseItemData
	{
		get
		{
			return _purchaseItemData;
		}
		set
		{
			_purchaseItemData = value;
			PopulateView(_purchaseItemData);
		}
	}
	
	/// <summary>
	/// PopulateView reads the data without a null check, so whenever any label or the icon is set,
	/// the data must be assigned before Start runs.
	/// </summary>
	void Start()
	{
		PopulateView(_purchaseItemData);
		EventDelegate.Add(_purchaseButton.onClick, PurchaseButton_GotClicked);
	}
	
	public void PurchaseButton_GotClicked()
	{
		if(ButtonsBlocked())
			return;
		
		bool alreadyBought = UserManager.HasBeenPurchased(_purchaseItemData._identifier);
		if(alreadyBought)
			MenuManager.Instance.ShowMessage("Purchase Failed", "You already purchased this", false, MenuManager.Instance.CloseMessage, "OK");
		else
			IAPManager.Instance.MakePurchase(_purchaseItemData._identifier, gameObject, "PurchaseSuccess", "PurchaseFailure");
	}
	
	public void PurchaseSuccess()
	{
		MenuManager.Instance.ShowMessage(_purchaseItemData._title + " Purchased", "Thanks pal! With your purchase you are supporting the further development of this game!", false, MenuManager.Instance.CloseMessage, "OK");
		// Only non-consumables are flagged, which makes the factory leave them out later; credits
		// are added for every type.
		if(_purchaseItemData._type == Purchase.PurchaseType.NonConsumable)
		{
			UserManager.SetPurchased(_purchaseItemData._identifier);
		}
		UserManager.Credits += _purchaseItemData._credits;
		UserManager.SaveUserData();
		// Runs after the flag is set and saved, so the factory's HasBeenPurchased check already
		// sees this purchase.
		PurchaseWindowViewMediator.Instance.AddPurchaseItems();
		AdManager.Instance.CheckAdPurchaseChange();
	}
	
	public void PurchaseFailure(string message)
	{
		// A null or empty message shows no dialog at all.
		if(message != null && message != string.Empty)
		MenuManager.Instance.ShowMessage("Purchase Failed", message, false, MenuManager.Instance.CloseMessage, "OK");
	}
	
	//----------------------------------
	//  METHODS
	//----------------------------------
	
	private void PopulateView(PurchaseItemData purchaseItemData)
	{
		if(_titelLabel)
			_titelLabel.text = purchaseItemData._title;
			
		if(_priceLabel)
			_priceLabel.text = purchaseItemData._price;
			
		if(_descriptionLabel)
			_descriptionLabel.text = purchaseItemData._description;
			
		if(_icon)
		{
			_icon.atlas = purchaseItemData._atlas;
			_icon.spriteName = purchaseItemData._spriteName;
		}
	}
}
