/*
 * Launches two rockets per level, one per socket and 0.1 s apart, at most once every 5 seconds.
 * The sockets' visibility doubles as a reload display: each socket hides as its rocket leaves, and
 * Update shows the sockets again in order as the recharge progresses.
 */
using System.Collections;
using UnityEngine;

public class RocketLauncherUpgrade : ShipUpgrade
{
    [SerializeField]
    private GameObject _rocketPrefab;
    [SerializeField]
    private GameObject[] _rocketSockets;
    
    private float _rechargeTime;
    private float _charging;

    protected override void Awake()
    {
        _rechargeTime = 5.0f;
        _charging = 0.0f;
        
        base.Awake();
    }

    public void Fire()
    {
        // _charging starts at 0, so firing needs at least one Update to push it below zero first.
        if (_charging < 0.0f)
        {
            if (gameObject.activeSelf)
            {
                StartCoroutine(LaunchRockets());
            }
            // The recharge restarts even when the object is inactive and no rockets were launched.
            _charging = _rechargeTime;
        }
    }
    
    private IEnumerator LaunchRockets()
    {
        int i = 0;
        // Launching stops at Level × 2 rockets or at the last socket, whichever comes first.
        while (i < Level * 2)
        {
            if (_rocketSockets.Length <= i) break;
            
            GameObject rocketGo = Pool.Get(_rocketPrefab, "Rocket");
            rocketGo.transform.parent = MainGameController.Instance.PlayField.transform;
            rocketGo.transform.position = _rocketSockets[i].transform.position;

            Rocket rocket = rocketGo.GetComponent<Rocket>();
            // Each rocket inherits this object's rigidbody velocity plus 4 units per second along
            // the ship's forward direction.
            rocket.Velocity = rigidbody.velocity + transform.forward*4.0f;
            _rocketSockets[i].SetActive(false);

            yield return new WaitForSeconds(0.1f);
            ++i;
        }
    }
    
    protected override void ApplyLevel()
    {
        // Hides every socket; Update then reveals only those within the current level as charge
        // allows.
        for (int i =0; i<_rocketSockets.Length; i++)
        {
            _rocketSockets[i].SetActive(false);
        }
    }

    protected void Update()
    {
        _charging -= Time.deltaTime;
        
        // t runs from 0 at firing to 1 when recharged. With 4 sockets, steps is 0.2, so socket 0
        // reappears after 1 s and socket 3 after 4 s of the 5 s recharge.
        float t = (_rechargeTime-_charging) / _rechargeTime;
        float steps = 1.0f / (_rocketSockets.Length + 1);
        for(int i=0; i<_rocketSockets.Length; i++)
        {
            if (i < Level*2 && t > (i+1)*steps)
            {
                _rocketSockets[i].SetActive(true);
            }
        }
    }
}
