/*
 * Steers a missile toward the manager's current target and pushes it forward at the unit's stat
 * speed. Both happen each time the manager raises BehaviorUpdate, which Start subscribes to.
 * Separately, Update adds up frame time and sends DestroyMissile once lifeTimer reaches
 * lifeTimerLimit seconds.
 */
using UnityEngine;

public class MoveMissile : UnitBehavior
{
	float lifeTimer;
	
	public float lifeTimerLimit = 10;
	
	public float turningRadiusInRadians = 0.5f;
	
	Transform thisTransform;
	
	UnitStats MyStats;
	
	// Use this for initialization
	void Start()
	{
		MyManager = GetComponent<BaseManager>();
		
		MyStats = MyManager.thisUnitStats;
		
		thisTransform = transform;
		
		if (MyManager == null)
		{
			Debug.Log("Warning No BaseManager on " + gameObject.name);
			return;
		}
		
		MyManager.BehaviorUpdate += UnitBehaviorUpdate;
		
		currentTarget = MyManager.CurrentUnitTarget();
	}
	
	void OnEnable()
	{
		if (currentTarget != null)
		{
			Debug.Log("target " + currentTarget.name);
		}
		else
		{
			Debug.Log("no target");
		}
	}
	
	Transform currentTarget;
	
	protected override void UnitBehaviorUpdate (object sender, int bubble)
	{
		currentTarget = MyManager.CurrentUnitTarget();
		
		if (currentTarget != null)
		{
			// Turns by at most turningRadiusInRadians * deltaTime per tick. At 0.5 with a 0.02 s
			// frame that is 0.01 rad, so a sharp turn takes many ticks.
			thisTransform.forward = Vector3.RotateTowards(transform.forward, (currentTarget.position - transform.position).normalized, turningRadiusInRadians * Time.deltaTime, 0);
		}
		
		if (MyStats != null)
		{
			transform.position += thisTransform.forward * MyStats.speed * Time.deltaTime;
		}
	}
	
	void Update()
	{
		lifeTimer += Time.deltaTime;
		
		if (lifeTimer >= lifeTimerLimit)
		{
			SendMessage("DestroyMissile");
		}
	}
}
