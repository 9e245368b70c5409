/*
 * Base for menu views that fades the view's UIWidget alpha in on Show and out on Close, then
 * deactivates or destroys the object. ButtonsBlocked gates button handlers: it plays a menu beep
 * when input is allowed and logs otherwise. It reports blocked from the moment Close runs until
 * Show is called again.
 */
using UnityEngine;
using System.Collections;

public class ViewMediatorBase : MonoBehaviour {

	protected static readonly float _fadeDuration	= 0.25f;

	protected bool ButtonsBlocked() {
		bool blocked = MenuManager.Instance.ButtonsBlocked() || _closed;

		if (!blocked) {
			SoundManager.Instance.PlayOneShot(SoundManager.SoundEffect.MenuBeep, 1.0f);
		} else {
			DebugLog.Log("Buttons Locked!");
		}
		return blocked;
	}

	bool _closed = false;
	IEnumerator _closeFade;

	public virtual void Close(bool destroy = false) {
		_closed = true;

		IEnumerator fade = Fade(_fadeDuration, 0.0f, true, destroy);
		// Show stops a fade-out that would deactivate the view; one that destroys it goes on.
		_closeFade = destroy ? null : fade;
		StartCoroutine(fade);
	}

	public virtual void Show() {
		_closed = false;
		// A fade-out still running would hide the view again when it ends.
		if (_closeFade != null) {
			StopCoroutine(_closeFade);
		}

		gameObject.SetActive(true);
		if (gameObject.GetComponent<UIWidget>().alpha != 1) {
			StartCoroutine(Fade(_fadeDuration, 1.0f));
		}
	}

	private IEnumerator Fade(float duration, float targetAlpha, bool deactivate = false, bool destroy = false) {
		var time = 0.0f;
		var startAlpha = gameObject.GetComponent<UIWidget>().alpha;
		while (time < duration) {
			time += RealTime.deltaTime;
			var windowProgress = time / duration;
			// Linear blend from the alpha at start, e.g. start 1, target 0, time 0.1 of 0.25 gives
			// progress 0.4 and alpha 0.6.
			var alpha = targetAlpha * windowProgress + startAlpha * (1.0f - windowProgress);
			gameObject.GetComponent<UIWidget>().alpha = alpha;
			yield return null;
		}
		// The last step can push time past duration and overshoot, so the exact target is set
		// here.
		gameObject.GetComponent<UIWidget>().alpha = targetAlpha;

		if(destroy) {
			DestroyMe();
		} else if(deactivate) {
			DeactivateMe();
		}
	}

	protected void DeactivateMe() {
		gameObject.SetActive(false);
	}

	protected void DestroyMe() {
		Destroy(gameObject);
	}
}
