/*
 * Builds one NGUI row per configured upgrade. For each, it combines the user's current and highest
 * unlocked level from UserManager with the upgrade's level table into an UpgradeItemData handed to
 * the row's UpgradeItemViewMediator. The static Instance is set in Awake, so it is null until an
 * Awake has run and then refers to the most recently awakened factory. Rows are stretched
 * horizontally against the scroll view, and the grid and its parent scroll view are repositioned
 * after all rows are added.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This is a singleton class. This makes it possible to access the factory from anywhere
/// without having to fetch a reference to it.
/// </summary>
public class UpgradeItemFactory : MonoBehaviour{
	[SerializeField] private List<Upgrade> _upgrades;
	[SerializeField] private GameObject _upgradeItemPrefab;
	
	private static UpgradeItemFactory _instance;

	public List<Upgrade> Upgrades
	{
		get
		{
			return _upgrades;
		}
	}
	
	public static UpgradeItemFactory Instance
	{
		get
		{
			return _instance;
		}
	}
	
	void Awake()
	{
		_instance = this;
	}
	
	public List<GameObject> CreateUpgradeItemsAndAddTo(GameObject grid, GameObject scrollView)
	{
		grid.GetComponent<UIGrid>().Reposition();
		grid.gameObject.transform.parent.GetComponent<UIScrollView>().ResetPosition();
		grid.gameObject.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars(true);
		
		List<GameObject> createdUpgradeItems = new List<GameObject>();
		
		int i = 0;
		// Create Upgradeitems
		foreach(Upgrade upgrade in _upgrades)
		{
			// The counter rises before the level check, so an upgrade skipped for a bad level
			// still uses up a number in the row names.
			i++;
			int currentLevel = UserManager.GetCurrentUpgradeLevel(upgrade._identifier);
			// Buying raises the max unlocked level, so the next level and its price follow that
			// level, not the chosen current one.
			int maxLevel = UserManager.GetMaxUnlockedUpgradeLevel(upgrade._identifier);
			// Levels are zero-based, so with three levels a current level above 2 is logged and
			// the upgrade gets no row.
			if(currentLevel > upgrade._upgradeLevels.Count -1)
			{
				Debug.LogError("userLevel for upgrade " + upgrade._identifier + " larger than number of levels");
				continue;
			}
			
			// Create VO
			UpgradeItemData upgradeItemData = new UpgradeItemData();
			upgradeItemData._identifier = upgrade._identifier;
			upgradeItemData._title = upgrade._title;
			upgradeItemData._atlas = upgrade._atlas;
			upgradeItemData._spriteName = upgrade._spriteName;
			upgradeItemData._iconAtlas = upgrade._iconAtlas;
			upgradeItemData._iconName = upgrade._iconName;
			upgradeItemData._level = currentLevel;
			upgradeItemData._currentLevelDescription = upgrade._upgradeLevels[currentLevel]._description;
			// With three levels and a max unlocked level of 1, _hasNext is true and the price and
			// next description come from level 2. At max level 2, the price stays 0 and the
			// description stays "-".
			upgradeItemData._hasNext = upgrade._upgradeLevels.Count > maxLevel + 1;
			upgradeItemData._price = 0;
			upgradeItemData._nextLevelDescription = "-";
			if(upgradeItemData._hasNext)
			{
				upgradeItemData._price = upgrade._upgradeLevels[maxLevel + 1]._price;
				upgradeItemData._nextLevelDescription = upgrade._upgradeLevels[maxLevel + 1]._description;
				// The IAP flag, identifier and price string are set only when a next level exists;
				// otherwise they keep their defaults.
				upgradeItemData._isIAP = upgrade._upgradeLevels[maxLevel + 1]._realCurrency;
				upgradeItemData._iAPIdentifier = upgrade._upgradeLevels[maxLevel + 1]._iapIdentifier;
				upgradeItemData._iAPprice = IAPManager.Instance.GetPriceString(upgradeItemData._iAPIdentifier);
			}

			// Create UpgradeItem
			GameObject ui = NGUITools.AddChild(grid, _upgradeItemPrefab);
			UIWidget uWidget = ui.GetComponent<UIWidget>();
			// The height is saved because SetAnchor ties every edge to the scroll view. Releasing
			// top and bottom and restoring the height leaves only the sides stretching, and
			// OnUpdate re-evaluates the anchors every frame.
			int height = uWidget.height;
			uWidget.SetAnchor(scrollView.transform);
			uWidget.topAnchor.target = null;
			uWidget.bottomAnchor.target = null;
			uWidget.height = height;
			
			uWidget.leftAnchor.target = scrollView.transform;
			uWidget.rightAnchor.target = scrollView.transform;
			
			uWidget.leftAnchor.relative = 0.0f;
			uWidget.leftAnchor.absolute = 30;
			
			uWidget.rightAnchor.relative = 1.0f;
			uWidget.rightAnchor.absolute = -140;
			
			uWidget.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
			uWidget.UpdateAnchors();
			
			ui.name = i.ToString("0000") + "_" + upgrade._identifier + "UpgradeItem";
			ui.GetComponent<UpgradeItemViewMediator>().UpgradeItem = upgradeItemData;
			
			createdUpgradeItems.Add(ui);
		}
		
		grid.GetComponent<UIGrid>().Reposition();
		grid.gameObject.transform.parent.GetComponent<UIScrollView>().ResetPosition();
		grid.gameObject.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars(true);
		
		return createdUpgradeItems;
	}
}
