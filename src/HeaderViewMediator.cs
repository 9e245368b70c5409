/*
 * Keeps the header's timer, credits and life display in step with game state. Countdown updates
 * arrive through an NGUI event that is subscribed only while the component is enabled. Credits are
 * compared each frame against the last shown value. The Life setter recolours the bars, and Update
 * blinks the first bar while one life remains.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HeaderViewMediator : MonoBehaviour {
    
    [SerializeField]
    private UILabel _timeLabel;

    [SerializeField]
    private UILabel _creditsLabel;

    [SerializeField]
    private UIWidget[] _liveBar;

    private int _life;

    private int _currentCreditsDisplayInt = 0;

    /// <summary>
    /// Accepts 0 to 3 and expects at least three bars, each with two child widgets; 3 and 0 keep
    /// the pale green, 2 shows yellow and 1 shows red.
    /// </summary>
    public int Life {
        set {
            if (value > 3 || value < 0) {
                throw new System.ArgumentException("Live must be between 0 and 3");
            }
            var liveColor = new Color(0.55f, 1f, 0.55f);
            switch (value) {
                case 1:
                    liveColor = Color.red;
                    break;
                case 2:
                    liveColor = new Color(1f, 0.9f, 0.5f);
                    break;
            }
            _liveBar[0].gameObject.SetActive(value > 0);
            _liveBar[1].gameObject.SetActive(value > 1);
            _liveBar[2].gameObject.SetActive(value > 2);

            foreach ( var bar in _liveBar )
			{
				bar.transform.GetChild(0).GetComponent<UIWidget>().color = liveColor;
				bar.transform.GetChild(1).GetComponent<UIWidget>().color = liveColor;
                bar.transform.GetChild(0).GetComponent<UIWidget>().alpha = 1f;
                bar.transform.GetChild(1).GetComponent<UIWidget>().alpha = 1f;
			}
			_liveBar[0].color = liveColor;
            _liveBar[1].color = liveColor;
            _liveBar[2].color = liveColor;
            
            // Restores the first bar after Update's blinking, which only runs while _life is 1.
            _liveBar[0].alpha = 1;
            
            _life = value;
        }
    }
    
    void Update() {
        if ( _life == 1 )
        {
            var t = Time.time*3;
            // Makes a sawtooth that ramps alpha down three times a second; for example, Time.time
            // 1.1 gives t 3.3 and alpha 0.7.
            _liveBar[0].alpha = 1 - (t - (int)t);
        }
        if ( _currentCreditsDisplayInt != UserManager.Credits ) 
        {
            OnCreditsChange();
        }
        
    }

    void OnEnable() {
        EventDelegate.Add(MainGameController.Instance.CountDown.onChange, OnTimerChange);
        OnCreditsChange();
    }

    void OnDisable() {
        EventDelegate.Remove(MainGameController.Instance.CountDown.onChange, OnTimerChange);
    }

    public void OnTimerChange() {
        var time = MainGameController.Instance.CountDown.Value;
        // For example, 9.2 seconds left becomes 10.19 and shows 00:10. The label turns red once
        // less than 10 seconds remain.
        var viewTime = time + TimeSpan.FromSeconds(0.99f); // Round up
        _timeLabel.text = viewTime.Minutes.ToString("00") + ":" + viewTime.Seconds.ToString("00");
        if (time < TimeSpan.FromSeconds(10)) {
            _timeLabel.color = Color.red;
            if (time < TimeSpan.FromSeconds(3) && time > TimeSpan.Zero ) {
            } else if (time > TimeSpan.Zero) {
            }
        } else {
            _timeLabel.color = Color.white;
        }
    }

    public void OnCreditsChange() {
        _currentCreditsDisplayInt = UserManager.Credits;
        _creditsLabel.text = _currentCreditsDisplayInt.ToString();
    }
}
