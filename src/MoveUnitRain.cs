/*
 * Moves a unit through a RAIN agent's PathManager, with the same Patrol and Move waypoint handling
 * as the order tick. StartMove hands the shared move target to the path manager and sets moving.
 * Each frame, Update first requests a path until it is valid, retrying with a nearer target up to
 * the attempt limit, and sets the agent's max speed from the movement state. It then calls MoveTo
 * each frame until that reports arrival. Looking runs through PathManager.LookAt, and
 * OnMoveComplete either re-sends originalTarget when hasOriginalTarget is set or retargets to the
 * current position.
 */
using UnityEngine;

using System;
using RAIN.Core;
using RAIN.Path;

public class MoveUnitRain : UnitBehavior
{
	bool moving;
	bool pathingCheckComplete;
	bool looking;
	bool walking;
	
	/// <summary>
	/// Created once in Start and reused. The move methods set VectorTarget, and StartMove assigns
	/// this object to the path manager, so it must exist before any move call.
	/// </summary>
	RAIN.Path.MoveLookTarget currentMoveTarget;
	
	int pathingAttemptLimit = 10;
	int pathingAttempts;
	
	float zeroVelocityTimer;
	float zeroVelocityTimerLimit = 0.75f;
	
	RAIN.Path.PathBase currentPath;
	
	UnitStats myStats;
	
	int currentWaypoint;
	
	/// <summary>
	/// Starts at the limit, so the first Patrol tick moves without idling first.
	/// </summary>
	float patrolIdleTimer = 2;
	float patrolIdleTimerLimit = 2;
	
	Vector3 currentLookTarget;
	
	float obstacleAvoidanceTimer;
	public float avoidObstacleRadius = 1;
	public float avoidObstaclesDistance = 2;
	public float avoidObstaclesForce = 2;
	
	RaycastHit rch;
	
	protected RAIN.Path.PathManager MyPathManager;
	protected RAINAgent MyAgent;
	
	bool hasOriginalTarget;
	Vector3 originalTarget;
	
	Transform thisTransform;
	
	CharacterController myController;
	
	Rigidbody myRigidBody;
	
