/*
 * Every frame pushes active asteroids away from the field generator and pulls active power-ups
 * toward it. The force fades quadratically, from full at the minimum radius to zero at a maximum
 * radius that grows with level. Each object that feels a force gets a tractor beam parented to the
 * ship, tracked in a dictionary keyed by that object. The beam is destroyed when the object falls
 * out of range or is returned to its pool. Level 0 hides the emitter, and higher levels brighten
 * the glow material.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class GravitonFieldGeneratorUpgrade : ShipUpgrade
{
    [SerializeField]
    private GameObject _emitterGo;
    [SerializeField]
    private GameObject _glowGo;
    [SerializeField]
    private Material _tractorBeamMaterial;

    private float _forceMultiplier = 0.1f;

    private float _minRadius = 1.0f;
    /// <summary>
    /// The reach grows by half a unit per level, so level 2 gives 1 + 0.5 × 2 = 2.0.
    /// </summary>
    private float MaxRadius
    {
        get
        {
            return _minRadius + 0.5f * Level;
        }
    }
    
    /// <summary>
    /// Maps each affected object to its beam, so each object gets only one beam and the beam can be
    /// found again for removal.
    /// </summary>
    private Dictionary<GameObject, GameObject> _affectedAsteroids = new Dictionary<GameObject, GameObject>();
    
    private void Update()
    {
        if (MainGameController.Instance == null || MainGameController.Instance.gameObject == null)
        {
            return;
        }
        
        LinkedList<GameObject> asteroids = MainGameController.Instance.ActiveAsteroids;
        ProcessObjects(asteroids, 1.0f);
        
        List<GameObject> powerUps = PowerUpManager.Instance.GetActivePowerUpObjects();
        ProcessObjects(powerUps, -1.0f);
    }
    
    private void ProcessObjects(ICollection<GameObject> gameObjects, float typeMultiplier)
    {
        if (gameObjects == null)
        {
            return;
        }
        
        foreach (var asteroid in gameObjects)
        {
            if (asteroid == null) continue;
            
            Vector3 gravityDir = asteroid.transform.position - gameObject.transform.position;
            float dist = gravityDir.magnitude;
            Vector3 gravityDirNormalized = gravityDir / dist;
            
            // Example at level 2 (MaxRadius 2) with dist 1.5: 1 − 0.5/1 = 0.5, squared 0.25, ×
            // level 2 = 0.5, × 0.1 = 0.05. Objects closer than the minimum radius clamp to full
            // strength, and objects past MaxRadius clamp to 0 and get no force.
            float gravityMultiplier = 1.0f - (dist - _minRadius) / (MaxRadius - _minRadius);
            gravityMultiplier = Mathf.Min(1.0f, Mathf.Max(0.0f, gravityMultiplier));
            gravityMultiplier = gravityMultiplier * gravityMultiplier;
            gravityMultiplier = gravityMultiplier * Level;
            gravityMultiplier = gravityMultiplier * _forceMultiplier;
            
            if (gravityMultiplier > 0.0f)
            {
                // gravityDir points from the generator to the object, so typeMultiplier 1 pushes
                // the object outward and −1 pulls it in. Scaling by deltaTime keeps the push per
                // second steady across frame rates.
                asteroid.rigidbody.AddForce(Time.deltaTime * gravityMultiplier * gravityDirNormalized * typeMultiplier);
                
                if(!_affectedAsteroids.ContainsKey(asteroid))
                {
                    var beam = new GameObject("tractorBeam", typeof(TractorBeam));
                    beam.renderer.sharedMaterial = _tractorBeamMaterial;
                    beam.GetComponent<TractorBeam>().Target = asteroid;
                    beam.transform.parent = MainGameController.Instance.SpaceShip.transform;
                    beam.transform.localPosition = Vector3.zero;
                    _affectedAsteroids[asteroid] = beam;
                }
            }
            else
            {
                if (_affectedAsteroids.ContainsKey(asteroid))
                {
                    GameObject.Destroy(_affectedAsteroids[asteroid]);
                    _affectedAsteroids.Remove(asteroid);
                }
            }
        }
        
        // The keys are copied into an array first, because entries are removed inside the loop and
        // a dictionary can't be changed while its keys are enumerated.
        GameObject[] beingdeleted = new GameObject[_affectedAsteroids.Count];
        _affectedAsteroids.Keys.CopyTo(beingdeleted, 0);
        foreach(GameObject go in beingdeleted)
        {
            // Objects that went back to the pool lose their beams here even if they were never
            // seen out of range. This requires every tracked object to carry a Poolable.
            if (go.GetComponent<Poolable>().Pooled)
            {
                GameObject.Destroy(_affectedAsteroids[go]);
                _affectedAsteroids.Remove(go);
            }
        }
    }
    
    protected override void ApplyLevel()
    {
        base.ApplyLevel();
        if (Level == 0)
        {
            _emitterGo.SetActive(false);
        }
        else
        {
            _emitterGo.SetActive(true);
            // The glow colour scales linearly with level and matches the base green tint at level
            // 8. Changing a sharedMaterial affects every renderer that uses it.
            _glowGo.renderer.sharedMaterial.color = new Color(120.0f/255.0f, 255.0f/255.0f, 120.0f/255.0f) * Level / 8.0f;
        }
    }
}
