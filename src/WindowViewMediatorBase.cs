/*
 * Windows start transparent; each Show anchors the widget to the first UI root, inset by menu
 * borders, then fades in.
 */
using UnityEngine;

public class WindowViewMediatorBase : ViewMediatorBase {

	private UIWidget _widget;

	public virtual bool ShowStatusCorner {
		get { return true; }
	}

	public MenuManager.WindowType WindowType {
		get; set;
	}

	protected virtual void Awake() {
		_widget = GetComponent<UIWidget>();
		_widget.alpha = 0;
	}

	public override void Show() {
		var anchor = UIRoot.list[0].transform;

		_widget.SetAnchor(anchor);

		// Relative 0 and 1 pin each edge to the root's matching edge; absolute offsets push
		// inward, hence the negated top and right.
		_widget.leftAnchor.relative = 0;
		_widget.topAnchor.relative = 1;
		_widget.rightAnchor.relative = 1;
		_widget.bottomAnchor.relative = 0;
		_widget.leftAnchor.absolute = MenuManager.MenuBorderLeft;
		_widget.topAnchor.absolute = -MenuManager.MenuBorderTop;
		_widget.rightAnchor.absolute = -MenuManager.MenuBorderRight;
		_widget.bottomAnchor.absolute = MenuManager.MenuBorderBottom;

		_widget.UpdateAnchors();

		base.Show();
	}
}
