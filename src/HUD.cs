/*
 * Gives the rest of the game static access to the heads-up display's widgets through the one
 * instance captured in Awake, and controls their visibility and layout. Callers fade the whole HUD
 * or single indicators by alpha through the FadeWidget coroutine. SetFlipControls moves the
 * joysticks and indicators to opposite screen sides, and BlinkRed flashes every HUD sprite and
 * label red. When augmentation is on, Start hides the HUD root and shows the scanning label until
 * FadeInHud and FadeOutScanner are called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HUD : MonoBehaviour {
    
    /// <summary>
    /// Duration in seconds of every FadeWidget fade; FadeFromRed keeps its own one-second length.
    /// </summary>
    private const float _fadeTime = 1.0f;

    [SerializeField]
    private GameObject _hudRoot;

    [SerializeField]
    private GameObject _shieldButton;

    [SerializeField]
    private GameObject _shieldBar;

    [SerializeField]
    private GameObject _leftJoyStick;

    [SerializeField]
    private GameObject _rightJoyStick;

    [SerializeField]
    private GameObject _scanningLabel;
    
    [SerializeField]
    private GameObject _pauseButton;
    
    [SerializeField]
    private GameObject _closeButton;
    
    [SerializeField]
    private GameObject _closeScanningButton;

    [SerializeField]
    private GameObject _header;
    
    [SerializeField]
    private GameObject _steerIndicator;

    [SerializeField]
    private GameObject _shootIndicator;

    [SerializeField]
    private GameObject _shieldIndicator;


    /// <summary>
    /// Set by Awake of the most recently woken HUD; every static member reaches its widgets through
    /// it.
    /// </summary>
    static HUD _instance = null;

    void Awake() {
        _instance = this;
    }

    /// <summary>
    /// Set at the start of FadeInHud and FadeOutHud, so it reports the requested state even while a
    /// fade is still running.
    /// </summary>
    public static bool Visible {
        get;
        private set;
    }

    private static GameObject HudRoot {
        get {
            return _instance._hudRoot;
        }
    }

    /// <summary>
    /// ShieldButton and ShieldBar return null when no HUD has woken yet; the other accessors
    /// dereference the instance directly and so need one to exist.
    /// </summary>
    public static GameObject ShieldButton {
        get {
            return _instance == null ? null : _instance._shieldButton;
        }
    }

    public static GameObject ShieldBar {
        get {
            return _instance == null ? null : _instance._shieldBar;
        }
    }

    public static GameObject LeftJoyStick {
        get {
            return _instance._leftJoyStick;
        }
    }

    public static GameObject RightJoyStick {
        get {
            return _instance._rightJoyStick;
        }
    }

    private static GameObject ScanningLabel {
        get {
            return _instance._scanningLabel;
        }
    }

    public static GameObject PauseButton {
        get {
            return _instance._pauseButton;
        }
    }
    public static GameObject CloseButton {
        get {
            return _instance._closeButton;
        }
    }
    public static GameObject CloseScanningButton {
        get {
            return _instance._closeScanningButton;
        }
    }

    public static GameObject Header {
        get {
            return _instance._header;
        }
    }
	
	public static GameObject SteerIndicator {
        get {
            return _instance._steerIndicator;
        }
    }
	
	public static GameObject ShootIndicator {
        get {
            return _instance._shootIndicator;
        }
    }
	
	public static GameObject ShieldIndicator {
        get {
            return _instance._shieldIndicator;
        }
    }
	
	// Use this for initialization
	public void Start () {
	    if (ApplicationState.useAugmentation) {
            _scanningLabel.SetActive(true);
            _hudRoot.GetComponent<UIWidget>().alpha = 0f;
        } else {
            _scanningLabel.SetActive(false);
        }
	}

    /// <summary>
    /// Does nothing when no HUD instance exists. Anchor offsets are measured from the parent edge
    /// that relative picks (0 left, 1 right), and each block calls UpdateAnchors so the new values
    /// take effect.
    /// </summary>
    public static void SetFlipControls(bool flip) {
        if (_instance != null && _instance.gameObject != null) {
            // The argument is inverted here, so passing false selects the first value of each
            // conditional below. For example, false puts the left joystick at relative 1 with
            // offsets -572 to -60, against the right edge, and the right joystick at relative 0
            // with 60 to 572.
            flip = !flip;

            var left = LeftJoyStick.GetComponent<UIWidget>();
            left.leftAnchor.relative = flip ? 1f : 0f;
            left.leftAnchor.absolute = flip ? -572 : 60;
            left.rightAnchor.relative = flip ? 1f : 0f;
            left.rightAnchor.absolute = flip ? -60 : 572;
            left.UpdateAnchors();
            
            var right = RightJoyStick.GetComponent<UIWidget>();
            right.leftAnchor.relative = flip ? 0f : 1f;
            right.leftAnchor.absolute = flip ? 60 : -572;
            right.rightAnchor.relative = flip ? 0f : 1f;
            right.rightAnchor.absolute = flip ? 572 : -60;
            right.UpdateAnchors();
            
            // Only the absolute offsets change for the shield button, and the two layouts mirror
            // each other (-377..123 versus -123..377).
            var shield = ShieldButton.GetComponent<UIWidget>();
            shield.leftAnchor.absolute = flip ? -377 : -123;
            shield.rightAnchor.absolute = flip ? 123 : 377;
            shield.UpdateAnchors();

            var shieldIndicatorSprite = ShieldIndicator.GetComponent<UISprite>();
            shieldIndicatorSprite.flip = flip ? UISprite.Flip.Horizontally : UISprite.Flip.Nothing;
            shieldIndicatorSprite.leftAnchor.absolute = flip ? 74 : -460;
            shieldIndicatorSprite.rightAnchor.absolute = flip  ? 460 : -74;
            shieldIndicatorSprite.UpdateAnchors();
            // Each indicator's first child must carry a UILabel, whose pivot flips with the sprite
            // so the text sits on the opposite side.
            var shieldIndicatorSpriteText = shieldIndicatorSprite.transform.GetChild(0).GetComponent<UILabel>();
            shieldIndicatorSpriteText.pivot = flip ? UIWidget.Pivot.Left : UIWidget.Pivot.Right;
            shieldIndicatorSpriteText.leftAnchor.absolute = flip ? -144 : -663;
            shieldIndicatorSpriteText.rightAnchor.absolute = flip ? 663 : 144;
            shieldIndicatorSpriteText.UpdateAnchors();

            var steerIndicatorSprite = SteerIndicator.GetComponent<UISprite>();
            steerIndicatorSprite.flip = flip ? UISprite.Flip.Horizontally : UISprite.Flip.Nothing;
            steerIndicatorSprite.leftAnchor.absolute = flip ? 170 : -556;
            steerIndicatorSprite.rightAnchor.absolute = flip ? 556 : -170;
            steerIndicatorSprite.UpdateAnchors();
            var steerIndicatorSpriteText = steerIndicatorSprite.transform.GetChild(0).GetComponent<UILabel>();
            steerIndicatorSpriteText.pivot = flip ? UIWidget.Pivot.Left : UIWidget.Pivot.Right;
            steerIndicatorSpriteText.leftAnchor.absolute = flip ? -144 : -496;
            steerIndicatorSpriteText.rightAnchor.absolute = flip ? 496 : 144;
            steerIndicatorSpriteText.UpdateAnchors();

            var shootIndicatorSprite = ShootIndicator.GetComponent<UISprite>();
            // The shoot indicator uses the reverse mapping of the steer indicator, so its offsets
            // are the mirror of the steer offsets (-556..-170 against 170..556).
            shootIndicatorSprite.flip = flip ? UISprite.Flip.Nothing : UISprite.Flip.Horizontally;
            shootIndicatorSprite.leftAnchor.absolute = flip ? -556 : 170;
            shootIndicatorSprite.rightAnchor.absolute = flip ? -170 : 556;
            shootIndicatorSprite.UpdateAnchors();
            var shootIndicatorSpriteText = shootIndicatorSprite.transform.GetChild(0).GetComponent<UILabel>();
            shootIndicatorSpriteText.pivot = flip ? UIWidget.Pivot.Right : UIWidget.Pivot.Left;
            shootIndicatorSpriteText.leftAnchor.absolute = flip ? -496 : -144;
            shootIndicatorSpriteText.rightAnchor.absolute = flip ? 144 : 496;
            shootIndicatorSpriteText.UpdateAnchors();
        }
    }
	
	public static void FadeInHeader() {
		_instance.StartCoroutine(_instance.FadeWidget(_instance._header.GetComponent<UIWidget>(), 1f));
	}
	
	/// <summary>
	/// With immediate, the HUD root and header snap to full opacity; otherwise both fade over
	/// _fadeTime from their current alpha.
	/// </summary>
	public static void FadeInHud(bool immediate = false) {
		Visible = true;
		if ( immediate )
		{
			_instance._hudRoot.GetComponent<UIWidget>().alpha = 1f;
			_instance._header.GetComponent<UIWidget>().alpha = 1f;
		}
		else
		{
			_instance.StartCoroutine(_instance.FadeWidget(_instance._hudRoot.GetComponent<UIWidget>(), 1f));
			_instance.StartCoroutine(_instance.FadeWidget(_instance._header.GetComponent<UIWidget>(), 1f));
		}
	}

	/// <summary>
	/// When fadeHeaderToo is false, the header keeps its alpha while the rest of the HUD is hidden.
	/// </summary>
	public static void FadeOutHud(bool immediate = false, bool fadeHeaderToo = true) {
        Visible = false;
        if ( immediate )
        {
			_instance._hudRoot.GetComponent<UIWidget>().alpha = 0;
            if ( fadeHeaderToo )
			{
				_instance._header.GetComponent<UIWidget>().alpha = 0;	
			}
        }
        else
        {
			_instance.StartCoroutine(_instance.FadeWidget(_instance._hudRoot.GetComponent<UIWidget>(), 0f));
            if ( fadeHeaderToo )
			{
				_instance.StartCoroutine(_instance.FadeWidget(_instance._header.GetComponent<UIWidget>(), 0f));
			}
		}
	}
	
	public static void FadeOutScanner() {
		_instance.StartCoroutine(_instance.FadeWidget(_instance._scanningLabel.GetComponent<UIWidget>(), 0f));
	}
	
	public static void FadeOutShieldIndicator() {
		// The guard skips starting a fade only when the indicator is already exactly at the target
		// alpha; a partly faded indicator still gets a new fade.
		if ( _instance._shieldIndicator.GetComponent<UIWidget>().alpha != 0.0f )
			_instance.StartCoroutine(_instance.FadeWidget(_instance._shieldIndicator.GetComponent<UIWidget>(), 0f));
	}
	
	public static void FadeInShieldIndicator() {
		if ( _instance._shieldIndicator.GetComponent<UIWidget>().alpha != 1f )
			_instance.StartCoroutine(_instance.FadeWidget(_instance._shieldIndicator.GetComponent<UIWidget>(), 1f));
	}
	
	public static void FadeOutSteerIndicator() {
		if ( _instance._steerIndicator.GetComponent<UIWidget>().alpha != 0.0f )
			_instance.StartCoroutine(_instance.FadeWidget(_instance._steerIndicator.GetComponent<UIWidget>(), 0f));
	}
	
	public static void FadeOutShootIndicator() {
		if ( _instance._shootIndicator.GetComponent<UIWidget>().alpha != 0.0f )
			_instance.StartCoroutine(_instance.FadeWidget(_instance._shootIndicator.GetComponent<UIWidget>(), 0f));
	}
	
	public static void BlinkRed() {
        _instance.StartCoroutine(_instance.FadeFromRed());
    }
	
	/// <summary>
	/// Turns every sprite and label under the HUD root red, then blends each back to its own colour
	/// over one second of Time.deltaTime.
	/// </summary>
	private IEnumerator FadeFromRed() {
		float time = 0f;
        float fadeTime = 1f;

        // Colours are captured once before the first frame, so widgets added under the root later
        // are left alone. Keying by component lets sprites and labels share one map.
        Dictionary<MonoBehaviour, Color> sourceColors = new Dictionary<MonoBehaviour, Color>();

		var sprites = _hudRoot.GetComponentsInChildren<UISprite>();
		var labels = _hudRoot.GetComponentsInChildren<UILabel>();
		
		foreach (var sprite in sprites)
            sourceColors[sprite] = sprite.color;
		foreach (var label in labels)
            sourceColors[label] = label.color;

		while (time < fadeTime) {
			time += Time.deltaTime;
			float frac = time / fadeTime;
            frac = Mathf.Clamp01(frac);
			foreach ( var sprite in sprites )
				sprite.color = Color.Lerp(Color.red, sourceColors[sprite], frac);
			foreach ( var label in labels )
				label.color = Color.Lerp(Color.red, sourceColors[label], frac);
			yield return null;
		}
	}
	
	/// <summary>
	/// Interpolates linearly from the alpha the widget has when the coroutine starts, timed with
	/// NGUI's RealTime.deltaTime.
	/// </summary>
	private IEnumerator FadeWidget(UIWidget widget, float targetAlpha) {
		var srcAlpha = widget.alpha;
		var time = 0f;
		while (time < _fadeTime) {
			time += RealTime.deltaTime;
			// Mathf.Min caps frac at 1, so the last frame sets exactly targetAlpha. For example,
			// srcAlpha 0.4, targetAlpha 0 and time 0.25 give frac 0.25 and alpha 0.3.
			var frac = Mathf.Min(_fadeTime, time) / _fadeTime;
			widget.alpha = frac * targetAlpha + (1-frac) * srcAlpha;
			yield return null;
		}
	}
}
