using UnityEngine;

public class FollowShipCameraController : MonoBehaviour {

    const float _cameraFov = 30;

    Vector3 _lerpTarget;

    float _scaleFactor = 0.6f;

	// Use this for initialization
	void Start () {
        camera.fieldOfView = _cameraFov;
        // The play field's centre in its own space, like the targets Update eases to.
        _lerpTarget = Vector3.zero;
    }
	
	// Update is called once per frame
	void Update () {

        // The field of view is set again every frame so it stays at 30.
        if(camera.fieldOfView != _cameraFov)
        {
            camera.fieldOfView = _cameraFov;
        }

        GameObject ship = MainGameController.Instance.SpaceShip;
        if(ship != null)
        {
            Vector3 shipPos = ship.transform.localPosition;
            // The ship offset is scaled down, and x is also scaled by screen height over width, so
            // the camera only partly follows the ship.
            shipPos.z *= _scaleFactor;
            shipPos.x *= _scaleFactor * Screen.height / Screen.width ;
            // The camera eases toward the target, covering about 5·deltaTime of the gap each
            // frame.
            _lerpTarget = Vector3.Lerp(_lerpTarget, shipPos, Time.deltaTime * 5);
            camera.transform.LookAt(MainGameController.Instance.PlayField.transform.TransformPoint( _lerpTarget), Vector3.forward);
        }
	}
}
