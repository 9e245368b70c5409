/*
 * Runs an upgrade menu window by wiring its back, next and get-credits buttons and rebuilding the
 * scrolling grid of upgrade items. Start registers the click handlers and then clears the grid.
 * The new items are added 0.05 s later through Invoke, after the old children have been destroyed.
 * Each handler does nothing while ButtonsBlocked returns true.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpgradeWindowViewMediator : WindowViewMediatorBase
{
	[SerializeField]
	private UIGrid _scrollGrid;

	[SerializeField]
	private UIButton _backButton;

	[SerializeField]
	private UIButton _nextButton;

	[SerializeField]
	private UIButton _getCreditsButton;

	/// <summary>
	/// Set in Awake, so it points to the most recently woken instance.
	/// </summary>
	private static UpgradeWindowViewMediator _instance;

	public static UpgradeWindowViewMediator Instance
	{
		get
		{
			return _instance;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		_instance = this;
	}
	
	protected void Start()
	{
		EventDelegate.Add(_backButton.onClick, BackButton_GotClicked);
		EventDelegate.Add(_nextButton.onClick, NextButton_GotClicked);
		EventDelegate.Add(_getCreditsButton.onClick, GetCreditsButton_GotClicked);
		
		AddUpgradeItems();
	}
	
	public void BackButton_GotClicked()
	{
		if( ButtonsBlocked() ){ return; }
		
		MenuManager.Instance.GoBack(true);
	}

	public void NextButton_GotClicked()
	{
		if( ButtonsBlocked() ){ return; }

		MenuManager.Instance.ShowLoader("Loading...");
		
		SoundManager.Instance.PlayTrack( SoundManager.MusicTrack.MainGameMusic, 1.0f, 1.0f, true );
		AdManager.Instance.BannerVisible = false;
		
		// The load is asynchronous, so the loader shown above stays up until the scene change.
		if (ApplicationState.useAugmentation) {
			Application.LoadLevelAsync("AugmentedMainGame");
		}
		else {
			Application.LoadLevelAsync( "MainGame" );
		}
	}
	
	public void GetCreditsButton_GotClicked()
	{
		if( ButtonsBlocked() ){ return; }
		
		MenuManager.Instance.GoToWindow(MenuManager.WindowType.PurchaseWindow, true);
	}

	public void AddUpgradeItems()
	{
		List<GameObject> items = new List<GameObject>();
		for (int i=0; i<_scrollGrid.transform.childCount; i++) {
			items.Add(_scrollGrid.transform.GetChild(i).gameObject);
		}
		
		foreach (GameObject o in items) {
			// Deactivating hides each child immediately, because Destroy only removes it at the
			// end of the frame.
			o.SetActive(false);
			Destroy(o);
		}
		
		// Cancelling first means repeated calls within 0.05 s cause only one rebuild.
		this.CancelInvoke("AddUpgradeItemsDelayed");
		this.Invoke("AddUpgradeItemsDelayed", 0.05f);
	}

	private void AddUpgradeItemsDelayed()
	{
		UpgradeItemFactory factory = this.gameObject.GetComponent<UpgradeItemFactory>();
		
		factory.CreateUpgradeItemsAndAddTo(_scrollGrid.gameObject, _scrollGrid.transform.parent.gameObject);
	}
}
