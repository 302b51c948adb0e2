/*
 * Turns game messages into particle effects: explosions are instantiated at a transform and
 * destroyed after a fixed lifetime, while flashes, tracers and fires come from CFX_SpawnSystem,
 * are parented to the emitting transform and are tracked per owner. Each spawn message for a
 * transform is expected to be followed by a matching remove message, which looks the object up,
 * stops or clears its particles, deactivates and unparents it, and drops the entry. Listeners
 * exist only while the component is enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ParticleManager : MonoBehaviour
{
	public GameObject vehicleExplosionPrefab;
	public GameObject fragGrenadeExplosionPrefab;
	public GameObject turretExplosionPrefab;
	public GameObject flashExplosionPrefab;
	public GameObject smokeExplosionPrefab;
	public GameObject empExplosionPrefab;
	public GameObject miceExplosionPrefab;
	public GameObject capitalShipExplosionPrefab;
	/// <summary>
	/// Indexed by the integer value of WeaponTypes, so element order must follow that enum; a value
	/// past the end throws.
	/// </summary>
	public GameObject[] muzzleFlashes;
	public GameObject[] tracerFire;
	public GameObject[] impactEffects;
	/// <summary>
	/// Indexed by the integer value of UnitTypes in the same way.
	/// </summary>
	public GameObject[] fireSmoke;

	/// <summary>
	/// Keyed by the emitting transform, so each owner has at most one live effect of each kind,
	/// which is what lets remove messages find it by transform alone.
	/// </summary>
	private Dictionary<Transform, GameObject> currentFlashes;
	private Dictionary<Transform, GameObject> currentTracers;
	private Dictionary<Transform, GameObject> currentFires;

	void Start()
	{
		currentFlashes = new Dictionary<Transform, GameObject>();
		currentTracers = new Dictionary<Transform, GameObject>();
		currentFires = new Dictionary<Transform, GameObject>();
	}
	
	void OnEnable()
	{
		// Every listener here has a matching RemoveListener in OnDisable; adding one without the
		// other leaves the messenger calling into a disabled or destroyed component.
		Messenger<ExplosionTypes, Transform>.AddListener("particle_explosion", SpawnExplosion);
		Messenger<TracerPackage>.AddListener("particle_muzzle_spawn", SpawnMuzzleFlash);
		Messenger<Transform>.AddListener("particle_muzzle_remove", RemoveMuzzleFlash);
		Messenger<TracerPackage>.AddListener("particle_tracer_spawn", SpawnTracerFire);
		Messenger<Transform, bool>.AddListener("particle_tracer_remove", RemoveTracerFire);
		Messenger<Transform, UnitTypes>.AddListener("particle_fire_spawn", SpawnFire);
		Messenger<Transform>.AddListener("particle_fire_remove", RemoveFire);
	}
	
	void OnDisable()
	{
		Messenger<ExplosionTypes, Transform>.RemoveListener("particle_explosion", SpawnExplosion);
		Messenger<TracerPackage>.RemoveListener("particle_muzzle_spawn", SpawnMuzzleFlash);
		Messenger<Transform>.RemoveListener("particle_muzzle_remove", RemoveMuzzleFlash);
		Messenger<TracerPackage>.RemoveListener("particle_tracer_spawn", SpawnTracerFire);
		Messenger<Transform, bool>.RemoveListener("particle_tracer_remove", RemoveTracerFire);
		Messenger<Transform, UnitTypes>.RemoveListener("particle_fire_spawn", SpawnFire);
		Messenger<Transform>.RemoveListener("particle_fire_remove", RemoveFire);
	}
	
	/// <summary>
	/// Instances are placed at the transform's position and rotation but not parented, so they stay
	/// where the event happened; smoke lives 60 seconds, EMP 4, the rest 5, and an unlisted type
	/// spawns nothing.
	/// </summary>
	private void SpawnExplosion(ExplosionTypes explosion, Transform location)
	{
		switch (explosion) 
		{
			case ExplosionTypes.VehicleExplosion:
				GameObject explosiveObject = Instantiate(vehicleExplosionPrefab, location.position, location.rotation) as GameObject;
				Destroy(explosiveObject, 5f);
				break;
				
			case ExplosionTypes.MechExplosion:
				GameObject bloxyExplosiveObject = Instantiate(miceExplosionPrefab, location.position, location.rotation) as GameObject;
				Destroy(bloxyExplosiveObject, 5f);
				break;
			
			case ExplosionTypes.FragGrenadeExplosion:
				GameObject fragExplodeObject = Instantiate(fragGrenadeExplosionPrefab, location.position, location.rotation) as GameObject;
				Destroy(fragExplodeObject, 5f);
				break;
			
			case ExplosionTypes.TurretExplosion:
				GameObject turretExplodeObject = Instantiate(turretExplosionPrefab, location.position, location.rotation) as GameObject;
				Destroy(turretExplodeObject, 5f);
				break;
			
			case ExplosionTypes.FlashExplosion:
				GameObject flashExplodeObject = Instantiate(flashExplosionPrefab, location.position, location.rotation) as GameObject;
				Destroy(flashExplodeObject, 5f);
				break;
			
			case ExplosionTypes.SmokeExplosion:
				GameObject smokeExplodeObject = Instantiate(smokeExplosionPrefab, location.position, location.rotation) as GameObject;
				Destroy(smokeExplodeObject, 60f);
				break;
				
			case ExplosionTypes.ImpactCollision:
				GameObject collisionExplodeObject = Instantiate(turretExplosionPrefab, location.position, location.rotation) as GameObject;
				Destroy(collisionExplodeObject, 5f);				
				break;
			
			case ExplosionTypes.EMPExplosion:
				GameObject empExplodeObject = Instantiate(empExplosionPrefab, location.position, location.rotation) as GameObject;
				Destroy(empExplodeObject, 4f);
				break;
				
			case ExplosionTypes.CapitalShipExplosion:
				GameObject capitalExplodeObject = Instantiate(capitalShipExplosionPrefab, location.position, location.rotation) as GameObject;
				Destroy(capitalExplodeObject, 5f);
				break;
		}
	}
	
	private void SpawnFire(Transform ownerTransform, UnitTypes unitType)
	{
		GameObject fireObj;
		// TryGetValue leaves fireObj null when the owner has no entry, so a repeated spawn for an
		// owner that is already burning does nothing instead of stacking a second fire.
		currentFires.TryGetValue(ownerTransform, out fireObj);
		if (fireObj == null) 
		{
			GameObject flame = CFX_SpawnSystem.GetNextObject(fireSmoke[(int) unitType], true);
			flame.transform.position = ownerTransform.position;
			flame.transform.rotation = ownerTransform.rotation;
			// Parenting after copying position and rotation keeps the flame on the owner's origin
			// and makes it follow the owner.
			flame.transform.parent = ownerTransform;
			currentFires.Add(ownerTransform, flame);
		}
	}
	
	private void RemoveFire(Transform ownerTransform)
	{
		GameObject fireObj;
		currentFires.TryGetValue(ownerTransform, out fireObj);
		if (fireObj != null) 
		{
			// Clear(true) also empties child systems so no old smoke shows when the object is used
			// again; unparenting keeps it from moving or being destroyed with the owner.
			ParticleSystem[] childParticles = fireObj.GetComponentsInChildren<ParticleSystem>();
			for (int i = 0; i < childParticles.Length; i++) 
			{
				childParticles[i].Clear(true);
			}
			fireObj.SetActive(false);
			fireObj.transform.parent = null;
			currentFires.Remove(ownerTransform);
		}
	}
	
	private void SpawnMuzzleFlash(TracerPackage package)
	{
		GameObject muzzleObject;
		currentFlashes.TryGetValue(package.ownerTransform, out muzzleObject);
		if (muzzleObject == null) 
		{
			GameObject muzzle = CFX_SpawnSystem.GetNextObject(muzzleFlashes[(int) package.weaponStats.weaponType], true);
			muzzle.transform.position = package.ownerTransform.position;
			muzzle.transform.rotation = package.ownerTransform.rotation;
			muzzle.transform.parent = package.ownerTransform;
			// Translate works in local space by default, so tracerOffset is measured along the
			// owner's axes before the -90 degree yaw is applied.
			muzzle.transform.Translate(package.tracerOffset);
			muzzle.transform.Rotate(new Vector3(0, -90, 0));
			currentFlashes.Add(package.ownerTransform, muzzle);
		}
	}
	
	private void RemoveMuzzleFlash(Transform ownerTransform)
	{
		GameObject muzzleObject;
		currentFlashes.TryGetValue(ownerTransform, out muzzleObject);
		if (muzzleObject != null)
		{
			muzzleObject.SetActive(false);
			muzzleObject.transform.parent = null;
			currentFlashes.Remove(ownerTransform);
		}
	}
	
	private void SpawnTracerFire(TracerPackage package)
	{
		GameObject tracer;
		// Explosive rounds are instantiated projectiles carrying SplashDamage and are never
		// tracked; other tracers come from CFX_SpawnSystem and are stored for RemoveTracerFire.
		if (package.weaponStats.explosive) 
		{
			tracer = Instantiate(tracerFire[(int) package.weaponStats.weaponType], package.ownerTransform.position, package.ownerTransform.rotation) as GameObject;
		}
		else 
		{
			tracer = CFX_SpawnSystem.GetNextObject (tracerFire[(int) package.weaponStats.weaponType], true);
			tracer.transform.position = package.ownerTransform.position;
			tracer.transform.rotation = package.ownerTransform.rotation;
		}
		
		// Aiming comes before the offset, so the offset is applied along the aimed axes.
		tracer.transform.LookAt(package.targetPosition);
		if (package.tracerOffset != Vector3.zero) tracer.transform.Translate(package.tracerOffset);		
		
		// Passing true includes inactive children, needed because DelayedTracerDisable deactivated
		// these particle objects at the end of the previous use.
		ParticleSystem[] childParticles = tracer.GetComponentsInChildren<ParticleSystem>(true);
		for (int i = 0; i < childParticles.Length; i++) 
		{
			childParticles[i].gameObject.SetActive(true);
			childParticles[i].enableEmission = true;
		}  
		
		if (package.weaponStats.explosive) 
		{
			var splashDamageComponent = tracer.GetComponent<SplashDamage>();
			// Using root credits the damage to the top of the firing unit's hierarchy rather than
			// the weapon mount.
			splashDamageComponent.firingObjectTransform = package.ownerTransform.root;
			splashDamageComponent.damage = package.weaponStats.damage;
			
			if (package.weaponStats.weaponType == WeaponTypes.GrenadeLauncher)
			{
				// Aims 2 units above the target for a lobbed arc, then pushes with a force of
				// distance times a ratio that drops with range; at 20 units the ratio is 0.8 and
				// the force 16, at 30 units 0.7 and 21. Distance is taken to the unraised target,
				// before the 0.5 unit forward step.
				var targetPosition = package.targetPosition;
				targetPosition.y += 2f;
				tracer.transform.LookAt(targetPosition);
				var distance = Vector3.Distance(tracer.transform.position, package.targetPosition);
				var ratio = 0.9f;
				if (distance < 14)
					ratio = 0.9f;
				else if (distance < 26) 
					ratio = 0.8f;
				else
					ratio = 0.7f;
				
				tracer.transform.Translate(Vector3.forward * 0.5f);
				tracer.rigidbody.AddRelativeForce(Vector3.forward * (distance * ratio));
			}
		}
		else 
		{
			// Turret tracers follow the turret, others the unit root; a tracer the owner still holds
			// (a shot that outlived its cancel) is retired first, as Add throws on a second one.
			RemoveTracerFire(package.ownerTransform, false);
			if (package.weaponStats.weaponMountType == WeaponMountTypes.VehicleTurret) 
			{
				tracer.transform.parent = package.ownerTransform;
				currentTracers.Add(package.ownerTransform, tracer);	
			}
			else 
			{
				tracer.transform.parent = package.ownerTransform.root;
				currentTracers.Add(package.ownerTransform, tracer);	
			}
		}
	}
	
	private void RemoveTracerFire(Transform ownerTransform, bool explosive)
	{
		GameObject tracer;
		currentTracers.TryGetValue(ownerTransform, out tracer);
		// Explosive rounds were never stored, so the flag skips them even if an entry is found.
		if (tracer != null && !explosive) 
		{
			ParticleSystem[] childParticles = tracer.GetComponentsInChildren<ParticleSystem>();
			for (int i = 0; i < childParticles.Length; i++) 
			{
				childParticles[i].enableEmission = false;
			}
			
			// Emission stops now so particles already in flight can fade, and the object is
			// deactivated 1.5 seconds later; unparenting and dropping the entry at once frees the
			// owner for a new tracer in the meantime.
			StartCoroutine(DelayedTracerDisable(tracer, childParticles, 1.5f));
			tracer.transform.parent = null;
			currentTracers.Remove(ownerTransform);
		}
	}
	
	/// <summary>
	/// Deactivates and clears each particle object, then the tracer, leaving it for SpawnTracerFire
	/// to reactivate.
	/// </summary>
	IEnumerator DelayedTracerDisable(GameObject tracer, ParticleSystem[] particles, float delay) 
	{
		yield return new WaitForSeconds(delay);
		foreach (var particle in particles)
		{
			particle.gameObject.SetActive(false);
			particle.Clear();
		}
		
		tracer.SetActive(false);
	}
}
