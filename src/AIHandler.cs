/*
 * Drives computer-controlled sensing and targeting for one unit, subscribing to its BaseManager's
 * BehaviorUpdate in Start and unsubscribing in OnDestroy. On each update it waits a randomized
 * interval, then runs the sphere sensor, sends enemies found under the target aspect to
 * ReceiveTargetUpdate, and passes its current target to allies through SendMessage. Incoming
 * messages such as FiringOnYou, BeingSwungAt and ReceiveTargetUpdate adjust targetFocus, a score
 * that resists switching while positive, and issue OrderRangedAttack or OrderMeleeAttack to other
 * components. timeSincTargetSwap limits how often the target can change when the unit has cover,
 * is prone or is not human.
 */
using UnityEngine;
using RAIN.Core;
using RAIN.Motion;
using RAIN.Action;
using RAIN.Sensors;
using RAIN.BehaviorTrees;
using RAIN.Animation;
using RAIN.Perception.Aspects;
using RAIN.Memory;

public class AIHandler : UnitBehavior
{
	/// <summary>
	/// Aspect names passed to GetAllObjectsWithAspect to find enemies and allies.
	/// </summary>
	public string		target;
	public string		ally;
	public SphereSensor mySensor;
    public bool         heightenedAwareness = false;

	protected RAINAgent	myAgent;
	protected float		timeCounter;
	/// <summary>
	/// Starts equal to timeWaitSinceSwap, so the first swap is not delayed.
	/// </summary>
	protected float		timeSincTargetSwap = 5f;
    protected float     timeWaitSinceSwap = 5f;
	protected Transform	thisTransform;
    /// <summary>
    /// A new ranged target is ordered only when there is no current target or this value is at or
    /// below zero; it decays by 2 per second between sensor passes.
    /// </summary>
    protected float     targetFocus = 0;
    
    protected BehaviorUpdateEvent behaviorUpdate;
    private float randomSensorCheckTime = 0.5f;
	
	void Start()
	{
		MyManager = GetComponent<BaseManager>();
		if(MyManager == null)
		{
			Debug.Log("Warning No BaseManager on "+gameObject.name);
			return;
		}
        behaviorUpdate = this.UnitBehaviorUpdate;
        MyManager.BehaviorUpdate += behaviorUpdate;
		myAgent = GetComponent<RAINAgent>();
		thisTransform = transform;

        // Each unit gets its own interval between 0.4 and 0.7 seconds.
        randomSensorCheckTime = Random.Range(0.4f, 0.7f);//randomizing a bit for any given time. this should reduce the sync effect
	}

	protected override void UnitBehaviorUpdate(object sender, int bubble)
	{     
		// An AI unit whose order falls outside the listed idle-like set becomes alert, may swap
		// targets at once, and skips sensing for this update; a stunned AI unit also leaves here,
		// so the Stunned check below only affects other owners.
		if(MyManager != null && MyManager.NotDeadYet())
		{
			//function to act on AI orders
			if(MyManager.thisUnitStats.unitOwner == UnitOwnerTypes.AI 
			   && MyManager.CurrentUnitOrder() != UnitOrderTypes.Idle 
			   && MyManager.CurrentUnitOrder() != UnitOrderTypes.IdleWorking 
               && MyManager.CurrentUnitOrder() != UnitOrderTypes.Default 
               && MyManager.CurrentUnitOrder() != UnitOrderTypes.None 
                && MyManager.CurrentUnitOrder() != UnitOrderTypes.Patrol 
                && MyManager.CurrentUnitOrder() != UnitOrderTypes.Move
                && MyManager.CurrentUnitOrder() != UnitOrderTypes.Defend)//standard idle state
			{
                heightenedAwareness = true;
                timeSincTargetSwap = timeWaitSinceSwap;
				return;
			}

            if (MyManager.CurrentUnitOrder() == UnitOrderTypes.Stunned)
            {
                return;
            }
			
			// timeCounter grows only on updates that skip sensing, and CheckSenses resets it to
			// zero. At 60 frames per second and a 0.5-second interval, about 30 updates pass
			// between sensor runs, and focus decay and the swap timer advance only on those
			// updates.
			if(timeCounter > randomSensorCheckTime)//only for enemies,no friendlies dont do it, randomizing to avoid all firing at same time
			{
				CheckSenses();

				// SeekTarget runs only for alerted AI units that still have no target.
				if(heightenedAwareness && MyManager.thisUnitStats.unitOwner == UnitOwnerTypes.AI && MyManager.CurrentUnitTarget() == null)
				{
					SeekTarget();
				}
			}
			else
			{
				timeCounter += Time.deltaTime;

				if(targetFocus > 0)
				{
					targetFocus -= Time.deltaTime * 2;
				}

				if(timeSincTargetSwap < timeWaitSinceSwap)
				{
					timeSincTargetSwap += Time.deltaTime;
				}
			}
		}
	}
	