	// Use this for initialization
	void Start ()
	{
		MyManager = GetComponent<BaseManager>();
		
		myStats = MyManager.thisUnitStats;
		
		currentWaypoint = 0;
		
		myController = gameObject.GetComponent<CharacterController>();
		
		myRigidBody = gameObject.GetComponent<Rigidbody>();
		
		thisTransform = transform;
		
		if (MyManager == null)
		{
			Debug.Log("Warning No BaseManager on " + gameObject.name);
			return;
		}
		
		MyManager.BehaviorUpdate += UnitBehaviorUpdate;
		
		// Without a RAINAgent, MyPathManager stays null.
		MyAgent = GetComponent<RAINAgent>();
		
		if (MyAgent != null)
		{
			MyPathManager = MyAgent.Agent.PathManager;
	
			if (MyPathManager == null)
			{
				Debug.Log("Warning No PathManager on " + gameObject.name + " or its children");
			}
		}
		
		currentMoveTarget = new MoveLookTarget();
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
						if (patrolIdleTimer >= patrolIdleTimerLimit)
						{
							patrolIdleTimer = 0;
							
							// The index is bumped before moving, so with 3 waypoints the legs go
							// 1, 2, 0 and so on. A single waypoint also sends GoIdle every time it
							// wraps.
							currentWaypoint++;
							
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
						// The index is not reset here, so GoIdle is sent on every idle tick for as
						// long as the Move order stays active past the last waypoint.
						if (currentWaypoint >= myStats.waypoints.Length)
						{
							MyManager.SendMessage("GoIdle", SendMessageOptions.DontRequireReceiver);
							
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
			// Update does nothing while the controller is disabled, which is the case during a
			// jump.
			if (myController == null)
			{
				return;
			}
			
			if (!myController.enabled)
			{
				return;
			}
			
			if (MyAgent == null)
			{
				return;
			}
			
			// Phase one asks the path manager for a path. Phase two, the else branch, walks it.
			if (!pathingCheckComplete)
			{
				currentPath = MyAgent.Agent.actionContext.GetContextItem<RAIN.Path.PathBase>("__pathToTarget");
				
				// The attempt is only counted and the path examined when this call returns true.
				if (MyPathManager.GetPathToMoveTarget(MyAgent.Agent, Time.deltaTime, true, out currentPath))
				{
					if (name[0] == 'M')
					{
						Debug.Log("Player");
					}
					
					pathingAttempts++;
					
					if (currentPath != null && currentPath.IsValid())
					{
						SendMessage("OnMoving");
						
						pathingCheckComplete = true;
						
						// Moving gives full stat speed, and slow or stealth give half. Any other
						// state ends the move at once with OnMoveComplete.
						if (MyManager.CurrentUnitMovementState() == UnitMovementStates.Moving)
						{
							MyAgent.maxSpeed = myStats.speed;
						}
						else if (MyManager.CurrentUnitMovementState() == UnitMovementStates.MovingSlow || MyManager.CurrentUnitMovementState() == UnitMovementStates.MovingStealth)
						{
							MyAgent.maxSpeed = myStats.speed / 2;
						}
						else
						{
							moving = false;
							pathingCheckComplete = false;
							pathingAttempts = 0;
							
							SendMessage("OnMoveComplete");
						}
					}
					else
					{
						Debug.Log("path is not valid, checking again");
						
						// An invalid path pulls the target 10% closer to the unit before the next
						// try. With the unit at 0 and the target at 10, the target becomes 9, then
						// 8.1, and so on.
						currentMoveTarget.VectorTarget = Vector3.Lerp(thisTransform.position, currentMoveTarget.VectorTarget, 0.9f);
						
						// Once pathingAttemptLimit (10) is reached, the move is abandoned and
						// completion is reported anyway.
						if (pathingAttempts >= pathingAttemptLimit)
						{
							pathingAttempts = 0;
							
							moving = false;
							pathingCheckComplete = false;
							
							Debug.Log("No valid path found after 10 attempts");
													
							SendMessage("OnMoveComplete");
						}
					}
				}
			}
			else
			{
				if (currentPath.IsValid())
				{
					// MoveTo returning true means arrival: the state is reset and completion is
					// sent.
					if (MyPathManager.MoveTo(MyAgent.Agent, Time.deltaTime, currentMoveTarget.VectorTarget))
					{
						pathingAttempts = 0;
						
						pathingCheckComplete = false;
						
						moving = false;
						
						SendMessage("OnMoveComplete");
					}
				

					obstacleAvoidanceTimer -= Time.deltaTime;
					
					if (avoidObstaclesDistance > 0 && ! hasOriginalTarget && obstacleAvoidanceTimer <= 0)
					{
						obstacleAvoidanceTimer = 0.2f;
						
						Vector3 obsAvoidHeight = Vector3.up / 2f;
			
						if (Physics.SphereCast (thisTransform.position + obsAvoidHeight, avoidObstacleRadius, thisTransform.forward, out rch, avoidObstaclesDistance, 1<<Globals.layerPlayerUnit | 1<<Globals.layerEnemyUnit))
						{
						}
					}
				}
				else
				{
					Debug.LogWarning("WARNING: Invalid path");
				}
			}
		}
		
		// This is not an else branch, so the unit can turn and move in the same frame, unlike the
		// NavMesh version.
		if (looking)
		{
			if (MyPathManager == null)
			{
				looking = false;
				return;
			}
			
			// LookAt returning true means the turn is done. OnTurnComplete is sent, and it is
			// handled by the empty method below.
			if (MyPathManager.LookAt(MyAgent.Agent, Time.deltaTime, currentLookTarget))
			{
				looking = false;
				
				SendMessage("OnTurnComplete", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	public void JumpToWorldPos(Vector3 targetPos)
	{
		currentMoveTarget.VectorTarget = targetPos;
		
		Vector3 jumpUpPos = targetPos;
		// Lands 2.5 units above the target. The arc's midpoint is raised by the larger of 15% of
		// the distance or 2 units, so 20 units gives 3.
		jumpUpPos.y += 2.5f;
		
		Vector3 jumpFromPos = thisTransform.position;
		
		Vector3 vectorFromAToB = jumpUpPos - jumpFromPos;
		
		vectorFromAToB = vectorFromAToB.normalized;

		Vector3 midPos = jumpFromPos + (vectorFromAToB * (Vector3.Distance(jumpFromPos, jumpUpPos) / 2));
		midPos.y += Mathf.Max(0.15f * Vector3.Distance(jumpFromPos, jumpUpPos), 2);
		
		Vector3[] iTweenPath = new Vector3[2];
		iTweenPath[0] = midPos;
		iTweenPath[1] = jumpUpPos;
		
		if (myController != null)
		{
			// The controller is disabled so the tween can move the transform; OnJumpComplete
			// re-enables it. This version sends no OnMoveComplete after the jump.
			myController.enabled = false;
		}
		
		if (myRigidBody != null)
		{
			myRigidBody.interpolation = RigidbodyInterpolation.Interpolate;
		}
				
		if (iTween.Count(gameObject, "moveto") == 0)
		{
			iTween.MoveTo(gameObject, iTween.Hash("speed", 50.0f, "path", iTweenPath, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnJumpComplete", "oncompletetarget", gameObject));
		}
	}
	
	void OnJumpComplete()
	{
		if (myController != null)
		{
			myController.enabled = true;
		}
		
		if (myRigidBody != null)
		{
			myRigidBody.interpolation = RigidbodyInterpolation.None;
		}
	}
	
	public void JumpToScreenPos(Vector3 targetPos)
	{
		// Raycasts against the walkable and T4M layers, puts the unit 2.5 units above the hit, and
		// starts pathing there.
		Ray ray = Camera.main.ScreenPointToRay(targetPos);
		RaycastHit rch;
		int layerMask = (1 << Globals.layerWalkable) + (1 << Globals.layerT4M);
		
		if (Physics.Raycast(ray, out rch, Mathf.Infinity, layerMask))
		{
			currentMoveTarget.VectorTarget = rch.point;
			
			Vector3 lookupPos = rch.point;
			
			lookupPos.y += 2.5f;
			
			thisTransform.position = lookupPos;
			
			StartMove();
		}
	}
	
	public void MoveToScreenPos(Vector3 targetPos)
	{
		Ray ray = Camera.main.ScreenPointToRay(targetPos);
		RaycastHit rch;
		int layerMask = (1 << Globals.layerWalkable) + (1 << Globals.layerT4M);
		
		if (Physics.Raycast(ray, out rch, Mathf.Infinity, layerMask))
		{
			currentMoveTarget.VectorTarget = rch.point;
			originalTarget = rch.point;
			pathingCheckComplete = false;
			
			StartMove();
		}
	}
	
	void MoveToPos(Vector3 target)
	{
		currentMoveTarget.VectorTarget = target;
		pathingCheckComplete = false;
		
		StartMove();
	}
	
	void MoveToPos(Transform target)
	{
		originalTarget = target.position;
		currentMoveTarget.VectorTarget = target.position;
		pathingCheckComplete = false;
		
		StartMove();
	}
	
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
		originalTarget = target;
		currentMoveTarget.VectorTarget = target;
		pathingCheckComplete = false;
		
		StartMove();
	}
	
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
		if (target == null)
		{
			target = thisTransform;
		}
		
		// The cover search uses the unit's own transform when no target is given.
		Cover tempCover = MyManager.TargetInLineWithCover(target);
		
		Vector3 coverTargetPos = thisTransform.position;
		
		if (tempCover != null)
		{
			tempCover.SendMessage("HeadingToCover", gameObject, SendMessageOptions.DontRequireReceiver);
			
			coverTargetPos = tempCover.transform.position;
		}
		else
		{
			// With no cover the unit goes prone and still runs a move, here to its own current
			// position.
			SendMessage("GoProne");
		}
		
		originalTarget = coverTargetPos;
		currentMoveTarget.VectorTarget = coverTargetPos;
		pathingCheckComplete = false;
		
		StartMove();
	}
	
	public void RotateTowardsTarget()
	{
		Transform target = MyManager.CurrentUnitTarget();
		
		looking = true;
		
		// The path manager is reinitialised before each look, with no agent argument, unlike
		// StartMove.
		MyPathManager.ReInit();
		
		currentLookTarget = target.position;
	}
	
	public void RotateTowardsPoint(Vector3 input)
	{
		currentLookTarget = input;
		
		looking = true;
		
		MyPathManager.ReInit();
	}
	
	/// <summary>
	/// Runs synchronously; Update does all path requests and walking after this.
	/// </summary>
	void StartMove()
	{	
		if (currentMoveTarget != null)
		{
			pathingAttempts = 0;
			moving = true;
			pathingCheckComplete = false;
			
			MyPathManager.moveTarget = currentMoveTarget;
			
			MyPathManager.ReInit(MyAgent.Agent);
		}
	}
	
	void StopMoving ()
	{
		// Retargets to the current position. Update's completion paths already clear moving before
		// they send OnMoveComplete.
		currentMoveTarget.VectorTarget = thisTransform.position;
	}
	
	void OnTurnComplete()
	{
	}
	
	public void OnMoveComplete()
	{
		// A pending originalTarget is re-sent once and the flag is cleared; otherwise the unit
		// stops where it is.
		if (hasOriginalTarget)
		{
			hasOriginalTarget = false;
			
			MoveToPos(originalTarget);
		}
		else
		{
			StopMoving();
		}
	}
}
