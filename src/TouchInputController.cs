/*
 * Each frame reads two HUD joysticks: the left one fires the ship's guns and the right one drives
 * the thrusters. Both stick directions are first converted from screen space to play-field
 * directions. The next wave is created once, on the first frame in which both sticks have been
 * used at least once.
 */
using UnityEngine;

[RequireComponent(typeof(SpaceShip))]
public class TouchInputController : MonoBehaviour
{    
    private NGUIJoystick LeftJoystick
    {
        get
        {
            return HUD.LeftJoyStick != null ? HUD.LeftJoyStick.GetComponent<NGUIJoystick>() : null;
        }
    }
    
    private NGUIJoystick RightJoystick
    {
        get
        {
            return HUD.RightJoyStick != null ? HUD.RightJoyStick.GetComponent<NGUIJoystick>() : null;
        }
    }
    
    private void Update()
    {
        SpaceShip spaceShip = GetComponent<SpaceShip>();
        
        // Recorded before this frame's input, so the wave trigger fires only on the frame the
        // second stick is first used.
        bool wasNotReady = !(_shootTouched && _steerTouched);
        if (LeftJoystick)
        {
            // Deflections of 0.02 or less don't steer the aim. A pressed stick near centre still
            // fires straight along the ship's facing.
            if (LeftJoystick.Value.magnitude > 0.02f)
            {
                Vector2 firedir = LeftJoystick.Value;
                firedir = TransformDir(firedir);
                spaceShip.Fire(firedir);
                HUD.FadeOutShootIndicator();
                _shootTouched = true;
            }
            else if(LeftJoystick.Pressed)
            {
                Vector3 firedir = transform.forward;
                Vector2 firedir2d = new Vector2(firedir.x, firedir.z);
                spaceShip.Fire(firedir2d);
                HUD.FadeOutShootIndicator();
                _shootTouched = true;
            }
        }
        // Any deflection of 0.1 or less, or a missing stick, sends a zero thrust vector instead.
        if (RightJoystick && RightJoystick.Value.magnitude > 0.1f)
        {
            Vector2 dir = RightJoystick.Value;
            dir = TransformDir(dir);
            spaceShip.GetComponent<ThrusterUpgrade>().Thrust(dir);
            HUD.FadeOutSteerIndicator();
            _steerTouched = true;
        }
        else
        {
            spaceShip.GetComponent<ThrusterUpgrade>().Thrust(Vector2.zero);
        }
        
        if (wasNotReady && (_shootTouched && _steerTouched))
        {
            MainGameController.Instance.CreateNextWave();
        }
    }
    
    /// <summary>
    /// Projects a stick direction through the camera onto the play-field plane so that up on screen
    /// matches the plane's visual direction under perspective. It casts a ray through a point one
    /// pixel from the ship's screen position along the stick and takes the hit's offset from the
    /// ship in play-field x/z. That offset is normalised and rescaled by the stick's magnitude, so
    /// deflection strength is kept.
    /// </summary>
    private Vector2 TransformDir(Vector2 dir)
    {
        SpaceShip spaceShip = GetComponent<SpaceShip>();
        GameObject playField = MainGameController.Instance.PlayField;
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(spaceShip.transform.position);
        Ray ray = Camera.main.ScreenPointToRay(screenPoint + new Vector3(dir.x, dir.y, 0).normalized);
        Vector3 worldPoint = CalnetiaMath.RayPlaneIntersection(ray, playField.transform.position, playField.transform.up.normalized);
        Vector3 pos = worldPoint - spaceShip.transform.position;
        pos = playField.transform.InverseTransformDirection(pos);
        Vector2 result = new Vector2(pos.x, pos.z).normalized * dir.magnitude;
        return result;
    }
    
    private bool _steerTouched = false;
    private bool _shootTouched = false;
}