	private void VerifyWeaponTarget()
	{
		CheckSenses();
	}

	protected virtual void CheckSenses()
	{
		if(mySensor != null)
		{
			// The counter resets only when a sensor exists.
			timeCounter = 0;
			mySensor.Sense();
			CheckForEnemies();
			AllyCommunication();
		}
	}

    protected virtual void Alerted(Transform alertLocation)
    {
        heightenedAwareness = true;
		CheckSenses();

        // After sensing, the unit moves toward the alert only if it is still without a target, is
        // not stunned, and its stats allow an ally to wake it.
        if(MyManager.CurrentUnitTarget() == null && MyManager.CurrentUnitOrder() != UnitOrderTypes.Stunned && MyManager.thisUnitStats.awakeByAlly)
        {
            gameObject.SendMessage("OrderMove", alertLocation, SendMessageOptions.DontRequireReceiver);
        }
    }
	
	protected virtual void CheckForEnemies()
	{
		GameObject[] enemyArray;
		myAgent.Agent.GetAllObjectsWithAspect(target, out enemyArray);

		if(enemyArray != null)
		{
			foreach(GameObject resourceChecker in enemyArray)
			{
				BaseManager resourceCheckManager = resourceChecker.GetComponent<BaseManager>();

				if(resourceCheckManager != null)//dont have one sense i dont have a manager on. oh well
				{
					// This skips only this enemy; enemies later in the array are still checked.
					if(resourceCheckManager.CurrentUnitOrder() == UnitOrderTypes.AttackMelee && resourceCheckManager.CurrentUnitTarget() != thisTransform)
					{//circumventing the melee mess when misjudged by that unit to continue assaulting another target. that unit is a bit busy
						continue;
					}

					// Enemies that are attacking, or moving under a move order, are always
					// reported; any other enemy needs heightened awareness, or line of sight plus
					// lying within 80 degrees of this unit's facing.
					if(resourceCheckManager.CurrentUnitOrder() == UnitOrderTypes.AttackRanged || 
					   resourceCheckManager.CurrentUnitOrder() == UnitOrderTypes.AttackMelee || 
					   (resourceCheckManager.CurrentUnitOrder() == UnitOrderTypes.Move && resourceCheckManager.CurrentUnitMovementState() == UnitMovementStates.Moving))
					{
						ActOnOrdersEnemy(resourceChecker);
					}
					else if(heightenedAwareness || (MyManager.LOSCheck(resourceChecker.transform) && MyManager.FacingCheck(resourceChecker.transform.position, thisTransform, 80f)))
					{
						ActOnOrdersEnemy(resourceChecker);
					}
				}
			}
		}
        return;
	}
	
	protected virtual void ActOnOrdersAlly(GameObject ally)
	{
		// Allies learn this unit's target unless it is moving or using an item; each ally decides
		// in ActOnOrdersFromAlly whether to take it.
		switch(MyManager.CurrentUnitOrder())
		{
			case UnitOrderTypes.Move:
            case UnitOrderTypes.UseItem:
                //do nothing when these orders have success against another, and ones that are still setting up. nothing should prevent these orders however
                break;
			default://this is all orders that doesnt mean the character is going to do something as a result of the order but still has a target
				if(MyManager.CurrentUnitTarget() != null)
				{
					ally.SendMessage("ActOnOrdersFromAlly", MyManager.CurrentUnitTarget().gameObject, SendMessageOptions.DontRequireReceiver);
				}			
				break;//these are the orders where they just tell other ai what thye already know
		}
	}
	
	protected virtual void ActOnOrdersEnemy(GameObject enemy)
	{
		// A unit in melee ignores enemy reports and one using an item drops its focus; every other
		// order forwards the enemy to ReceiveTargetUpdate.
		switch(MyManager.CurrentUnitOrder())
		{
			case UnitOrderTypes.UseItem:
				targetFocus = 0;
                break;
            case UnitOrderTypes.AttackMelee:
				break;
			default:
				SendMessage("ReceiveTargetUpdate", enemy.transform);
				break;
		}
	}
	
	protected virtual void ActOnOrdersFromAlly(GameObject enemy)
	{
        // Only AI units that an ally can wake react, and they take the ally's enemy only when they
        // have no target of their own.
        if (!MyManager.thisUnitStats.awakeByAlly)
        {
            return;
        }

		if(MyManager.thisUnitStats.unitOwner == UnitOwnerTypes.AI)
		{
			switch(MyManager.CurrentUnitOrder())
			{
				case UnitOrderTypes.Move:
				case UnitOrderTypes.UseItem:
                case UnitOrderTypes.Stunned:
					targetFocus = 0;
					break;
				case UnitOrderTypes.AttackMelee:
                case UnitOrderTypes.Defend:

					break;
				default:
					if(MyManager.CurrentUnitTarget() == null)
					{
						SendMessage("ReceiveTargetUpdate", enemy.transform);
					}

					break;
			}
		}
	}
	
