/*
 * Builds each menu window prefab from a root object, a mediator of type T and the child widgets
 * its fields point to. The public methods make the window-specific parts (item prefabs, factories,
 * scroll grids, labels, buttons) and pass them to Window as field-name/value pairs. Window then
 * adds the UIWidget and the mediator, renames the children whose names start with "_" and captions
 * their buttons. An item prefab is built, with an empty prefix, before the window that lists it.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using static SceneKit;

/// <summary>
/// The menu's prefabs: each a root widget with its mediator, whose widget fields are children named
/// Prefix + field (e.g. "_backButton" of the upgrade window is "UpgradeBackButton"); each button
/// has a "Label" child with its caption.
/// </summary>
public static class MenuWindows
{
	public static GameObject StartScreen()
	{
		return Window<StartScreenViewMediator>("StartScreenWindow", "Start");
	}

	public static GameObject MainMenu()
	{
		return Window<MainMenuWindowViewMediator>("MainMenuWindow", "Menu");
	}

	public static GameObject Upgrade()
	{
		GameObject item = Window<UpgradeItemViewMediator>("UpgradeItem", "");
		GameObject go = Prefab("UpgradeWindow");
		Add<UpgradeItemFactory>(go, "_upgrades", MenuScene.Upgrades(), "_upgradeItemPrefab", item);
		return Window<UpgradeWindowViewMediator>(go, "Upgrade", "_scrollGrid", Grid(go, "Upgrade"));
	}

	public static GameObject Purchase()
	{
		GameObject item = Window<PurchaseItemViewMediator>("PurchaseItem", "");
		GameObject go = Prefab("PurchaseWindow");
		Add<PurchaseItemFactory>(go, "_purchases", MenuScene.Purchases("Credits1000", "Credits5000", "Credits20000", "NoAds"),
			"_purchaseItemPrefab", item);
		return Window<PurchaseWindowViewMediator>(go, "Purchase", "_scrollGrid", Grid(go, "Purchase"),
			"_connectionLabel", Label(go, "PurchaseConnectionLabel", "No connection to the store"));
	}

	public static GameObject Leaderboard()
	{
		GameObject item = Window<ToplistItemViewMediator>("ToplistItem", "");
		GameObject go = Prefab("LeaderboardWindow");
		// Arguments are evaluated left to right, so switchLabel has already been set by Button's
		// out parameter when it is passed as _switchBoardButtonLabel.
		return Window<ToplistWindowViewMediator>(go, "Toplist", "_toplistItemPrefab", item,
			"_scrollGrid", Grid(go, "Toplist"),
			"_dataNotAvailableLabel", Label(go, "ToplistDataNotAvailableLabel", "Data not available"),
			"_switchBoardButton", Button(go, "ToplistSwitchBoardButton", out UILabel switchLabel),
			"_switchBoardButtonLabel", switchLabel);
	}

	public static GameObject Settings()
	{
		GameObject go = Prefab("SettingsWindow");
		return Window<SettingsWindowViewMediator>(go, "Settings", "_title", Label(go, "SettingsTitle", "Settings"));
	}

	public static GameObject Credits()
	{
		return Window<CreditsWindowViewMediator>("CreditsWindow", "Credits");
	}

	public static GameObject Error()
	{
		return Window<ErrorWindowViewMediator>("ErrorWindow", "Error");
	}

	public static GameObject Loader()
	{
		return Window<LoaderViewMediator>("Loader", "Loader");
	}

	public static GameObject StatusCorner()
	{
		GameObject go = Prefab("StatusCorner");
		return Window<StatusCornerViewMediator>(go, "Status",
			"_scoreLabel", Label(go, "StatusScoreLabel", "0"), "_creditsLabel", Label(go, "StatusCreditsLabel", "0"));
	}

	/// <summary>The message pop-up: the button captions the script sets are the buttons' labels.</summary>
	public static GameObject Info()
	{
		GameObject go = Prefab("InfoWindow");
		return Window<InfoViewMediator>(go, "Info",
			"_okButton", Button(go, "InfoOkButton", out UILabel okLabel), "_okButtonLabel", okLabel,
			"_cancelButton", Button(go, "InfoCancelButton", out UILabel cancelLabel), "_cancelButtonLabel", cancelLabel);
	}

	static GameObject Window<T>(string name, string prefix) where T : Component
	{
		return Window<T>(Prefab(name), prefix);
	}

	/// <summary>Root widget, mediator with the given fields, the other widget fields filled and named.</summary>
	static GameObject Window<T>(GameObject go, string prefix, params object[] fields) where T : Component
	{
		Add<UIWidget>(go);
		Fill(Add<T>(go, fields));
		for (int i = 0; i < go.transform.childCount; i++)
		{
			GameObject child = go.transform.GetChild(i).gameObject;
			if (!child.name.StartsWith("_"))
				continue;
			// Needs a name of at least two characters. "_backButton" becomes "BackButton", which
			// then gets the prefix unless it already starts with it. With the empty prefix of item
			// prefabs, StartsWith is always true, so no prefix is added.
			string name = char.ToUpper(child.name[1]) + child.name.Substring(2);
			child.name = name.StartsWith(prefix) ? name : prefix + name;
			// The caption comes from the unprefixed name. "BackButton" loses "Button" to give
			// "Back", and "PlayAgainButton" gets a space before each capital that follows a
			// lower-case letter, giving "Play Again". Buttons made by Button() are skipped above,
			// since their names lack "_".
			if (child.GetComponent<UIButton>() != null)
				Label(child, "Label", Regex.Replace(Regex.Replace(name, "Button$", ""), "(?<=[a-z])([A-Z])", " $1"));
		}
		return go;
	}

	static UIGrid Grid(GameObject window, string prefix)
	{
		GameObject view = Go(prefix + "ScrollView", window);
		Add<UIPanel>(view);
		Add<UIScrollView>(view);
		return Add<UIGrid>(Go(prefix + "ScrollGrid", view));
	}

	static UILabel Label(GameObject parent, string name, string text)
	{
		return Add<UILabel>(Go(name, parent), "text", text);
	}

	static UIButton Button(GameObject parent, string name, out UILabel label)
	{
		GameObject go = Go(name, parent);
		Add<UISprite>(go);
		// The caption starts empty, and the mediator reaches the label through the out parameter.
		label = Label(go, "Label", "");
		return Add<UIButton>(go);
	}
}
