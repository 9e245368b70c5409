/*
 * Manages the menu UI as a stack of window mediators. GoToWindow instantiates a prefab under the
 * first UI root, closes the current top, pushes the new window and re-anchors a shared status
 * corner; GoBack pops and re-shows. Pop-ups are kept apart from the stack: a loader whose presence
 * blocks buttons, one tracked message window, and a stack of error windows where only the newest
 * is active. Log callbacks turn assertions, errors, exceptions and warnings from any thread into
 * error windows. Banner ad changes re-show the top window.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class MenuManager : MonoBehaviour
{
	public enum WindowType
	{
		StartScreenWindow,
		MainMenuWindow,
		UpgradeWindow,
		PurchaseWindow,
		BoostWindow,
		HelpWindow,
		SettingsWindow,
		InfoWindow,
		LeaderBoardWindow,
		CreditsWindow
	}

	/// <summary>
	/// Set in Awake, so it refers to the most recently woken instance.
	/// </summary>
	public static MenuManager Instance;

	[SerializeField]
	private GameObject _statusCornerPrefab;

	[SerializeField]
	private GameObject _startScreenWindowPrefab;

	[SerializeField]
	private GameObject _mainMenuWindowPrefab;

	[SerializeField]
	private GameObject _upgradeWindowPrefab;

	[SerializeField]
	private GameObject _purchaseWindowPrefab;

	[SerializeField]
	private GameObject _boostWindowPrefab;

	[SerializeField]
	private GameObject _leaderBoardPrefab;

	[SerializeField]
	private GameObject _helpWindowPrefab;

	[SerializeField]
	private GameObject _settingsWindowPrefab;

	[SerializeField]
	private GameObject _creditsWindowPrefab;

	[SerializeField]
	private GameObject _infoWindowPrefab;

	private GameObject _infoWindow;

	[SerializeField]
	private GameObject _errorWindowPrefab;

	private Stack<WindowViewMediatorBase> _windows = new Stack<WindowViewMediatorBase>();

	private UIWidget _statusCornerWidget;

	[SerializeField]
	private UIPanel _loaderPanel;

	[SerializeField]
	private GameObject _loaderPrefab;

	private GameObject _loader;

	private Stack<GameObject> _errorStack = new Stack<GameObject>();

	private int _mainThreadId;

    /// <summary>
    /// Static, and read by ShowMainMenu to pick which window path to rebuild. Its default,
    /// StartScreenWindow, leads to the plain start screen.
    /// </summary>
    public static WindowType NextWindowToNavigateTo { get; set; }

	public static int MenuBorderLeft
	{
		get
		{
			return 0;
		}
	}

	public static int MenuBorderRight
	{
		get
		{
			return 0;
		}
	}

	public static int MenuBorderTop
	{
		get
		{
			return 0;
		}
	}

	/// <summary>
	/// Converts the banner height from screen pixels into UI units of the first UI root. For
	/// example, a 100 px banner on a 1920 px screen with activeHeight 1280 gives 100/1920*1280 =
	/// 66.67, truncated to 66.
	/// </summary>
	public static int MenuBorderBottom
	{
		get
		{
			int currentBannerHeight = AdManager.Instance.CurrentBannerHeight;
			int activeHeight = UIRoot.list[0].activeHeight;
			return (int)((float)currentBannerHeight / Screen.height * activeHeight);
		}
	}

	private void Awake()
	{
		Instance = this;
		// Stored so the threaded log callback can tell main-thread logs from logs of other
		// threads.
		_mainThreadId = Thread.CurrentThread.ManagedThreadId;
		Application.targetFrameRate = 30;
	}

	private void OnEnable()
	{
		Application.RegisterLogCallback(HandleLog);
		// Logs of other threads are handed to the main thread, which opens their pop-up; the main
		// thread's own logs come through the callback above only.
		Application.RegisterLogCallbackThreaded((logString, stackTrace, type) => {
			if (Thread.CurrentThread.ManagedThreadId != _mainThreadId)
				Loom.QueueOnMainThread(() => { if (this != null) HandleLog(logString, stackTrace, type); });
		});
		DebugLog.Log("Exception Logging Ready.");
		// AdManager.Instance must already exist when this component is enabled.
		AdManager.Instance.bannerAdVisibilityDidChange += OnBannerAdVisibilityDidChange;
	}

	private void OnDisable()
	{
		Application.RegisterLogCallback(null);
		Application.RegisterLogCallbackThreaded(null);
		AdManager.Instance.bannerAdVisibilityDidChange -= OnBannerAdVisibilityDidChange;
	}

	private void HandleLog(string logString, string stackTrace, LogType type)
	{
		// Plain Log messages have no case and are ignored. Warnings open an error window just like
		// errors do.
		switch (type)
		{
		case LogType.Assert:
			ShowError("Assertion Violation", logString + "\n---\n" + stackTrace);
			break;

		case LogType.Error:
			ShowError("Error", logString + "\n---\n" + stackTrace);
			break;

		case LogType.Exception:
			ShowError("Unhandled Exception", logString + "\n---\n" + stackTrace);
			break;

		case LogType.Warning:
			ShowError("Warning", logString + "\n---\n" + stackTrace);
			break;
		}
	}

	private void Start()
	{
	}

	public void ShowMainMenu()
	{
		GameObject statusCorner = NGUITools.AddChild(UIRoot.list[0].gameObject, _statusCornerPrefab);
		_statusCornerWidget = statusCorner.GetComponent<UIWidget>();
		// Earlier windows are pushed without being shown, so the stack holds the full path and
		// GoBack from the purchase window returns through upgrade, main menu and start screen. Any
		// other value opens only the start screen.
		if (NextWindowToNavigateTo == WindowType.PurchaseWindow)
		{
			GoToWindow(WindowType.StartScreenWindow, false);
			GoToWindow(WindowType.MainMenuWindow, false);
			GoToWindow(WindowType.UpgradeWindow, false);
			GoToWindow(WindowType.PurchaseWindow, true);
		}
		else if (NextWindowToNavigateTo == WindowType.UpgradeWindow)
		{
			GoToWindow(WindowType.StartScreenWindow, false);
			GoToWindow(WindowType.MainMenuWindow, false);
			GoToWindow(WindowType.UpgradeWindow, true);
		}
		else
		{
			GoToWindow(WindowType.StartScreenWindow, true);
		}
	}

	/// <summary>
	/// Returns true when the back press was consumed. With a message window present, it cancels
	/// that window if its cancel button is enabled and otherwise swallows the press; an open loader
	/// also swallows it. On the start screen the app quits, and in all other cases the caller
	/// handles the press.
	/// </summary>
	public bool HandleBackButton()
	{
		if (_infoWindow != null)
		{
			if (_infoWindow.GetComponent<InfoViewMediator>().CancelButtonEnabled)
			{
				_infoWindow.GetComponent<InfoViewMediator>().OnCancel();
				return true;
			}
			return true;
		}
		if (_loader != null)
		{
			return true;
		}
		if (_windows.Count > 0 && _windows.Peek().WindowType == WindowType.StartScreenWindow)
		{
			Application.Quit();
		}
		return false;
	}

	public void GoBack(bool dontclosefirst = true)
	{
		// With dontclosefirst true the bottom window is never popped. For example, a stack
		// [StartScreen, MainMenu] pops MainMenu and shows StartScreen, while a one-window stack is
		// left as is and shown again. With false the last window can be popped, leaving nothing to
		// show.
		if (_windows.Count > (dontclosefirst ? 1 : 0))
		{
			_windows.Pop().Close(true);
		}
		if (_windows.Count > 0)
		{
			_windows.Peek().Show();
			UpdateStatusCorner(_windows.Peek().GetComponent<WindowViewMediatorBase>());
		}
	}

	public void GoToWindow(WindowType type, bool show = true)
	{
		if (_windows.Count > 0)
		{
			// The previous top is closed with false but stays on the stack, so GoBack can return
			// to it.
			_windows.Peek().Close(false);
		}
		UIRoot uiRoot = UIRoot.list[0];
		GameObject window = null;
		// Every WindowType member has a case here. The window is null only for a value outside the
		// enum, which then fails at GetComponent.
		switch (type)
		{
		case WindowType.UpgradeWindow:
			window = NGUITools.AddChild(uiRoot.gameObject, _upgradeWindowPrefab);
			break;

		case WindowType.PurchaseWindow:
			window = NGUITools.AddChild(uiRoot.gameObject, _purchaseWindowPrefab);
			break;

		case WindowType.MainMenuWindow:
			window = NGUITools.AddChild(uiRoot.gameObject, _mainMenuWindowPrefab);
			break;

		case WindowType.InfoWindow:
			window = NGUITools.AddChild(uiRoot.gameObject, _infoWindowPrefab);
			break;

		case WindowType.HelpWindow:
			window = NGUITools.AddChild(uiRoot.gameObject, _helpWindowPrefab);
			break;

		case WindowType.BoostWindow:
			window = NGUITools.AddChild(uiRoot.gameObject, _boostWindowPrefab);
			break;

		case WindowType.StartScreenWindow:
			window = NGUITools.AddChild(uiRoot.gameObject, _startScreenWindowPrefab);
			break;

		case WindowType.LeaderBoardWindow:
			window = NGUITools.AddChild(uiRoot.gameObject, _leaderBoardPrefab);
			break;

		case WindowType.SettingsWindow:
			window = NGUITools.AddChild(uiRoot.gameObject, _settingsWindowPrefab);
			break;

		case WindowType.CreditsWindow:
			window = NGUITools.AddChild(uiRoot.gameObject, _creditsWindowPrefab);
			break;
		}
		WindowViewMediatorBase windowMediator = window.GetComponent<WindowViewMediatorBase>();
		// The type is stamped on the mediator here, and HandleBackButton reads it to detect the
		// start screen.
		windowMediator.WindowType = type;
		_windows.Push(windowMediator);
		UpdateStatusCorner(windowMediator);
		if (show)
		{
			windowMediator.Show();
		}
	}

	private void UpdateStatusCorner(WindowViewMediatorBase windowMediator)
	{
		// Does nothing until ShowMainMenu has created the status corner.
		if (_statusCornerWidget != null && _statusCornerWidget.gameObject != null)
		{
			UIRoot uiRoot = UIRoot.list[0];
			_statusCornerWidget.SetAnchor(uiRoot.transform);
			_statusCornerWidget.rightAnchor.target = uiRoot.gameObject.transform;
			_statusCornerWidget.rightAnchor.relative = 1f;
			_statusCornerWidget.rightAnchor.absolute = 0;
			_statusCornerWidget.topAnchor.target = uiRoot.gameObject.transform;
			_statusCornerWidget.topAnchor.relative = 1f;
			_statusCornerWidget.topAnchor.absolute = 0;
			// The right and top edges follow the UI root, while the left and bottom edges follow
			// the window's right and top edges. When ShowStatusCorner is false, offsets of 1000
			// and 600 replace -390 and 120, moving the corner far past the window instead of
			// deactivating it.
			_statusCornerWidget.leftAnchor.target = windowMediator.gameObject.transform;
			_statusCornerWidget.leftAnchor.relative = 1f;
			_statusCornerWidget.leftAnchor.absolute = windowMediator.ShowStatusCorner ? -390 : 1000;
			_statusCornerWidget.bottomAnchor.target = windowMediator.gameObject.transform;
			_statusCornerWidget.bottomAnchor.relative = 1f;
			_statusCornerWidget.bottomAnchor.absolute = windowMediator.ShowStatusCorner ? 120 : 600;
			// The anchors are re-evaluated on every update, and UpdateAnchors applies them right
			// away.
			_statusCornerWidget.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
			_statusCornerWidget.UpdateAnchors();
		}
	}

	public bool ButtonsBlocked()
	{
		return _loader != null;
	}

	public void ShowLoader(string message = "Loading...")
	{
		// The loader is placed under the loader panel rather than on the window stack, and its
		// presence is what ButtonsBlocked reports.
		_loader = NGUITools.AddChild(_loaderPanel.gameObject, _loaderPrefab);
		_loader.GetComponent<LoaderViewMediator>().Message = message;
	}

	public void CloseLoader()
	{
		if (_loader != null)
		{
			_loader.GetComponent<LoaderViewMediator>().Close(true);
			_loader = null;
		}
	}

	public void ShowMessage(string title, string text, bool cancelButton = false, EventDelegate.Callback okDelegate = null, string okText = "OK", EventDelegate.Callback cancelDelegate = null, string cancelText = "Cancel")
	{
		DebugLog.Log("Showing Message Window");
		// Only one message window is tracked, and HandleBackButton and CloseMessage both use this
		// reference.
		_infoWindow = NGUITools.AddChild(_loaderPanel.gameObject, _infoWindowPrefab);
		InfoViewMediator infoView = _infoWindow.GetComponent<InfoViewMediator>();
		infoView.Title = title;
		infoView.Text = text;
		// The cancel button is enabled independently of cancelDelegate, so a pop-up can show
		// Cancel with no handler attached.
		infoView.SetCancelButtonEnabled(cancelButton);
		infoView.OkButtonText = okText;
		infoView.CancelButtonText = cancelText;
		if (okDelegate != null)
		{
			EventDelegate.Add(infoView.onOkClick, okDelegate);
		}
		if (cancelDelegate != null)
		{
			EventDelegate.Add(infoView.onCancelClick, cancelDelegate);
		}
	}

	public void CloseMessage()
	{
		DebugLog.Log("Closing Message Window");
		if (_infoWindow != null)
		{
			_infoWindow.GetComponent<ViewMediatorBase>().Close(true);
		}
	}

	public void ShowError(string title, string message)
	{
		DebugLog.Log("Showing Error Window");
		GameObject errorWindow = NGUITools.AddChild(_loaderPanel.gameObject, _errorWindowPrefab);
		errorWindow.GetComponent<ErrorWindowViewMediator>().ShowError(title, message);
		// Only the newest error window stays active. The previous one is hidden here and restored
		// by CloseError.
		if (_errorStack.Count > 0)
		{
			_errorStack.Peek().SetActive(false);
		}
		_errorStack.Push(errorWindow);
	}

	public void CloseError(GameObject go)
	{
		DebugLog.Log("Closing Error Window");
		// The stack is popped without checking that go is its top entry, and the window below is
		// then reactivated.
		Destroy(go);
		if (_errorStack.Count > 0)
		{
			_errorStack.Pop();
		}
		if (_errorStack.Count > 0)
		{
			_errorStack.Peek().SetActive(true);
		}
	}

	private void OnBannerAdVisibilityDidChange(bool visible)
	{
		// Show is called again on the top window whenever banner visibility changes. With an empty
		// stack nothing happens.
		if (_windows.Count > 0)
		{
			_windows.Peek().Show();
		}
	}
}
