// Stand-in for NGUI's TweenAlpha: fades the alpha of the widget or panel on its object over unscaled time,
// then runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public class TweenAlpha : MonoBehaviour
{
	public float from = 1f;
	public float to = 1f;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor;

	public float value
	{
		get { UIRect r = GetComponent<UIRect>(); return r != null ? r.alpha : 1f; }
		set { UIRect r = GetComponent<UIRect>(); if (r != null) r.alpha = value; }
	}

	// Fades from the current alpha to `alpha` in `duration` seconds; a duration of 0 sets it at once.
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = go.GetComponent<TweenAlpha>();
		if (comp == null) comp = go.AddComponent<TweenAlpha>();
		comp.from = comp.value;
		comp.to = alpha;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.enabled = true;
		if (duration <= 0f)
		{
			comp.value = alpha;
			comp.enabled = false;
		}
		return comp;
	}

	protected void Update()
	{
		float dt = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		mFactor = duration > 0f ? Mathf.Clamp01(mFactor + dt / duration) : 1f;
		value = Mathf.Lerp(from, to, mFactor);
		if (mFactor < 1f) return;
		enabled = false;
		// The delegates run from a copy; those not one-shot stay for the next tween.
		List<EventDelegate> done = onFinished;
		onFinished = new List<EventDelegate>();
		EventDelegate.Execute(done);
		foreach (EventDelegate d in done)
			if (d != null && !d.oneShot) EventDelegate.Add(onFinished, d.mCallback);
	}
}
