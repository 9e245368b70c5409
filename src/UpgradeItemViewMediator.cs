using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One upgrade entry in the upgrade window; buttons act on the UserManager levels stored under the
/// entry's _identifier.
/// </summary>
public class UpgradeItemViewMediator : ViewMediatorBase {

	[SerializeField] private UILabel _titelLabel;

	[SerializeField] private UILabel _priceCounter;
	[SerializeField] private UISprite _priceBackground;

	[SerializeField] private UILabel _currentLevelTitle;
	[SerializeField] private UILabel _nextLevelTitle;

	[SerializeField] private UILabel _currentLevelDescription;
	[SerializeField] private UILabel _nextLevelDescription;

	[SerializeField] private UISprite _upgradeSprite;
	[SerializeField] private UISprite _upgradeIcon;

	[SerializeField] private UIButton _upgradeButton;

	[SerializeField] private UIButton _plusButton;
	[SerializeField] private UIButton _minusButton;

	private UpgradeItemData _upgradeItem;
	public UpgradeItemData UpgradeItem {
		get {
			return _upgradeItem;
				}
		// Setting the item redraws the view at once; Start redraws again, so the view is filled
		// whichever comes first.
		set {
			_upgradeItem		= value;
			PopulateView(_upgradeItem);
		}
	}

	#region MonoBehaviour Message
	private void Start() {
		// set up the upgradeItem
		PopulateView(_upgradeItem);

		// set UI button actions
		EventDelegate.Add(_upgradeButton.onClick, UpgradeButton_GotClicked);
		EventDelegate.Add(_plusButton.onClick,    PlusButton_GotClicked);
		EventDelegate.Add(_minusButton.onClick,   MinusButton_GotClicked);
	}
	#endregion

	#region UIButtons
	public void UpgradeButton_GotClicked() {
		if (ButtonsBlocked()) return;

		// Read before the branch so the affordability check and the confirmation text use the same
		// price.
		int priceInt = _upgradeItem._price;

		// check if the item is paid for with IAP
		if (_upgradeItem._isIAP) {
			// The IAP manager reports back by message name: "Upgrade" on success,
			// "PurchaseFailure" on failure, so renaming either method breaks the purchase flow.
			IAPManager.Instance.MakePurchase(_upgradeItem._iAPIdentifier, gameObject, "Upgrade", "PurchaseFailure");
		} else {
			// check if we have enough credits
			if (priceInt > UserManager.Credits) {
				// No credits change here; they are only deducted once the player confirms and
				// Upgrade runs.
				MenuManager.Instance.ShowMessage(	"Not Enough Credits", "You don't have enough credits for this upgrade, would you like to get some more?",
				                                 	true,	GetMoreCreditsClicked,			"Sure Thing",
				                                 			MenuManager.Instance.CloseMessage,	"No Thanks");
			} else {
				MenuManager.Instance.ShowMessage(	"Upgrade", "This upgrade costs "+priceInt.ToString()+" credits, would you like to continue?",
				                                 	true,	Upgrade,	"Sure Thing",
				                                 			MenuManager.Instance.CloseMessage,	"No Thanks");
			}
		}

	}

	public void PlusButton_GotClicked() {
		if (ButtonsBlocked()) return;

		string tempIdentifier = _upgradeItem._identifier;

		// make sure the current upgrade is not higher than max unlocked
		if (UserManager.GetMaxUnlockedUpgradeLevel(tempIdentifier) > UserManager.GetCurrentUpgradeLevel(tempIdentifier)) {
			int newLevel = UserManager.GetCurrentUpgradeLevel(tempIdentifier)+1;

			// upgrade the data
			UserManager.SetCurrentUpgradeLevel(tempIdentifier, newLevel);
			_upgradeItem._level = newLevel;
			if (ShipUpgradeManager.Instance != null) {
				ShipUpgradeManager.Instance.ReApplyAllUpgradeLevels();
			}

			// update the UpgradeItem
			var upgrades = UpgradeItemFactory.Instance.Upgrades;
			foreach (var curUpgrade in upgrades) {
				if (curUpgrade._identifier == _upgradeItem._identifier) {
					// _upgradeLevels is indexed by level number, so level 0 is the first entry; a
					// level outside the list throws.
					_upgradeItem._currentLevelDescription = curUpgrade._upgradeLevels[newLevel]._description;
					break;
				}
			}

			// re-populate everything with new current / max level
			PopulateView(_upgradeItem);
		}
	}

