/*
 * Turns this object toward a tracked target and drops the target once a raycast toward it stops
 * hitting that target's own collider. Only TestForVisibilityAndAssignTarget sets a target, using
 * the same sight test, tried each frame on the target of the unit it sits on while it tracks none;
 * Update repeats that test every frame or on a timer.
 */
using UnityEngine;

public class AngleTowardsShips : MonoBehaviour {

	private Mesh collisionMesh;
	public float DetectionRange = 1000;
	public float DetectionAngle = 150;
	public float turningRadiusInRadians = 0.5f;
	
	private Transform currentTarget;
	float raycastTimerLimit = 0.5f;
	float raycastTimer;
	bool raycastTimerOn = false;

	void Start () {
	}

	void OnEnable(){
		if (currentTarget != null) {
			Debug.Log ("target " + currentTarget.name);
		} else {
			Debug.Log("no target");
		}
	}
	// Update is called once per frame
	void Update () {

		bool foundTarget = false;
		BaseManager unit = GetComponent<BaseManager>();
		if (currentTarget == null && unit != null && unit.CurrentUnitTarget() != null) {
			TestForVisibilityAndAssignTarget(unit.CurrentUnitTarget().collider);
		}

		if (currentTarget != null) {

			if(raycastTimerOn) {
				raycastTimer += Time.deltaTime;
			}

			// With the timer off the sight check runs every frame; with it on, it runs only once
			// the time collected reaches raycastTimerLimit, and the count then restarts.
			if(raycastTimerOn && raycastTimer >= raycastTimerLimit || !raycastTimerOn) {
				if(raycastTimerOn) {
					raycastTimer = 0;
				}
				RaycastHit hit;
				if (Physics.Raycast (transform.position, (currentTarget.transform.position - transform.position).normalized, out hit, DetectionRange)) {
					if (hit.collider == currentTarget.collider) {
						foundTarget = true;
					}
				}
				if(!foundTarget) {
					currentTarget = null;
				}
			}
		} 

		if(currentTarget != null) { 
			// At 0.5 radians per second and 60 fps, each frame turns the heading by about 0.0083
			// radians.
			transform.forward = Vector3.RotateTowards (transform.forward, (currentTarget.position - transform.position).normalized, turningRadiusInRadians * Time.deltaTime, 0.0F);
		}
	}

	void TestForVisibilityAndAssignTarget(Collider col) {
		RaycastHit hit;
		if (Physics.Raycast (transform.position, (col.transform.position - transform.position).normalized, out hit, DetectionRange)) {
			if (hit.collider == col) {
				currentTarget = col.transform;
			}
		}

	}
}
