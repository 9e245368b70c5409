/*
 * Runs the purchase window. On Start it wires the back and restore buttons, then either fills the
 * grid with purchase items or, when IAPManager has no inventory, shows the connection label. A
 * successful restore rebuilds the items. Each rebuild destroys the grid's children, then lets
 * PurchaseItemFactory create new ones after a short delay.
 */
using UnityEngine;
using System.Collections.Generic;

public class PurchaseWindowViewMediator : WindowViewMediatorBase 
{
	[SerializeField]
	private UIGrid _scrollGrid;

	[SerializeField]
	private UIButton _backButton;

	[SerializeField]
	private UIButton _restoreButton;

	[SerializeField]
	private UILabel _connectionLabel;


	/// <summary>
	/// Set in Awake, so the most recently awakened window is the one Instance returns.
	/// </summary>
	private static PurchaseWindowViewMediator _instance;
	public static PurchaseWindowViewMediator Instance { get { return _instance; } }

	
	protected override void Awake()
	{
		base.Awake();
		_instance = this;
	}
	
	
	protected void Start()
	{
		EventDelegate.Add(_backButton.onClick, BackButton_GotClicked);
		EventDelegate.Add(_restoreButton.onClick, RestoreButton_GotClicked);

		if (IAPManager.Instance.HasInventory())
		{
			this.AddPurchaseItems();
			_connectionLabel.gameObject.SetActive(false);
		}
		else
		{
			_connectionLabel.gameObject.SetActive(true);
		}
	}

	
	public void BackButton_GotClicked()
	{
		if (this.ButtonsBlocked())
		{
			return;
		}
		MenuManager.Instance.GoBack(true);
	}
	
	
	public void RestoreButton_GotClicked()
	{
		if (this.ButtonsBlocked())
		{
			return;
		}

		// The two strings name the RestoreSucceeded and RestoreFailed methods below, so they must
		// be renamed together.
		IAPManager.Instance.RestorePurchases(this.gameObject, "RestoreSucceeded", "RestoreFailed");
	}
	
	
	void RestoreFailed(string error)
	{
		MenuManager.Instance.ShowMessage("Could not restore purchases", 
		                                 "Restoring purchases failed: " + error, 
		                                 false, 
		                                 MenuManager.Instance.CloseMessage, 
		                                 "OK", 
		                                 null, 
		                                 "Cancel");
	}
	
	
	private void RestoreSucceeded()
	{
		this.AddPurchaseItems();
		AdManager.Instance.CheckAdPurchaseChange();
	}


	public void AddPurchaseItems()
	{
		List<GameObject> childs = new List<GameObject>();

		// Children are copied into a list first, so destroying them does not affect the loop over
		// childCount.
		for(int i = 0; i < _scrollGrid.transform.childCount; i++)
		{
			childs.Add(_scrollGrid.transform.GetChild(i).gameObject);
		}
		
		foreach (var child in childs)
		{
			// Destroy only takes effect at the end of the frame, so deactivating hides the old
			// items at once.
			child.SetActive(false);
			Destroy(child);
		}

		// Cancelling first means repeated calls within 0.05 s schedule a single rebuild, which
		// runs after the old children are gone.
		this.CancelInvoke("AddPurchaseItemsDelayed");
		this.Invoke("AddPurchaseItemsDelayed", 0.05f);
	}
	
	
	private void AddPurchaseItemsDelayed()
	{
		PurchaseItemFactory factory = this.gameObject.GetComponent<PurchaseItemFactory>();
		factory.CreatePurchaseItemsAndAddTo(_scrollGrid.gameObject, _scrollGrid.transform.parent.gameObject);
	}
}