	public void MinusButton_GotClicked() {
		if (ButtonsBlocked()) return;


		string tempIdentifier = _upgradeItem._identifier;
		// make sure the current upgrade is not higher than 0
		if (UserManager.GetCurrentUpgradeLevel(tempIdentifier) > 0) {
			int newLevel = UserManager.GetCurrentUpgradeLevel(tempIdentifier)-1;

			// upgrade the data
			UserManager.SetCurrentUpgradeLevel(tempIdentifier, newLevel);
			_upgradeItem._level = newLevel;

			// update the UpgradeItem
			var upgrades = UpgradeItemFactory.Instance.Upgrades;
			foreach (var curUpgrade in upgrades) {
				if (curUpgrade._identifier == _upgradeItem._identifier) {
					_upgradeItem._currentLevelDescription = curUpgrade._upgradeLevels[newLevel]._description;
					break;
				}
			}

			// re-populate everything with new current / max level
			PopulateView(_upgradeItem);
		}
	}
	#endregion

	#region MessageCallbacks
	private void GetMoreCreditsClicked() {
		MenuManager.Instance.CloseMessage();
		MenuManager.Instance.GoToWindow(MenuManager.WindowType.PurchaseWindow, true);
	}
	#endregion

	#region IAP
	public void PurchaseFailure(string message) {
		string purchaseDescription = "Unknown Reason";
		// A null or empty message falls back to "Unknown Reason" so the dialog never shows a blank
		// text.
		if (message != null && message != string.Empty) {
			purchaseDescription = message;
		}
		MenuManager.Instance.ShowMessage(	"Purchase Failed",
		                                 	purchaseDescription,
		                                 	false,
		                                 	   MenuManager.Instance.CloseMessage,	"OK",
		                                 	null,										"Cancel");
	}
	#endregion

	#region Upgrade

	public void Upgrade() {

		#region Analytics
		// Analytics
		var upgradeInfo = new Dictionary<string, string>() {
			{ "upgrade", _upgradeItem._identifier },
			{ "totalInGamePlayTime", UserManager.PlayTimeTotal.ToString() },
			{ "currentCredits",      UserManager.Credits.ToString() },
			{ "unlockedUpgrades",    UserManager.GetUnlockedUpgradesString() },
			{ "appVersion",			 new TrackedBundleVersion().current.ToString() }
		};

		// Logged before the max-level check, so an attempt on a maxed item is still recorded, with
		// credits as they stood before the deduction.
		FlurryAnalytics.Instance().LogEvent(Analytics.UpgradeEvent, upgradeInfo, false);
		#endregion

		MenuManager.Instance.CloseMessage();

		// Check if we have a next level
		if(!_upgradeItem._hasNext){
			// The button is hidden when there is no next level, so reaching here means the data
			// and the view disagree.
			throw new Exception("Trying to upgrade "+_upgradeItem._title+" which is already at max");
		}

		// advance to the next max level and also the current level
		UserManager.SetMaxUnlockedUpgradeLevel(_upgradeItem._identifier, UserManager.GetMaxUnlockedUpgradeLevel(_upgradeItem._identifier)+1);
		// Current level jumps to the new max, e.g. max 2 and current 1 become max 3 and current 3.
		UserManager.SetCurrentUpgradeLevel(_upgradeItem._identifier, UserManager.GetMaxUnlockedUpgradeLevel(_upgradeItem._identifier));

		// subtract credits
		if (!_upgradeItem._isIAP) {
			// IAP purchases were paid in the store, so only credit purchases reduce credits.
			UserManager.Credits -= _upgradeItem._price;
		}

		// **Apply upgrades to ship**
		if (ShipUpgradeManager.Instance != null) {
			// The ship manager may not exist on this screen; upgrades are then only stored.
			ShipUpgradeManager.Instance.ReApplyAllUpgradeLevels();
		}

		// re-instantiate the tower upgrade items
		UpgradeWindowViewMediator.Instance.AddUpgradeItems();
	}
	#endregion

