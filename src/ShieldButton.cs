using UnityEngine;

/// <summary>
/// Wraps a SimpleUIButton to fade in or out when shields are activated or used
/// </summary>
public class ShieldButton : SimpleUIButton {

    [SerializeField]
    private NGUIJoystick _associatedJoystic;

    protected override void Awake() {
        base.Awake();
        // Starting inactive makes the setter dim the sprite from the first frame.
        Active = false;
    }

    public override bool Active {
        get { return base.Active; }
        set {
            base.Active = value;
            var sprite = GetComponent<UIWidget>();
            // Shows at 0.4 alpha only when active and not held. Otherwise it is dimmed to 0.1.
            if (value && !Pressed)
                sprite.color = new Color(1, 1, 1, .4f);
            else    //fade out
                sprite.color = new Color(1, 1, 1, .1f);
        }
    }

    public override void OnPress(bool down) {
        base.OnPress(down);
        var sprite = GetComponent<UIWidget>();
        // Pressing always dims the button. Releasing restores it only if it is still active.
        if (down || !Active) //fade out
            sprite.color = new Color(1, 1, 1, .1f);
        else
            sprite.color = new Color(1, 1, 1, .4f);
        HUD.FadeOutShieldIndicator();
        // Forwards the press so the joystick responds as if it were touched directly.
        _associatedJoystic.OnPress(down);
    }

    public void OnDrag(Vector2 dir) {   //the button needs this to show the joystic control, the drag does not do that otherwise...maybe we should change the collider sizes
        _associatedJoystic.OnDrag(dir);
    }
}
