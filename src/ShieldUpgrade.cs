/*
 * Runs a hold-to-use shield from a HUD button. While the button is held and unlocked, the shield
 * stays up and drains its charge over UnChargeTime; at empty it drops and the button locks until a
 * full recharge over RechargeTime while released. While up, the shield's scale animates in, the
 * main gun recharges three times slower, and enemies that hit it take damage based on impact
 * speed. The charge fraction is copied to a HUD bar every frame.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class ShieldUpgrade : ShieldUpgradeBase
{
    [SerializeField]
    private GameObject _shieldGO;
    
    private UISprite _shieldBar;

    private bool _active;
    
    private ShieldButton _shieldButton;
    /// <summary>
    /// Scales collision damage together with level and impact speed.
    /// </summary>
    private float _chargeMultiplier = 0.3f;
    
    /// <summary>
    /// The charge is a fraction from 0 (empty) to 1 (full).
    /// </summary>
    private float _charge = 1.0f;

    /// <summary>
    /// Higher levels recharge faster; level 2 takes 5 seconds from empty to full.
    /// </summary>
    private float RechargeTime
    {
        get
        {
            return 7.0f - Level;
        }
    }

    /// <summary>
    /// Higher levels drain more slowly; level 2 empties a full charge in 2 seconds of holding.
    /// </summary>
    private float UnChargeTime
    {
        get
        {
            return 1.0f + Level*0.5f;
        }
    }
    
    protected override void Awake()
    {
        GameObject button = HUD.ShieldButton;
        
        _shieldButton = button.GetComponent<ShieldButton>();

        GameObject shieldBar = HUD.ShieldBar;
        _shieldBar = shieldBar.GetComponent<UISprite>();
        
        SimpleUIButton buttonBehaviour = button.GetComponent<SimpleUIButton>();
        // Touch events call Activate and Deactivate directly, without checking charge; Update
        // applies the charge rules while the button stays held.
        EventDelegate.Add(buttonBehaviour.onTouchDown, TouchDown);
        EventDelegate.Add(buttonBehaviour.onTouchUp, TouchUp);
        
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }
    
    private void TouchDown()
    {
        Activate();
    }

    private void TouchUp()
    {
        Deactivate();
    }

    private void Activate()
    {
        // The gun slowdown is set on every call, including the repeated calls from Update while
        // held.
        GetComponent<MainGunUpgrade>().RechargeTimeMultiplier = 3.0f;
        if(!_active)
        {
            _active = true;
            _shieldGO.SetActive(true);

            // Coroutines can't be started on an inactive object, so the final scale is set
            // directly instead.
            if(gameObject.activeSelf)
            {
                StartCoroutine(AnimateShieldScale(2.0f, 0.1f, true));
            }
            else
            {
                _shieldGO.transform.localScale = Vector3.one * 2.0f;
            }
        }
    }

    private void Deactivate()
    {
        GetComponent<MainGunUpgrade>().RechargeTimeMultiplier = 1.0f;
        if(_active)
        {
            _active = false;
            if(gameObject.activeSelf)
            {
                StartCoroutine(AnimateShieldScale(0.0f, 0.1f, false));
            }
            else
            {
                _shieldGO.transform.localScale = Vector3.zero;
            }
        }
    }

    private void Update()
    {
        if (Level > 0)
        {
            // Charge is gained only while the button is released.
            if(!_shieldButton.Pressed)
            {
                _charge += Time.deltaTime / RechargeTime;
            }

            if (_charge >= 1.0f)
            {
                _charge = 1.0f;

                // The button unlocks as soon as the charge is full again.
                _shieldButton.Active = true;
            }

            // At empty, the shield drops and the button locks, and it stays locked until the
            // charge refills to 1.
            if (_shieldButton.Pressed && _shieldButton.Active)
            {
                Activate();
                _charge -= Time.deltaTime / UnChargeTime;
                if (_charge <= 0.0f)
                {
                    _charge = 0.0f;

                    Deactivate();

                    _shieldButton.Active = false;
                }
            }
        }
        _shieldBar.fillAmount = _charge;
    }

    private IEnumerator AnimateShieldScale(float targetScale, float duration, bool activeStateAfter = true)
    {
        float time = 0.0f;
        float startScale = _shieldGO.transform.localScale.x;
        // A NaN start scale would spread into every interpolated value, so 1 is used instead.
        if (float.IsNaN(startScale))
        {
            startScale = 1.0f;
        }
        while (time < duration)
        {
            time += Time.deltaTime;
            time = Mathf.Min(time, duration);
            
            float t = time / duration;
            
            // Linear blend: growing from 0 to 2 over 0.1 s, the halfway point t = 0.5 gives scale
            // 1.
            float scale = targetScale * t + startScale * (1.0f - t);
            _shieldGO.transform.localScale = Vector3.one * scale;
            
            yield return null;
        }
        // On deactivation the shield is hidden only after the shrink finishes.
        _shieldGO.SetActive(activeStateAfter);
    }

    private void OnCollisionEnter(Collision col)
    {
        var hit = col.gameObject;
        Shootable shootable = hit.GetComponent<Shootable>();
        // Only Shootable objects on the Enemy layer take shield damage.
        if(shootable != null && hit.layer == LayerMask.NameToLayer("Enemy"))
        {
            float w = 0.0f;
            for(int i=0; i<col.contacts.Length; i++)
            {
                // The impact strength is the largest relative speed along any contact normal. At
                // level 2, a speed of 10 deals 10 × 2 × 0.3 = 6 damage.
                w = Mathf.Max(w, Mathf.Abs(Vector3.Dot(col.contacts[i].normal, col.relativeVelocity)));
            }
            shootable.CauseDamage(w*Level*_chargeMultiplier);
        }
    }

    /// <summary>
    /// Level 0 empties and locks the shield. Any higher level refills and unlocks it, fading in the
    /// HUD indicator only when the button was locked before.
    /// </summary>
    protected override void ApplyLevel()
    {
        base.ApplyLevel();
        if (Level == 0)
        {
            _charge = 0.0f;
            _shieldButton.Active = false;
            Deactivate();
        }
        else
        {
            if (!_shieldButton.Active)
            {
                HUD.FadeInShieldIndicator();
            }
            _charge = 1.0f;
            _shieldButton.Active = true;
        }
    }
}