	private void PopulateView(UpgradeItemData upgradeItemData) {

		// title
		if (_titelLabel) _titelLabel.text = upgradeItemData._title;

		// price
		if (_priceBackground) _priceBackground.color = (UpgradeItem._isIAP || upgradeItemData._price <= UserManager.Credits) ? Color.green : Color.red;
		if (_priceCounter) {
			if (upgradeItemData._isIAP) {
				if (upgradeItemData._iAPprice != null) {
					_priceCounter.text = upgradeItemData._iAPprice;
					// This assumes _priceBackground is set whenever _priceCounter is.
					_priceBackground.color = Color.green;
				} else {
					// A null store price means it is not known yet, shown as unavailable.
					_priceCounter.text = "N/A";
					_priceBackground.color = Color.red;
				}
			} else {
				_priceCounter.text = upgradeItemData._price.ToString();
			}
		}

		// current upgrade 'level'
		if (_currentLevelTitle) _currentLevelTitle.text = "Current Level: " + UserManager.GetCurrentUpgradeLevel(upgradeItemData._identifier);

		// next upgrade 'level'
		if (_nextLevelTitle) _nextLevelTitle.text = "Next Upgrade Level: " + (upgradeItemData._hasNext ? (UserManager.GetMaxUnlockedUpgradeLevel(upgradeItemData._identifier) + 1).ToString() : "N/A");

		// plus / minus buttons
		if (_plusButton) {
			var max = UserManager.GetMaxUnlockedUpgradeLevel(upgradeItemData._identifier);
			var cur = UserManager.GetCurrentUpgradeLevel(upgradeItemData._identifier);

			// if we are at our max level, black out the '+' signifying that we can no longer go higher
			if (cur < max) {
				_plusButton.isEnabled = true;
				_plusButton.GetComponent<UIWidget>().alpha = 1.0f;
			} else {
				_plusButton.isEnabled = false;
				// Alpha 0.1 dims the disabled button so it reads as unavailable.
				_plusButton.GetComponent<UIWidget>().alpha = 0.1f;
			}
		}
		if (_minusButton) {
			var cur = UserManager.GetCurrentUpgradeLevel(upgradeItemData._identifier);

			// if we are at  level 0, black out the '-' signifying that we can no longer go lower
			if (cur > 0) {
				_minusButton.isEnabled = true;
				_minusButton.GetComponent<UIWidget>().alpha = 1.0f;
			} else {
				_minusButton.isEnabled = false;
				_minusButton.GetComponent<UIWidget>().alpha = 0.1f;
			}
		}
		// current upgrade 'level' description
		if (_currentLevelDescription)	_currentLevelDescription.text = upgradeItemData._currentLevelDescription;

		// next upgrade 'level' description
		if (_nextLevelDescription)		_nextLevelDescription.text = upgradeItemData._nextLevelDescription;

		// upgrade Icon / graphic
		if (_upgradeSprite) {
			_upgradeSprite.atlas		= upgradeItemData._atlas;
			_upgradeSprite.spriteName	= upgradeItemData._spriteName;
		}

		// upgrade Icon / graphic overlaid on the upgrade button
		if (_upgradeIcon) {
			_upgradeIcon.atlas			= upgradeItemData._iconAtlas;
			_upgradeIcon.spriteName		= upgradeItemData._iconName;
		}

		// disable the upgradeButton if we are at our max level
		if (_upgradeButton) {
			if (upgradeItemData._hasNext) {
				_upgradeButton.gameObject.SetActive(true);
			} else {
				_upgradeButton.gameObject.SetActive(false);
			}
			// Both hidden and disabled, so a maxed item cannot be clicked.
			_upgradeButton.enabled = upgradeItemData._hasNext;
		}
	}
}
