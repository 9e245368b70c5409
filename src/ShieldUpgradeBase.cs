/*
 * Switches the ship between its shielded and unshielded materials by level. It also shows a glow
 * whose blue tint scales with level and equals the base colour at level 8.
 */
using UnityEngine;

public class ShieldUpgradeBase : ShipUpgrade
{
    [SerializeField]
    private Material _spaceShipShieldMat;
    [SerializeField]
    private Material _spaceShipNoShieldMat;

    [SerializeField]
    private GameObject _shieldGlow;
    
    protected override void Awake()
    {
        base.Awake();
    }
    
    protected override void ApplyLevel()
    {
        base.ApplyLevel();
        
        if (Level == 0)
        {
            _shieldGlow.SetActive(false);
            gameObject.renderer.sharedMaterial = _spaceShipNoShieldMat;
        }
        else
        {
            _shieldGlow.SetActive(true);
            // Editing a sharedMaterial changes the colour for every renderer that uses that
            // material.
            _shieldGlow.renderer.sharedMaterial.color = new Color(120.0f/255.0f, 200.0f/255.0f, 250.0f/255.0f) * Level / 8.0f;
            gameObject.renderer.sharedMaterial = _spaceShipShieldMat;
        }
    }
}
