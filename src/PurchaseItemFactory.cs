/*
 * Builds one NGUI row per configured purchase the user does not already own, filling each with
 * data from IAPManager and handing it to the row's PurchaseItemViewMediator. A purchase with no
 * data from IAPManager is logged and gets no row. Rows are parented to the grid and stretched
 * horizontally against the scroll view. After all rows are added, the grid is repositioned and its
 * parent scroll view is reset.
 */
using UnityEngine;
using System.Collections.Generic;

public class PurchaseItemFactory : MonoBehaviour {
	[SerializeField] private Purchase[] _purchases;
	[SerializeField] private GameObject _purchaseItemPrefab;
	
	public List<GameObject> CreatePurchaseItemsAndAddTo(GameObject grid, GameObject scrollView)
	{
		List<GameObject> createdPurchaseItems = new List<GameObject>();
		
		int i = 0;
		// Create Purchaseitems
		foreach(Purchase purchase in _purchases)
		{
			// The counter rises before the skip checks, so skipped purchases still use up a number
			// and row names can have gaps, e.g. 0001 then 0003.
			i++;
			
			// Only show nonconsumables once
			bool alreadyBought = UserManager.HasBeenPurchased(purchase._identifier);
			if(alreadyBought)
				continue;
			
			
			PurchaseItemData purchaseItemData = IAPManager.Instance.GetPurchaseItemData(purchase);
			if(purchaseItemData == null)
			{
				DebugLog.Log("Could not retrieve purchaseItemData for purchase " + purchase._identifier);
				continue;
			}
			
			GameObject pi = NGUITools.AddChild(grid, _purchaseItemPrefab);
			UIWidget pWidget = pi.GetComponent<UIWidget>();
			// The prefab height is saved because SetAnchor ties every edge to the scroll view. Top
			// and bottom are then released and the height restored, so only the left and right
			// edges stretch, inset 30 and 140 units.
			int height = pWidget.height;
			pWidget.SetAnchor(scrollView.transform);
			pWidget.topAnchor.target = null;
			pWidget.bottomAnchor.target = null;
			pWidget.height = height;
			
			pWidget.leftAnchor.target = scrollView.transform;
			pWidget.leftAnchor.relative = 0.0f;
			pWidget.leftAnchor.absolute = 30;
			
			pWidget.rightAnchor.target = scrollView.transform;
			pWidget.rightAnchor.relative = 1.0f;
			pWidget.rightAnchor.absolute = -140;
			
			pWidget.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
			pWidget.UpdateAnchors();
			
			pi.name = i.ToString("0000") + "_" + purchase._identifier + "PurchaseItem";
			pi.GetComponent<PurchaseItemViewMediator>().PurchaseItemData = purchaseItemData;
			
			createdPurchaseItems.Add(pi);
		}

		
		grid.GetComponent<UIGrid>().Reposition();
		grid.gameObject.transform.parent.GetComponent<UIScrollView>().ResetPosition();
		grid.gameObject.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars(true);
		
		return createdPurchaseItems;
	}
}
