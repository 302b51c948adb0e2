/*
 * Moves a unit with Unity's NavMeshAgent. The manager's BehaviorUpdate event drives the order
 * logic: Patrol cycles through the unit's waypoints with an idle pause between legs, and Move
 * walks them once and then sends GoIdle. The public Move and Jump methods set currentMoveTarget
 * and start the StartMove coroutine, which sets the agent destination, waits for the path, sends
 * OnMoving and sets the agent speed. Update watches the remaining distance and stalls and sends
 * OnMoveComplete, which clears moving so the next waypoint can be issued; when not moving, Update
 * turns toward a look target.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MoveUnitNavMesh : UnitBehavior
{
	bool moving;
	bool pathingCheckComplete;
	bool looking;
	bool walking;
	
	NavMeshAgent myNavAgent;
	
	int pathingAttemptLimit = 10;
	int pathingAttempts;
	
	float zeroVelocityTimer;
	float zeroVelocityTimerLimit = 0.75f;
	
	UnitStats myStats;
	
	int currentWaypoint;
	
	/// <summary>
	/// Starts at the limit, so the first Patrol tick moves at once instead of idling two seconds
	/// first.
	/// </summary>
	float patrolIdleTimer = 2;
	float patrolIdleTimerLimit = 2;
	
	Vector3 currentMoveTarget;
	Vector3 currentLookTarget;
	
	float obstacleAvoidanceTimer;
	public float avoidObstacleRadius = 1;
	public float avoidObstaclesDistance = 2;
	public float avoidObstaclesForce = 2;
	
	RaycastHit rch;

	bool hasOriginalTarget;
	Vector3 originalTarget;
	
	Transform thisTransform;
	
	Rigidbody myRigidBody;
	
	// Use this for initialization
	void Start ()
	{
		MyManager = GetComponent<BaseManager>();
		
		myStats = MyManager.thisUnitStats;
		
		currentWaypoint = 0;
		
		myNavAgent = ((NavMeshAgent)GetComponent(typeof(NavMeshAgent)));
		
		myRigidBody = gameObject.GetComponent<Rigidbody>();
		
		thisTransform = transform;
		
		if (MyManager == null)
		{
			Debug.Log("Warning No BaseManager on " + gameObject.name);
			return;
		}
		
		MyManager.BehaviorUpdate += UnitBehaviorUpdate;
		
	}
	
	protected override void UnitBehaviorUpdate (object sender, int bubble)
	{
		if (MyManager.NotDeadYet())
		{
			switch (MyManager.CurrentUnitOrder())
			{
				case UnitOrderTypes.Patrol:
					
					if (!moving && myStats.waypoints.Length > 0)
					{
						// The pause only builds while moving is false, so the 2 s idle counts from
						// arrival at a waypoint.
						if (patrolIdleTimer >= patrolIdleTimerLimit)
						{
							patrolIdleTimer = 0;
							
							currentWaypoint++;
							
							// The index is bumped before moving, so with 3 waypoints and index 0
							// the legs go 1, 2, 0, 1 and so on. With a single waypoint the index
							// wraps to 0 every time and GoIdle is also sent.
							if (currentWaypoint >= myStats.waypoints.Length)
							{
								if (myStats.waypoints.Length == 1)
								{
									MyManager.SendMessage("GoIdle", SendMessageOptions.DontRequireReceiver);
								}
							
								currentWaypoint = 0;
							}
							
							
							MoveToPos(myStats.waypoints[currentWaypoint]);
						}
						else
						{
							patrolIdleTimer += Time.deltaTime;
						}
					}
					
					break;
					
				case UnitOrderTypes.Move:
					
					if (!moving && myStats.waypoints != null && myStats.waypoints.Length > 0)
					{
						// Each idle tick sends the unit to waypoints[currentWaypoint] and then
						// advances. With 2 waypoints the legs are 0 and 1, and the following tick
						// sends GoIdle and resets the index to 0.
						if (currentWaypoint >= myStats.waypoints.Length)
						{
							MyManager.SendMessage("GoIdle", SendMessageOptions.DontRequireReceiver);
						
							currentWaypoint = 0;
							
							break;
						}
						
						MoveToPos(myStats.waypoints[currentWaypoint]);
						
						currentWaypoint++;
					}
					
					break;
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (moving)
		{
			// remainingDistance is not checked while the agent is still computing the path.
			if (!myNavAgent.pathPending)
			{
				float distToTarget = myNavAgent.remainingDistance;
				
				// Counts as arrival only when the path is complete and within 0.2 units. The
				// Infinity test rules out a distance the agent does not know yet.
				if (distToTarget != Mathf.Infinity &&
				myNavAgent.pathStatus == NavMeshPathStatus.PathComplete &&
				distToTarget <= 0.2f)
				{
					SendMessage("OnMoveComplete");
				}
				else
				{
					// Within 5 units, a speed at or below 0.15 that adds up to 0.75 s also counts
					// as arrival, so a unit that stops short of the point still finishes. The
					// return skips the slow-down check while the unit is stalled.
					if (distToTarget <= 5)
					{
						if (myNavAgent.velocity.magnitude <= 0.15f)
						{
							zeroVelocityTimer += Time.deltaTime;
							
							if (zeroVelocityTimer >= zeroVelocityTimerLimit)
							{
								zeroVelocityTimer = 0;
								
								SendMessage("OnMoveComplete");
							}
							
							return;
						}
					}
					
					// In the last unit of distance, a full-speed unit is told to slow down.
					if ((distToTarget <= 1) && (MyManager.CurrentUnitMovementState() == UnitMovementStates.Moving))
					{
						gameObject.SendMessage("OrderMoveSlow");
					}
				}
			}
		}
		else if (looking)
		{
			// Vector3.zero means there is no look target, and looking is dropped.
			if (currentLookTarget != Vector3.zero)
			{
				Vector3 relativePos = (currentLookTarget - thisTransform.position).normalized;

				try
				{
					// Turns by at most 5 * deltaTime radians per frame. An exception is only
					// logged, and the turn is tried again next frame.
					thisTransform.rotation = Quaternion.LookRotation(Vector3.RotateTowards(thisTransform.forward, relativePos, Time.deltaTime * 5, 0));
				}
				catch (Exception e)
				{
					Debug.LogWarning(e.Message);
				}
				
				// Looking ends once FacingCheck passes with 15 as its tolerance argument.
				if (MyManager.FacingCheck(currentLookTarget, thisTransform, 15f))
				{
					looking = false;
				}
			}
			else
			{
				looking = false;
			}
		}
	}
	
	public void JumpToWorldPos(Vector3 targetPos)
	{
		// The agent is disabled so the tween can move the transform. OnJumpComplete turns it back
		// on and sends OnMoveComplete.
		myNavAgent.enabled = false;
		
		currentMoveTarget = targetPos;
		
		Vector3 jumpUpPos = targetPos;
		jumpUpPos.y += 0.5f;
		
		Vector3 jumpFromPos = thisTransform.position;
		
		Vector3 vectorFromAToB = jumpUpPos - jumpFromPos;
		
		vectorFromAToB = vectorFromAToB.normalized;
		
		Vector3 midPos = jumpFromPos + (vectorFromAToB * (Vector3.Distance(jumpFromPos, jumpUpPos) / 2));
		// The arc's midpoint is raised by the larger of 18% of the distance or 4 units. At 30
		// units that is 5.4; at 10 units, 1.8 loses to 4.
		midPos.y += Mathf.Max(0.18f * Vector3.Distance(jumpFromPos, jumpUpPos), 4);
		
		Vector3[] iTweenPath = new Vector3[2];
		iTweenPath[0] = midPos;
		iTweenPath[1] = jumpUpPos;
		
		if (myRigidBody != null)
		{
			myRigidBody.interpolation = RigidbodyInterpolation.Interpolate;
		}
				
		// If a moveto tween is already running, no second tween is started. The agent stays
		// disabled until the running tween completes.
		if (iTween.Count(gameObject, "moveto") == 0)
		{
			iTween.MoveTo(gameObject, iTween.Hash("speed", 15.0f, "path", iTweenPath, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnJumpComplete", "oncompletetarget", gameObject));
		}
	}
	
	void OnJumpComplete()
	{
		myNavAgent.enabled = true;
		
		if (myRigidBody != null)
		{
			myRigidBody.interpolation = RigidbodyInterpolation.None;
		}
		
		SendMessage("OnMoveComplete");
	}
	
	public void JumpToScreenPos(Vector3 targetPos)
	{
		// Raycasts from the screen point against the walkable and T4M layers, then places the unit
		// 2.5 units above the hit before pathing there.
		Ray ray = Camera.main.ScreenPointToRay(targetPos);
		RaycastHit rch;
		int layerMask = (1 << Globals.layerWalkable) + (1 << Globals.layerT4M);
		
		if (Physics.Raycast(ray, out rch, Mathf.Infinity, layerMask))
		{
			currentMoveTarget = rch.point;
			
			Vector3 lookupPos = rch.point;
			
			lookupPos.y += 2.5f;
			
			thisTransform.position = lookupPos;
			
			StartCoroutine(StartMove());
		}
	}
	
	public void MoveToScreenPos(Vector3 targetPos)
	{
		// Returns while the agent is disabled, as it is during a jump.
		if (!myNavAgent.enabled)
		{
			return;
		}
		
		Ray ray = Camera.main.ScreenPointToRay(targetPos);
		RaycastHit rch;
		int layerMask = (1 << Globals.layerWalkable) + (1 << Globals.layerT4M);
		
		if (Physics.Raycast(ray, out rch, Mathf.Infinity, layerMask))
		{
			currentMoveTarget = rch.point;
			originalTarget = rch.point;
			pathingCheckComplete = false;
			
			StartCoroutine(StartMove());
		}
	}
	
	/// <summary>
	/// Waypoint legs set only currentMoveTarget and leave originalTarget unchanged.
	/// </summary>
	void MoveToPos(Vector3 target)
	{
		if (!myNavAgent.enabled)
		{
			return;
		}
		
		currentMoveTarget = target;
		pathingCheckComplete = false;
		
		StartCoroutine(StartMove());
	}
	
	void MoveToPos(Transform target)
	{
		if (!myNavAgent.enabled)
		{
			return;
		}
		
		originalTarget = target.position;
		currentMoveTarget = target.position;
		pathingCheckComplete = false;
		
		StartCoroutine(StartMove());
	}
	
	/// <summary>
	/// The range wrappers all head for the target's own position; no range offset is applied here.
	/// </summary>
	public void MoveToWaypoint(Transform target)
	{
		pathingCheckComplete = false;
		
		MoveToPos(target);
	}
	
	public void MoveIntoMeleeRange(Transform target)
	{
		pathingCheckComplete = false;
		
		MoveToPos(target);
	}
	
	public void MoveIntoIncapacitateRange(Transform target)
	{
		pathingCheckComplete = false;
		
		MoveToPos(target);
	}
	
	public void MoveIntoHealingRange(Transform target)
	{
		pathingCheckComplete = false;
		
		MoveToPos(target);
	}
	
	public void MoveIntoMountRange(Transform target)
	{
		pathingCheckComplete = false;
		
		MoveToPos(target);
	}
	
	public void MoveIntoGrenadeRange(Vector3 target)
	{
		if (!myNavAgent.enabled)
		{
			return;
		}
		
		originalTarget = target;
		currentMoveTarget = target;
		pathingCheckComplete = false;
		
		StartCoroutine(StartMove());
	}
	
	/// <summary>
	/// If the manager finds cover in line with the target, the cover is told and the unit heads to
	/// the cover instead.
	/// </summary>
	public void MoveIntoWeaponRange(Transform target)
	{
		Cover tempCover = MyManager.TargetInLineWithCover(target);
		
		if (tempCover != null)
		{
			tempCover.SendMessage("HeadingToCover", gameObject, SendMessageOptions.DontRequireReceiver);
			
			target = tempCover.transform;
		}
		
		MoveToPos(target);
	}
	
	public void MoveToCover(Transform target)
	{
		if (!myNavAgent.enabled)
		{
			return;
		}
		
		// A null target makes the cover search relative to the unit's own transform.
		if (target == null)
		{
			target = thisTransform;
		}
		
		Cover tempCover = MyManager.TargetInLineWithCover(target);
		
		Vector3 coverTargetPos = thisTransform.position;
		
		if (tempCover != null)
		{
			tempCover.SendMessage("HeadingToCover", gameObject, SendMessageOptions.DontRequireReceiver);
			
			coverTargetPos = tempCover.transform.position;
		}
		else
		{
			// With no cover the unit goes prone and does not move.
			SendMessage("GoProne");
			
			return;
		}
		
		SendMessage("MoveToCoverFinal");
		
		originalTarget = coverTargetPos;
		currentMoveTarget = coverTargetPos;
		pathingCheckComplete = false;
		
		StartCoroutine(StartMove());
	}
	
	public void RotateTowardsTarget()
	{
		// Stores the target's position at this moment; later movement of the target is not
		// followed.
		Transform target = MyManager.CurrentUnitTarget();
		
		looking = true;
		
		currentLookTarget = target.position;
	}
	
	public void RotateTowardsPoint(Vector3 input)
	{
		currentLookTarget = input;
		
		looking = true;
	}
	
	
	IEnumerator StartMove()
	{	
		// A zero target means there is nowhere to go, so nothing starts.
		if (currentMoveTarget != Vector3.zero)
		{
			pathingAttempts = 0;
			moving = true;
			pathingCheckComplete = false;
			
			if (myNavAgent == null)
			{
				myNavAgent = GetComponent<NavMeshAgent>();
			}
			
			myNavAgent.destination = currentMoveTarget;
			
			Vector3 oldMoveTarget = currentMoveTarget;
			
			// Polls every 0.2 s. If a later call changes currentMoveTarget, this coroutine exits,
			// so only the newest move sends OnMoving and sets the speed.
			while (oldMoveTarget == currentMoveTarget && myNavAgent != null && myNavAgent.pathPending)
			{
				yield return new WaitForSeconds(0.2f);
			}
			
			if (myNavAgent == null)
			{
				yield break;
			}
			else if (oldMoveTarget != currentMoveTarget)
			{
				yield break;
			}
			
			SendMessage("OnMoving");
			
			if (MyManager.CurrentUnitMovementState() == UnitMovementStates.MovingSlow || MyManager.CurrentUnitMovementState() == UnitMovementStates.MovingStealth)
			{
				// Slow and stealth movement run at half the stat speed, for example 6 becomes 3.
				myNavAgent.speed = myStats.speed / 2;
			}
			else
			{
				myNavAgent.speed = myStats.speed;
			}
		}
	}
	
	void StopMoving ()
	{
		moving = false;
		
		// Stop is only called when the agent holds a path.
		if (myNavAgent.hasPath)
		{
			myNavAgent.Stop();
		}
	}
	
	void OnTurnComplete()
	{
	}
	
	/// <summary>
	/// Reached by SendMessage from Update and OnJumpComplete; clearing moving lets the order logic
	/// issue the next leg.
	/// </summary>
	public void OnMoveComplete()
	{
		StopMoving();
	}
}
