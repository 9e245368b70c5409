/*
 * Makes the object drift around its start position. Each frame it accelerates toward a random
 * point within _moveRadius of that start and damps its velocity. It picks a new point once its
 * squared distance to the current point drops below _threshold.
 */
using UnityEngine;

public class MenuDrone : MonoBehaviour
{
	[SerializeField] private	float	_moveRadius = 0.1f;

	
	private Vector3 _targetPosition;
	private Vector3 _tempTarget;
	
	private	Vector3 _velocity = Vector3.zero;
	private	float _threshold = 0.001f;
	
	[SerializeField] private float _accel = 0.1f;
	private	float _damping = 0.8f;
	
	// Use this for initialization
	void Start ()
	{
		_targetPosition = gameObject.transform.position;
		_tempTarget = _targetPosition;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if ((transform.position - _tempTarget).sqrMagnitude < _threshold)
		{
			SetNewTempTarget();
		}
		
		_velocity += (_tempTarget - transform.position).normalized * _accel * Time.deltaTime;
		// Raising _damping to the power deltaTime keeps the damping independent of frame rate:
		// velocity falls to 0.8 of itself per second, however many frames that second holds.
		_velocity *= Mathf.Pow(_damping, Time.deltaTime);
		
		transform.position += _velocity * Time.deltaTime;
	}
	
	void SetNewTempTarget() {
		_tempTarget = _targetPosition + Random.insideUnitSphere * _moveRadius;
	}
}
