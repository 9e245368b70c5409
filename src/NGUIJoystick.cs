/*
 * On-screen joystick driven by NGUI press and drag events, which move a thumb sprite inside a
 * circle. Value is the thumb offset divided by the circle radius, so each axis lies in -1..1 and
 * the vector's length is at most 1.
 */
using UnityEngine;

public class NGUIJoystick : MonoBehaviour
{
    [SerializeField] private UISprite _thumb;

    public bool Pressed { get; private set; }
    public Vector2 Value
    {
        get
        {
            return new Vector2(_thumb.transform.localPosition.x, _thumb.transform.localPosition.y) / MaxRadius;
        }
    }

    private UIWidget Widget
    {
        get
        {
            return GetComponent<UIWidget>();
        }
    }

    private float MaxRadius
    {
        get
        {
            // The radius is 40% of the widget width, so a width of 200 gives 80. The 0.001 floor
            // keeps Value's division finite.
            float maxRadius = Widget.width * 0.5f * 0.8f;
            maxRadius = Mathf.Max(maxRadius, 0.001f);
            return maxRadius;
        }
    }

    public void OnPress(bool down)
    {
        Pressed = down;

        // Change color
        if (down)
        {
            Widget.color = new Color(1, 1, 1, 0.1f);
        }
        else
        {
            // Releasing the joystick recenters the thumb, so Value then returns zero.
            Widget.color = new Color(1, 1, 1, 0.4f);

            // Reset thumb position
            Vector3 pos = _thumb.transform.localPosition;
            pos.x = 0;
            pos.y = 0;
            _thumb.transform.localPosition = pos;
        }
    }

    public void OnDrag(Vector2 delta)
    {
        // Converts the screen-pixel drag into UI units using the first UIRoot's active height.
        Vector2 dragPos = delta * UIRoot.list[0].activeHeight / Screen.height;

        Vector3 thumbPos = _thumb.transform.localPosition;
        thumbPos.x += dragPos.x;
        thumbPos.y += dragPos.y;

        float radius = thumbPos.magnitude;
        // Clamps the thumb to MaxRadius while keeping its direction. A thumb exactly at the centre
        // gives 0/0, which the NaN check resets to zero.
        thumbPos = thumbPos / radius * Mathf.Min(radius, MaxRadius);

        if(float.IsNaN(thumbPos.x) || float.IsNaN(thumbPos.y) || float.IsNaN(thumbPos.z))
        {
            thumbPos = Vector3.zero;
        }

        _thumb.transform.localPosition = thumbPos;
    }
}