	protected virtual void AllyCommunication()
	{
        if(MyManager.debugMe)
        {
            Debug.Log("debug in ally communication");
        }

		GameObject[] allyArray;
		myAgent.Agent.GetAllObjectsWithAspect(ally, out allyArray);
		
		if(allyArray != null)
		{
			foreach(GameObject resourceChecker in allyArray)
			{
				// Skips this unit's own object in case the sensor lists it among the allies.
				if(!resourceChecker.Equals(gameObject))
				{
					ActOnOrdersAlly(resourceChecker);
				}
			}
		}
	}
	
	protected virtual void RequestHeal(GameObject ally)
	{
		ally.SendMessage("ConsiderHealRequest", gameObject, SendMessageOptions.DontRequireReceiver);
	}
	
	protected virtual void FiringOnYou(Transform target)
	{
		if(MyManager.CurrentUnitOrder() == UnitOrderTypes.Stunned)
		{
			return;
		}
		
		// Fire from the current target adds 10 focus. Fire from anyone else lowers focus slightly,
		// and by 50 more if the shooter is within 80 degrees of facing. For example, focus 30
		// drops to -20.025, so the next report can switch targets.
		if(target == MyManager.CurrentUnitTarget())
		{
			targetFocus += 10f;
		}
		else
		{
			targetFocus -= 0.025f;

            if (MyManager.FacingCheck(target.position, thisTransform, 80f))
            {
                targetFocus -= 50f;
            }
		}
		
		if(MyManager.HaveCover())
		{
			Cover unitsCover = MyManager.CurrentCover();
			// coverWasBad turns false only when current cover exists and its arc does not cover
			// the shooter; that case clears focus and sends CoverBad, and both cases report the
			// shooter.
			bool coverWasBad = true;
			if(unitsCover != null && unitsCover.CoverArcValid(target) == false)
			{
				coverWasBad = false;
			}
			
			if(coverWasBad)
			{
				ActOnOrdersEnemy(target.gameObject);
			}
			else
			{
				targetFocus = 0;
				ActOnOrdersEnemy(target.gameObject);
				SendMessage("CoverBad", target, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			if(MyManager.IsProne())
			{
				ActOnOrdersEnemy(target.gameObject);
			}
			else
			{
				ActOnOrdersEnemy(target.gameObject);
			}
		}
		
		// The closing sense pass also resets timeCounter.
		CheckSenses();
	}

    protected virtual void BeingSwungAt(Transform target)
    {
        // Melee from the same layer is ignored, as is any attack on a unit that is moving, stunned
        // or already in melee.
        if (MyManager.CurrentUnitOrder() == UnitOrderTypes.Move || 
            MyManager.CurrentUnitOrder() == UnitOrderTypes.Stunned || 
            MyManager.CurrentUnitOrder() == UnitOrderTypes.AttackMelee ||
            target.gameObject.layer == gameObject.layer)
        {
            return;
        }

        SendMessage("ReceiveMeleeUpdate", target);//essentially setting these guys to the same order factor
    }

	protected virtual void TargetKilled()
	{
        targetFocus = 0;
	}
	
	protected virtual void ReceiveMeleeUpdate(Transform newtarget)
	{
		// A new attacker is always taken; the same target is re-ordered only if the unit is not
		// already in melee. Focus 2000 is far beyond the tens that each report adds or removes.
		Transform currentTarget = MyManager.CurrentUnitTarget();
        if (currentTarget != newtarget)//different target
        {
            if (newtarget != null)
            {
                SendMessage("OrderMeleeAttack", newtarget);
                targetFocus = 2000;
                // timeCounter is zero right after a sense pass, so this check keeps a message
                // raised during sensing from starting a nested CheckSenses.
                if (timeCounter > 0)
                {//getting pawned and they dont target. able to gain some insight. Dont know what goes wrong in hte target ttracking.
                    CheckSenses();//non memory switch. maybe need because of this?
                }
            }
        }
		else if(MyManager.CurrentUnitOrder() != UnitOrderTypes.AttackMelee && newtarget != null)
		{
            SendMessage("OrderMeleeAttack", newtarget);
            targetFocus = 2000;
            if (timeCounter > 0)
            {//getting pawned and they dont target. able to gain some insight. Dont know what goes wrong in hte target ttracking.
                CheckSenses();//non memory switch. maybe need because of this?
            }
        }
	}

    protected virtual void ReceiveTargetUpdate(Transform newtarget)
    {
        if(newtarget.gameObject.layer == gameObject.layer)
        {//firendlies dont shoot each other. some ai are getting confused though
            return;
        }
        Transform currentTarget = MyManager.CurrentUnitTarget();
		bool newIsVisible = MyManager.LOSCheck(newtarget);
		bool currIsVisible = currentTarget != null ? MyManager.LOSCheck(currentTarget) : false;
        // Squared distances; with no current target, the current distance counts as infinite, so
        // any new target counts as closer.
        float currDistSqr = currentTarget != null ? Vector3.SqrMagnitude(currentTarget.position - this.transform.position) : float.PositiveInfinity;// Make very far away if there is no current target
        float newDistSqr = newtarget != null ? Vector3.SqrMagnitude(newtarget.position - this.transform.position) : float.PositiveInfinity;// Make very far away if the new target is null
        bool newIsCloser = newDistSqr < currDistSqr ? true : false;

        // Example starting from focus 0, with the current target hidden but inside the facing arc
        // and the new one visible, closer and outside the arc: +20, -20, -40 gives -40, so a
        // switch is allowed.
        if (MyManager.FacingCheck(newtarget.position, thisTransform, 80f)) {
			targetFocus -= 20;
		}
		else if(currentTarget != null)
		{
			if(MyManager.FacingCheck(currentTarget.position, thisTransform, 80f))
			{
				targetFocus += 20;
			}
			else
			{
				targetFocus -= 10;
			}
		}

		if(MyManager.CurrentUnitOrder() == UnitOrderTypes.AttackMelee)
		{
			targetFocus += 100;
		}

        if (newtarget == currentTarget)
        {
            if (newIsVisible)//target is same as current target. complete success
            {
                targetFocus += 10;
            }
        }
        else
        {
            if (currIsVisible == false)//the other target is not visible
            {
                if (newIsVisible)//new one is. better stick with it
                {
                    targetFocus -= 20;
                }
                else//neither are valid, focus on the one thats closer
                {
                    targetFocus += 10;//improve the chance to switch to this target
                }

                if (newIsCloser)
                {
                    targetFocus -= 40;
                }
                else
                {
                    targetFocus += 10;
                }
            }
        }
		
		// With cover, prone or non-human, a switch also needs the swap timer to have run its full
		// wait; a swap resets that timer and sets focus to 500.
		if(MyManager.HaveCover() || (MyManager.IsProne() || MyManager.thisUnitStats.unitType != UnitTypes.Infantry) )		
		{
			if(currentTarget == null || targetFocus <= 0)
			{
				if(newtarget != null && timeSincTargetSwap >= timeWaitSinceSwap)
				{
					SendMessage("OrderRangedAttack", newtarget);
					targetFocus = 500;
					timeSincTargetSwap = 0;
				    if (timeCounter > 0)
				    {//getting pawned and they dont target. able to gain some insight. Dont know what goes wrong in hte target ttracking.
				        CheckSenses();
				    }
				}
			}
			else
			{
				// A small decay on each report slowly wears down a held target.
				targetFocus -= 0.1f;
			}
		}
		else
		{
            if (currentTarget == null || targetFocus <= 0)
            {
				if(newtarget != null)
				{
					if(MyManager.thisUnitStats.unitOwner == UnitOwnerTypes.Player && 
				   		Mathf.Pow(MyManager.CurrentRange(),2) < newDistSqr)
					{
						return;//get a little closer before you switch to firing. for example prometheus sword melee
					}

                    SendMessage("OrderRangedAttack", newtarget);                  
					targetFocus = 500;                    
				}
			}
        }
	}

	private void SeekTarget()
	{
		// Takes the first living, uncarried unit in the order of LevelManager.currentPlayerUnits,
		// not the nearest one.
		int count=0;
        Transform playerTarget = null;
		for(int resourceChecker = 0; resourceChecker < LevelManager.currentPlayerUnits.size; resourceChecker++)
		{
			count = resourceChecker;
			BaseManager resourceCheckManager = LevelManager.currentPlayerUnits[count].GetComponent<BaseManager>();
			
			if(resourceCheckManager != null && resourceCheckManager.NotDeadYet() && resourceCheckManager.CurrentUnitOrder() != UnitOrderTypes.Carried)
			{
				playerTarget = LevelManager.currentPlayerUnits[resourceChecker].transform;
			    break;
			}	
		}

        if (playerTarget != null)
        {
            SendMessage("OrderRangedAttack", playerTarget, SendMessageOptions.DontRequireReceiver);
        }
	}
    
    private void OnDestroy()
    {
        // Removes the same delegate instance that Start added, so this component stops receiving
        // updates once destroyed.
        if (MyManager != null) MyManager.BehaviorUpdate -= behaviorUpdate;
    }
}
