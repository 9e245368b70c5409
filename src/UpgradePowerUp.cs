/*
 * Power-up tied to an Upgrade asset, exposing the upgrade's colour, identifier and title. After
 * the base update, it turns its billboard to face the same way as the main camera.
 */
using UnityEngine;

public class UpgradePowerUp : PowerUp
{
    [SerializeField]
    private Upgrade _upgrade;
    [SerializeField]
    private GameObject _billboard;



    protected override void Update()
    {
        base.Update();

        // Looking at a point one unit along the camera's forward axis aligns the billboard with
        // the camera's view direction and up vector.
        _billboard.transform.LookAt(_billboard.transform.position+Camera.main.transform.forward, Camera.main.transform.up);
    }

    public Color Color {
        get{ return _upgrade._color;}
    }

    public string Identifier
    {
        get { return _upgrade._identifier; }
    }

    public string Title
    {
        get { return _upgrade._title; }
    }
}
