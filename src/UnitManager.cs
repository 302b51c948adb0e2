/*
 * Builds one game unit when it spawns and then runs its order, action, movement, cover and target
 * state for the rest of its life. Start creates weapon and item models from the unit's stats and
 * makes the first weapon the current one. It sets the layer, sensing aspect and AI handler by
 * owner and type, then adds or removes the attack components. After that, public Order methods and
 * private handlers change the state fields; the handlers are reached by name through SendMessage
 * from this and other components. Update times the stun, laser-mark and bad-cover states and calls
 * UpdateBehaviors each frame. HaveDied clears isAlive, which makes most handlers ignore calls
 * until OrderRevive sets it again. While the unit rides a vehicle, currentTarget holds the carrier
 * and several orders are passed on to it.
 */
using UnityEngine;

public class UnitManager : BaseManager {
	// Set in inspector
	public GameObject shadow;
	/// <summary>
	/// Played by PlayFootstepAudio, which limits how often it can sound.
	/// </summary>
	public AudioClip footstepAudio;
	
	/// <summary>
	/// False while weapons are holstered for IdleWorking. GoIdle shows the current weapon again,
	/// and RevealUnit checks it to keep holstered models hidden.
	/// </summary>
	private bool weaponActive = true;
	/// <summary>
	/// Set from equippedItems by OrderUseItem and handed out through CurrentItem.
	/// </summary>
	private GameObject currentItem;
	/// <summary>
	/// The order being carried out now. Move and Stealth drop back to Idle in OnMoveComplete, and
	/// Carried makes several orders get passed on to the carrier.
	/// </summary>
	private UnitOrderTypes currentOrder;
	/// <summary>
	/// The order the unit is working towards. GoIdle sets it to None unless it is Defend, and
	/// HaveDied sets it to DEAD.
	/// </summary>
	private UnitOrderTypes goalOrder;
	private UnitActionStates currentAction;
	private UnitMovementStates currentMove;
	private bool isAlive = true;
	/// <summary>
	/// Set by GoProne. Every MoveInto handler except MoveIntoWeaponRange clears it.
	/// </summary>
	private bool isProne = false;
	/// <summary>
	/// The attack, item or boarding target. After boarding it is kept as the carrier, so forwarded
	/// orders reach the vehicle.
	/// </summary>
	private Transform currentTarget;
	/// <summary>
	/// Cached BaseManager of currentTarget. Update nulls it once the target reports dead but leaves
	/// currentTarget in place.
	/// </summary>
	private BaseManager targetUnitManager;
	/// <summary>
	/// Last known target position. It is refreshed from currentTarget when one exists, and
	/// otherwise keeps the item target point or the last value seen.
	/// </summary>
	private Vector3 currentTargetPosition;
	private Cover myCover;
	/// <summary>
	/// Holds the aspect name blanked by SucceedBoarding so that Disembarked can put it back.
	/// </summary>
	private string bufferAspect;
	
	/// <summary>
	/// Counts up only while the order is Stunned and is zeroed when a stun starts or ends.
	/// </summary>
	private float stunTimer;
	/// <summary>
	/// Counts up while coverBad is set. The flag clears once the timer passes coverBadLimit.
	/// </summary>
	private float coverBadTimer;
	/// <summary>
	/// Counts down every frame. A footstep can play only after it drops below zero.
	/// </summary>
	private float footstepLimitTimer;
	
	/// <summary>
	/// Seconds a stun lasts before Update calls GoIdle.
	/// </summary>
	private float stunTimerLimit = 15;
	/// <summary>
	/// Seconds that cover stays marked bad after the last CoverBad report.
	/// </summary>
	private float coverBadLimit = 5;
	
	// Original Stats
	private int originalMelee;
	/// <summary>
	/// Attack values as they were at spawn, captured in Start so that ResetStats can undo later
	/// changes to them.
	/// </summary>
	private int originalRanged;
	
	/// <summary>
	/// Runs once at spawn. It starts every state field at its default and uses the stats to set up
	/// weapons, sensing, ownership, navigation and items. The starting order is applied near the
	/// end, and component enforcement runs last because it reads flags set earlier here.
	/// </summary>
	void Start(){
		currentOrder = UnitOrderTypes.Idle;
		goalOrder = UnitOrderTypes.Idle;
		currentAction = UnitActionStates.None;
		currentMove = UnitMovementStates.Stopped;
		isAlive = true;
		
		// Cached before the weapon loop, which uses it as the fallback parent for weapon models.
		thisTransform = transform;
		
		// Taken before anything in this class changes the attack stats, so ResetStats restores the
		// spawn values.
		originalMelee = thisUnitStats.attackMelee;
		originalRanged = thisUnitStats.attackRanged;
		
		/* Equolibrium - Evaluate Unit Weapons and spawn each weapon model
		 * determine which weapon will be considered the main weapon (the main weapon will be oriented more easily on 
		 * humanoid characters, and will allow for coorect maximum range for AI).
		 * after the main weapon is determined, all other weapons will be turned off. */
		
		bool haveRanged = false;
		
		// Instantiate weapons
		equippedWeapons = new GameObject[thisUnitStats.unitWeapons.Length];
		// One model per weapon entry; each entry's value indexes the LevelManager weapon prefab
		// table. For example, three weapons and two mount points put weapon 0 on mount 0, weapon 1
		// on mount 1 and weapon 2 back on mount 0. With no mount points, every weapon is parented
		// to the unit itself.
		for (int i = 0; i < thisUnitStats.unitWeapons.Length; i++) {
			GameObject weaponModel = (GameObject)Instantiate(LevelManager.weaponModels[thisUnitStats.unitWeapons[i]]);
			if(weaponMountPoints != null && weaponMountPoints.Length > 0){
				if(i < weaponMountPoints.Length){
					weaponModel.transform.parent = weaponMountPoints[i];	
				}else{
					weaponModel.transform.parent = weaponMountPoints[0];
				}
			}else{
				weaponModel.transform.parent = thisTransform;
			}
			// Position and scale are reset after parenting so the model sits exactly on the mount.
			// A weapon with useCustomRotation replaces this shared mount rotation with its own.
			weaponModel.transform.localRotation = Quaternion.Euler(weaponMountRotationOffset.x, weaponMountRotationOffset.y, weaponMountRotationOffset.z);
			weaponModel.transform.localPosition = Vector3.zero;
			weaponModel.transform.localScale = Vector3.one;
			
			equippedWeapons[i] = weaponModel;
			
			MeshRenderer[] meshes = weaponModel.GetComponentsInChildren<MeshRenderer>();
			WeaponStats stats = weaponModel.GetComponent<WeaponStats>();
			
			if(stats.useCustomRotation){
				weaponModel.transform.localRotation = Quaternion.Euler(stats.customRotationOffset.x, stats.customRotationOffset.y, stats.customRotationOffset.z);
			}
			
			// Index 0 is always the main weapon: its stats and model become current, and its range
			// is used for the unit below.
			if(i == 0){
				currentWeaponStats = stats;
				currentWeapon = weaponModel;
				
				// Hide weapon if starting at work
					for (int j = 0; j < meshes.Length; j++) {
						// Each non-null mesh of the main weapon is shown unless the unit starts
						// working idle; in that case it is hidden until GoIdle draws it.
						if (meshes[j] != null && thisUnitStats.startingOrder != UnitOrderTypes.IdleWorking) {
							meshes[j].enabled = true;
						} else if (meshes[j] != null && thisUnitStats.startingOrder == UnitOrderTypes.IdleWorking) {
							meshes[j].enabled = false;
						}
					}
				// End determine
			}else{
				// Hide weapon model if it's not the prime one
				
				for(int j = 0; j < meshes.Length; j++){
					// Weapons after the first are kept fully invisible.
					if(meshes[j] != null){
						meshes[j].enabled = false;
					}
					// Special rules for Lance models
					if(stats.weaponModel == WeaponModels.CL1_Lance || stats.weaponModel == WeaponModels.CL3_Lance) {
						// Lance models also have their trail turned off, so a hidden lance leaves
						// no streak.
						TrailRenderer trail = weaponModel.GetComponentInChildren<TrailRenderer>();
						if(trail != null){
							trail.enabled = false;
						}
					}
				}
			}
			
			// If an item has range, be considered ranged
			if(stats.weaponType != WeaponTypes.Melee){
				// Any non-melee weapon at any index makes the unit ranged. Launchers and machine
				// guns also set encumbered, and nothing here sets it back to false.
				haveRanged = true;
				
				if(stats.weaponType == WeaponTypes.Launcher || stats.weaponType == WeaponTypes.MachineGun){
					thisUnitStats.encumbered = true;
				}
			}
		}
		
		// Have ranged weapons?
		if(haveRanged){
			thisUnitStats.canFireRanged = haveRanged;
			// The range always comes from the first weapon, even when that weapon is melee and
			// only a later one is ranged.
			SetRange(currentWeaponStats.range);
			
			// DontRequireReceiver lets units with no component handling SetWeaponState pass
			// silently. A unit with no ranged weapon reports a None mount instead of stats.
			SendMessage("SetWeaponState", currentWeaponStats, SendMessageOptions.DontRequireReceiver);
		}else{
			SendMessage("SetWeaponState", WeaponMountTypes.None, SendMessageOptions.DontRequireReceiver);
		}
		
		// Melee
		if (thisUnitStats.unitType == UnitTypes.Infantry) {
			// Only infantry gain melee here. Other types keep whatever canMelee their stats
			// already hold.
			thisUnitStats.canMelee = true;
		}
		
		// Movement
		if(thisUnitStats.unitType == UnitTypes.Turret || thisUnitStats.unitType == UnitTypes.SetPiece){
			// Turrets and set pieces are fixed in place; every other type is marked able to move.
			thisUnitStats.canMove = false;
		}else{
			thisUnitStats.canMove = true;
		}
		
		
		// The sensor child is set to notice units of both sides and cover. Its collider radius
		// comes from sensorRadius, so the stats control how far the unit sees.
		Transform sensor = thisTransform.Find("Sensor");
		RAIN.Sensors.SphereSensor sensorComp = null;
		
		if (sensor != null) {
			try{
				sensorComp = sensor.GetComponent<RAIN.Sensors.SphereSensor>();
			}catch(System.Exception){}
			
			if (sensorComp != null) {
				sensorComp.AddFocus(Globals.playerOwnerAspect);
				sensorComp.AddFocus(Globals.aiOwnerAspect);
				sensorComp.AddFocus("cover");
				sensor.GetComponent<SphereCollider>().radius = thisUnitStats.sensorRadius;
			}
		}
		
		// Assign appropriate branch tree
		AIHandler aiHandler = null;
		
		// Player units go on the player layer and take the player aspect. Their handler treats the
		// player aspect as allies and the AI aspect as targets.
		if (thisUnitStats.unitOwner == UnitOwnerTypes.Player) {
			gameObject.layer = Globals.layerPlayerUnit;
			// Make Aspect to Player
			try{
				RAIN.Ontology.Decoration decoration = GetComponent<RAIN.Ontology.Decoration>();
				if(decoration != null){
					decoration.aspect.aspectName = Globals.playerOwnerAspect;	
				}
			}catch(System.Exception){
			}
			
			// Create Handler
			if (thisUnitStats.unitType == UnitTypes.Turret) {
				// Set pieces get no handler at all; any other non-turret player unit gets the
				// player handler.
				aiHandler = gameObject.AddComponent<TurretAIHandler>();
			} else if (thisUnitStats.unitType != UnitTypes.SetPiece) {
				aiHandler = gameObject.AddComponent<PlayerAIHandler>();
			} 
			
			if(aiHandler != null){
				aiHandler.ally = Globals.playerOwnerAspect;
				aiHandler.target = Globals.aiOwnerAspect;
			}
				
			if (thisUnitStats.hasPortrait) {
				// Only units with a portrait are announced to the HUD character selector.
				Messenger<Transform, BaseManager>.Broadcast("hud_character_selector_add", thisTransform, this);
			}
		} else if (thisUnitStats.unitOwner == UnitOwnerTypes.AI) {
			// Enemy hit points are scaled by the difficulty modifier, and the cast truncates. For
			// example, 101 max HP with a 0.75 modifier gives 75.75, stored as 75. HitPoints itself
			// is not changed here.
			thisUnitStats.MaxHitPoints = (int)(thisUnitStats.MaxHitPoints * Globals.difficultyHPModifier[Globals.myPlayerStats.difficultyLevel]);
			
			gameObject.layer = Globals.layerEnemyUnit;
			// Make Aspect to AI
			try{
				RAIN.Ontology.Decoration decoration = GetComponent<RAIN.Ontology.Decoration>();
				if(decoration != null){
					decoration.aspect.aspectName = Globals.aiOwnerAspect;
				}
			}catch(System.Exception x){
				Debug.LogWarning(x.Message);
			}
			
			// Create Handler
			if (thisUnitStats.unitType == UnitTypes.VehicleFighterShip) {
				// The handler depends on the enemy unit type. Set pieces again get none, and all
				// other types get the default AIHandler.
				aiHandler = gameObject.AddComponent<FighterAIHandler>();
			} else if (thisUnitStats.unitType == UnitTypes.VehicleShip) {
				aiHandler = gameObject.AddComponent<CapitalShipAIHandler>();
			} else if (thisUnitStats.unitType == UnitTypes.Turret) {
				aiHandler = gameObject.AddComponent<TurretAIHandler>();
			} else {
				// Default Handler
				if(thisUnitStats.unitType != UnitTypes.SetPiece){
					aiHandler = gameObject.AddComponent<AIHandler>();
				}
			}
			
			if(aiHandler != null){
				aiHandler.ally = Globals.aiOwnerAspect;
				aiHandler.target = Globals.playerOwnerAspect;
			}
			
			// Hidden enemies have every renderer turned off. The tag is set inside the loop, so a
			// hidden unit with no renderers keeps its old tag.
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			for(int i = 0; i < renderers.Length; i++){
				if(thisUnitStats.hidden){
					renderers[i].enabled = false;
					tag = "hidden";
				}
			}
			
			// The shadow must be hidden too, or it would give away a hidden unit; a missing shadow
			// only logs a warning.
			if(thisUnitStats.hidden){
				if(shadow != null){
					shadow.SetActive(false);
				}else{
					Debug.LogWarning("Can't find shadow on unit "+gameObject.name);
				}
			}
			
			if(sensor != null){
				// The sensor is switched off only when the unit is both hidden and sleeping.
				// RevealUnit and AwakeUnit switch it back on.
				if(thisUnitStats.hidden && thisUnitStats.sleeping){
					sensor.gameObject.SetActive(false);
				}	
			}
			
			// AI doesn't need pilots, as they don't have a limit to driving
			CarryingCapacity capacity = GetComponent<CarryingCapacity>();
			// Enemy carriers need no pilot, unlike the CTC check that OrderEmbark applies to
			// player units boarding an empty vehicle.
			if(capacity != null){
				capacity.requirePilot = false;
			}
			
			// End enemy AI
		} else if (thisUnitStats.unitOwner == UnitOwnerTypes.None) {
			// Unowned units share the player layer but get an empty aspect, no active sensor and
			// the no-owner outline colour. They also get no AI handler because none of the owner
			// branches above ran.
			gameObject.layer = Globals.layerPlayerUnit;
			try{
				GetComponent<RAIN.Ontology.Decoration>().aspect.aspectName = string.Empty;
			}catch(System.Exception x){
				Debug.Log(x.Message);
			}
			
			if(sensor != null){
				sensor.gameObject.active = false;
			}
			
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			for(int i = 0; i < renderers.Length; i++){
				renderers[i].material.SetColor("_OutlineColor", Globals.noOwnerRenderBehindColor);
			}
		}
		
		// A handler is given the sensor only when both exist, so a unit without a Sensor child
		// leaves mySensor as it was.
		if(aiHandler != null && sensorComp != null){
			aiHandler.mySensor = sensorComp;
		}
		
		// Visible units start their animator and controller now; hidden ones wait until RevealUnit
		// does the same steps.
		if(!thisUnitStats.hidden){
			AnimatorPlaceholder animator = GetComponentInChildren<AnimatorPlaceholder>();
			if(animator != null){
				animator.UnitRevealed();
			}
				
			Infantry_MecanimController mecController = GetComponent<Infantry_MecanimController>();
			if(mecController != null){
				mecController.enabled = true;
			}
		}
		
		// Unit Speed
		// Turrets, Set Pieces and Missiles Don't need Nav
		if(thisUnitStats.unitType != UnitTypes.SetPiece &&
			thisUnitStats.unitType != UnitTypes.Turret &&
			thisUnitStats.unitType != UnitTypes.Missile){
			// Only units that move by path get the level's navgrid file. The try block absorbs any
			// exception from the lookup.
			try{
				RAIN.Path.RAINPathManager pathManager = GetComponentInChildren<RAIN.Path.RAINPathManager>();
				if(pathManager != null){
					pathManager.navgridFilename = LevelManager.navgridName;
				}
			}catch(System.Exception){
			}
		}
		
		// There are always two item slots, and slot j matches unitItems[j]. A Locked or Empty
		// entry leaves null in that slot, which keeps the indexes used by OrderUseItem in line
		// with the stats list.
		equippedItems = new GameObject[2];
		// Get Items
		for(int j = 0; j < thisUnitStats.unitItems.Length; j++){
			if(thisUnitStats.unitItems[j] != ItemModels.Locked && thisUnitStats.unitItems[j] != ItemModels.Empty){
				GameObject item = NGUITools.AddChild(gameObject, LevelManager.itemModels[thisUnitStats.unitItems[j]]);
				equippedItems[j] = item;
			}
		}
		
		// End Equolibrium
		
		currentOrder = thisUnitStats.startingOrder;
		// The starting order replaces the Idle defaults set at the top. The goal order starts
		// equal to it.
		goalOrder = thisUnitStats.startingOrder;
		
		// A working-idle start holsters the weapon. This sends a None weapon state after the one
		// sent above, so the later message takes effect.
		if(currentOrder == UnitOrderTypes.IdleWorking){
			weaponActive = false;
			SendMessage("SetWeaponState", WeaponMountTypes.None, SendMessageOptions.DontRequireReceiver);
		}
		
		if(unitDebugTextObject != null){
			NGUITools.SetActive(unitDebugTextObject, Globals.unitDebugMode);
		}
			
		// Runs last because it depends on canFireRanged, canMelee and unitType, all of which were
		// finalised above.
		EnforceComponents();
	}
	
	/// <summary>
	/// Puts the attack stats back to their spawn values and drops to Idle with no target. It does
	/// not touch goalOrder, movement state or targetUnitManager.
	/// </summary>
	public void ResetStats(){
		thisUnitStats.attackMelee = originalMelee;
		thisUnitStats.attackRanged = originalRanged;
		
		currentTarget = null;
		
		currentOrder = UnitOrderTypes.Idle;
		currentAction = UnitActionStates.None;
	}
	
	/// <summary>
	/// Makes the attached components match the stats. A ranged unit gets UseShipWeapon if it is a
	/// capital ship and UseWeapon otherwise, and ranged components are only ever added.
	/// MissileExplode and UseMelee are added when they apply and destroyed when they do not.
	/// Components are added by type name, and Destroy only takes effect at the end of the frame.
	/// </summary>
	private void EnforceComponents(){
		// UseWeapon
		if(thisUnitStats.canFireRanged){
			switch(thisUnitStats.unitType){
				case UnitTypes.VehicleShip:{
					UseShipWeapon useShipWeapon = GetComponent<UseShipWeapon>();
					if(useShipWeapon == null){
						gameObject.AddComponent("UseShipWeapon");
					}
					break;
				}
				default: {
					// Turret, Set Piece, Vehicle (Any) and Infantry fire
					UseWeapon useWeapon = GetComponent<UseWeapon>();
					if(useWeapon == null){
						gameObject.AddComponent("UseWeapon");
					}
					break;
				}
			}
		}
		
		// Exploder
		if(thisUnitStats.unitType == UnitTypes.Missile){
			MissileExplode missileExplode = GetComponent<MissileExplode>();
			if(missileExplode == null){
				gameObject.AddComponent("MissileExplode");
			}
		}else{
			// Cull MissileExplode
			MissileExplode missileExplode = GetComponent<MissileExplode>();
			if(missileExplode != null){
				Destroy(missileExplode);
			}
		}
		
		// UseMelee
		if(thisUnitStats.canMelee){
			UseMelee useMelee = GetComponent<UseMelee>();
			if(useMelee == null){
				gameObject.AddComponent("UseMelee");
			}
		}else{
			UseMelee useMelee = GetComponent<UseMelee>();
			if(useMelee != null){
				Destroy(useMelee);
			}
		}
	}

	/// <summary>
	/// The footstep timer ticks before the set-piece exit, so every unit keeps counting it down.
	/// Dead units do nothing further, and a stunned unit skips UpdateBehaviors until the stun runs
	/// out.
	/// </summary>
	void Update () {
		// Mover timers
		footstepLimitTimer -= Time.deltaTime;
		
		if(thisUnitStats.unitType == UnitTypes.SetPiece){
			return;
		}
		
		if(isAlive){
			// Target Dead?
			if (currentTarget != null) {
				// Only the cached manager is dropped when the target dies. currentTarget stays set
				// until an order or GoIdle clears it.
				if(targetUnitManager != null){
					if(!targetUnitManager.NotDeadYet()){
						targetUnitManager = null;
					}
				}
			}
		
			// Laser Timer
			if(markedByLaser == true){
				// The laser mark expires after markedByLaserTimerLimit seconds, and the timer is
				// zeroed for the next mark.
				markedByLaserTimer += Time.deltaTime;
				if(markedByLaserTimer >= markedByLaserTimerLimit){
					markedByLaserTimer = 0f;
					markedByLaser = false;
				}
			}
			
			// Stunned Timer
			if(currentOrder == UnitOrderTypes.Stunned){
				// After stunTimerLimit seconds, GoIdle ends the stun. For example, at 30 frames
				// per second a stun lasts about 450 frames.
				stunTimer += Time.deltaTime;
				if(stunTimer >= stunTimerLimit){
					stunTimer = 0f;
					GoIdle();
				}
			}else{
				// Carried or sleeping units run no behaviours, though the cover timer below still
				// advances.
				if(currentOrder != UnitOrderTypes.Carried && !thisUnitStats.sleeping){
					UpdateBehaviors();
				}
				
				// Move away from cover
				if(coverBad){
					// The timer must pass coverBadLimit before the flag clears, and it does not
					// advance on the frame it resets. With the limit at 5, the flag clears on the
					// first frame after more than five seconds have built up.
					if(coverBadTimer > coverBadLimit){
						coverBad = false;
						coverBadTimer = 0f;
					}else{
						coverBadTimer += Time.deltaTime;
					}
				}
			}
		}
	}
	
	// Getters
	//*****************************
	public override float CurrentRange(){
		return weaponRange;
	}
	
	// Events
	//*****************************
	private void CoverBad(Transform input){
		// A repeated report restarts the timer, so cover stays bad for coverBadLimit seconds after
		// the latest report. A first report starts from whatever coverBadTimer holds, since
		// InCover and OutOfCover clear the flag without zeroing the timer.
		if(coverBad){
			Debug.Log("Cover Still Bad");
			coverBadTimer = 0f;
		}else{
			Debug.Log("Cover Bad");
			coverBad = true;
		}
	}
	
	// Getters
	//*****************************
	public override bool HaveCover(){
		return (myCover != null);	
	}
	
	public override bool IsProne(){
		return isProne;
	}
	
	public override bool IsWeaponActive(){
		return weaponActive;	
	}	
	
	// Used by AI
	public override bool NotDeadYet(){
		return isAlive;	
	}
	
	public override GameObject CurrentItem(){
		return currentItem;	
	}
		
	public override UnitOrderTypes CurrentUnitOrder(){
		return currentOrder;	
	}
	
	public override UnitOrderTypes GoalUnitOrder(){
		return goalOrder;	
	}
	
	public override UnitActionStates CurrentUnitActionState(){
		return currentAction;	
	}
	
	public override UnitMovementStates CurrentUnitMovementState(){
		return currentMove;	
	}
	
	public override Transform CurrentUnitTarget(){
		return currentTarget;	
	}
	
	public override Vector3 CurrentUnitTargetPosition(){
		// The position is re-read from a live target. Without one, the cached point is returned,
		// for example the ground point given with an item order.
		if(currentTarget!=null){
			currentTargetPosition = currentTarget.position;
		}
		
		return currentTargetPosition;	
	}
	
	public override Cover CurrentCover(){
		return myCover;	
	}
	
	// Animation Callback
	//*******************
	private void RunAnimationFinished(){
		// While a Move order is active, each finished run cycle asks for the run animation again,
		// which keeps it looping.
		if(currentOrder == UnitOrderTypes.Move){
			gameObject.SendMessage("PlayRunAnimation",SendMessageOptions.DontRequireReceiver);
		}
	}
	
	// Events
	//*******************
	private void InCover(Cover input){
		// Entering cover also lifts any bad-cover mark straight away.
		myCover = input;
		coverBad = false;
	}
	
	private void OutOfCover(Cover input){
		// Only leaving the cover currently held clears myCover, so a late exit message from an old
		// cover leaves the newer one in place.
		if(myCover == input){
			myCover = null;
		}
		coverBad = false;
	}
	
	private void GoProne(){
		isProne = true;
	}
	
	private void SetGoalOrder(UnitOrderTypes order){
		// While carried, the goal order is passed on to the carrier, which currentTarget holds.
		if(currentOrder != UnitOrderTypes.Carried){
			goalOrder = order;
		}else{
			currentTarget.SendMessage("SetGoalOrder", order);
		}
	}
	
	/// <summary>
	/// Leaves isProne as it is, unlike the other MoveInto handlers.
	/// </summary>
	private void MoveIntoWeaponRange(){
		currentAction = UnitActionStates.MoveToAttack;
	}
	
	private void MoveIntoMeleeRange(){
		currentAction = UnitActionStates.MoveToAttack;
		isProne = false;
	}
	
	private void MoveIntoIncapacitateRange(){
		currentAction = UnitActionStates.MoveToAttack;
		isProne = false;
	}
	
	private void MoveIntoGrenadeRange(){
		currentAction = UnitActionStates.MoveToAttack;
		isProne = false;
	}
	
	/// <summary>
	/// Also marks the unit as moving at once rather than waiting for OnMoving.
	/// </summary>
	private void MoveIntoHealingRange(){
		currentAction = UnitActionStates.MoveToHeal;
		currentMove = UnitMovementStates.Moving;
		isProne = false;
	}
	
	private void MoveIntoMountRange(){
		currentAction = UnitActionStates.MoveToMount;
		isProne = false;
	}
	
	private void RotateTowardsTarget(){
	}
	
	/// <summary>
	/// Only a cover run ends when movement stops; any other action carries on.
	/// </summary>
	private void StopMoving(){
		currentMove = UnitMovementStates.Stopped;
		if(currentAction == UnitActionStates.RunForCover){
			currentAction = UnitActionStates.None;
		}
	}
	
	/// <summary>
	/// Switches the unit into a cover run and drops its target.
	/// </summary>
	public void MoveToCoverFinal(){
		currentAction = UnitActionStates.RunForCover;
		currentOrder = UnitOrderTypes.Move;
		currentMove = UnitMovementStates.Moving;
		currentTarget = null;
		targetUnitManager = null;
	}
	
	// Callbacks from Move Script
	//*****************************
	// Following Move Callbacks are called from Move Class
	public void OnMoving(){
		// The movement style follows the order: patrol moves slowly, and stealth and incapacitate
		// attacks move quietly. During SwordAnim the current movement state is left unchanged.
		if(currentOrder == UnitOrderTypes.Patrol){
			currentMove = UnitMovementStates.MovingSlow;
		}else if(currentOrder == UnitOrderTypes.Stealth || currentOrder == UnitOrderTypes.AttackIncapacitate){
			currentMove = UnitMovementStates.MovingStealth;
		}else if(currentOrder != UnitOrderTypes.SwordAnim){
			currentMove = UnitMovementStates.Moving;		
		}
	}
	
	/// <summary>
	/// Only Move and Stealth orders end when the destination is reached; attack and other orders
	/// survive. GoIdle, HaveDied and the Order methods call this through SendMessage to halt the
	/// unit.
	/// </summary>
	public void OnMoveComplete(){
		if(currentOrder == UnitOrderTypes.Move || currentOrder == UnitOrderTypes.Stealth){
			currentOrder = UnitOrderTypes.Idle;
		}
		currentMove = UnitMovementStates.Stopped;
	}
	
	/// <summary>
	/// Only a turn in progress is stopped, so a completed turn does not cancel other movement.
	/// </summary>
	private void OnTurnComplete(){
		if(currentMove == UnitMovementStates.Turning){
			currentMove = UnitMovementStates.Stopped;
		}
	}
	
	// Weapon Section
	//*****************************
	private void VerifyWeaponTarget(){
		currentAction = UnitActionStates.None;
	}
	
	private void AimWeapon(){
		currentAction = UnitActionStates.Aiming;	
	}
	
	/// <summary>
	/// Fire requests are ignored while reloading and outside ranged-attack or defend orders.
	/// StopMoving goes out through SendMessage, so it reaches this class's StopMoving and any other
	/// component on the object that has one.
	/// </summary>
	private void FireWeapon(){
		if (currentAction != UnitActionStates.Reloading) {
			if (currentOrder == UnitOrderTypes.AttackRanged || currentOrder == UnitOrderTypes.Defend) {
				currentAction = UnitActionStates.Firing;
				SendMessage("StopMoving");
			}
		}
	}
	
	private void SwingWeapon(){
		currentAction = UnitActionStates.Firing;
	}
	
	private void ReloadWeapon(){
		currentAction = UnitActionStates.Reloading;
	}
	
	// Items
	//*****************************
	// UI -> GotItemButton -> PlayerAIHandler -> Combat -> UnitManager
	public void GrenadeThrown(){
		// The item handlers that follow all return to Idle after use.
		currentAction = UnitActionStates.None;
		currentOrder = UnitOrderTypes.Idle;
	}
	
	/// <summary>
	/// Unlike the others, it leaves the action as Cloaked so that cloaking is still visible through
	/// CurrentUnitActionState.
	/// </summary>
	public void Cloak(){
		currentAction = UnitActionStates.Cloaked;
		currentOrder = UnitOrderTypes.Idle;
	}
	
	public void LaunchAirstrike(){
		currentAction = UnitActionStates.None;
		currentOrder = UnitOrderTypes.Idle;
	}
	
	public void DeployTurret(){
		currentAction = UnitActionStates.None;
		currentOrder = UnitOrderTypes.Idle;
	}
	
	// Healing
	//*****************************
	// Medkit and Nanite
	private void VerifyPatient(){
		// A failed patient check drops the heal order entirely.
		currentOrder = UnitOrderTypes.Idle;
		currentAction = UnitActionStates.None;
	}
	
	private void FacePatient(){
		currentAction = UnitActionStates.Aiming;	
	}
	
	private void BeginHealing(){
		currentAction = UnitActionStates.Heal;
	}
	
	// Universal
	//*****************************
	private void TargetKilled(){
		// A kill simply ends the current order through the normal idle path.
		GoIdle();
	}
	
	private void UnitSelected(bool isSelected){
		unitSelected = isSelected;
	}
	
	/// <summary>
	/// Does nothing for a dead unit. That is why OrderRevive sets isAlive before calling it.
	/// </summary>
	private void GoIdle(){
		if(isAlive){
			currentTarget = null;
			targetUnitManager = null;
			// Defend survives going idle in both the current and the goal order, so a defending
			// unit keeps defending after a kill or a stun.
			if (currentOrder != UnitOrderTypes.Defend) {
				currentOrder = UnitOrderTypes.Idle;
			}
			if (goalOrder != UnitOrderTypes.Defend) {
				goalOrder = UnitOrderTypes.None;
			}
			currentAction = UnitActionStates.None;
			
			// Stop Moving
			gameObject.SendMessage("OnMoveComplete");
			// OnMoveComplete is sent without DontRequireReceiver; this class always has one, so
			// the call always reaches a receiver.
			gameObject.SendMessage("PlayAtEaseAnimation",SendMessageOptions.DontRequireReceiver);
				
				// Redraw Weapon?
				if(!weaponActive){
					// Only the current weapon's meshes are shown again. The other weapons stay
					// hidden, as they were in Start.
					MeshRenderer[] meshes = currentWeapon.GetComponentsInChildren<MeshRenderer>();
					
					foreach(MeshRenderer mesh in meshes){
						mesh.enabled = true;
					}
					weaponActive = true;
					SendMessage("SetWeaponState", currentWeaponStats, SendMessageOptions.DontRequireReceiver);
				}
		}
	}
	
	private void GoWorkingIdle(){
		// Like GoIdle, but it forces IdleWorking, leaves goalOrder alone and hides every weapon
		// model instead of drawing one.
		if(isAlive){
			currentTarget = null;
			targetUnitManager = null;
				
			currentOrder = UnitOrderTypes.IdleWorking;
			currentAction = UnitActionStates.None;
			
			// Stop Moving
			gameObject.SendMessage("OnMoveComplete");
			gameObject.SendMessage("PlayAtEaseAnimation",SendMessageOptions.DontRequireReceiver);
				
			// Holster All Weapons
			for (int i = 0; i < equippedWeapons.Length; i++) {
				MeshRenderer[] meshes = equippedWeapons[i].GetComponentsInChildren<MeshRenderer>();
				foreach(MeshRenderer mesh in meshes){
					mesh.enabled = false;
				}
			}
			weaponActive = false;
			SendMessage("SetWeaponState", WeaponMountTypes.None, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	// EMP
	private void ReceiveStun(UnitTypes affectedUnitType){
		// Only units of the given type are stunned. A repeat stun restarts the timer from zero.
		if(isAlive){
			if(thisUnitStats.unitType == affectedUnitType){
				stunTimer = 0f;
				
				currentTarget = null;
				targetUnitManager = null;
				
				currentAction = UnitActionStates.None;
				currentOrder = UnitOrderTypes.Stunned;
				
				// Called at once because Update skips UpdateBehaviors while Stunned, so the
				// behaviours see the stun this frame.
				UpdateBehaviors();
				
				// Stop Moving
				gameObject.SendMessage("OnMoveComplete");
				gameObject.SendMessage("PlayAtEaseAnimation",SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	// Vehicles
	//*****************************
	// Ground Unit
	public void OrderEmbark(Transform target ){
		// Only prepares boarding: on success the order becomes Mount with the carrier as target,
		// and SucceedBoarding or FailBoarding later settles it. The carrier needs a
		// CarryingCapacity component, and an empty carrier also needs a UnitManager.
		if(isAlive){
			if(currentMove == UnitMovementStates.Moving || currentMove == UnitMovementStates.MovingSlow){
				SendMessage("OnMoveComplete");
			}
			
			if(currentAction != UnitActionStates.None){
				gameObject.SendMessage("PlayAtEaseAnimation",SendMessageOptions.DontRequireReceiver);
			}
			
			CarryingCapacity carrier = target.GetComponent<CarryingCapacity>();
			bool canBoard = false;
			
			// verify unit CTC
			// wait for pilot
			if(carrier.NumberOfPassengers() >= carrier.capacity){
				// For example, with capacity 4, a carrier holding 4 passengers refuses, one
				// holding 2 accepts anyone, and an empty one needs a pilot.
				Messenger<string, string>.Broadcast("hud_message", string.Empty, "noCapacity");
			}else if(carrier.NumberOfPassengers() > 0){
				canBoard = true;
			}else if(carrier.NumberOfPassengers() == 0){
				// A unit can board an empty vehicle only if its CTC list contains the vehicle's
				// requiredCTC.
				if(thisUnitStats.unitCTCs.Contains(target.GetComponent<UnitManager>().thisUnitStats.requiredCTC)){
					canBoard = true;
				}else{
					Messenger<string, string>.Broadcast("hud_message", string.Empty, "noCTCPilot");
				}
			}
			
			if(!canBoard){
				return;	
			}
			
			currentOrder = UnitOrderTypes.Mount;
			currentAction = UnitActionStates.None;
			currentTarget = target;
			targetUnitManager = currentTarget.GetComponent<BaseManager>();
		}
	}
	
	// Vehicle
	private void SucceedBoarding(GameObject carrier){
		// Marking the unit Carried first makes orders, goal orders and ranged attacks pass on to
		// the carrier.
		currentOrder = UnitOrderTypes.Carried;
		
		// With RAIN in use, the unit stops moving, colliding and being sensed. Its aspect is saved
		// in bufferAspect before being blanked.
		if(Globals.usingRAINAI){
			RAIN.Motion.AICharacterController charController = null;
			try{
				charController = gameObject.GetComponent<RAIN.Motion.AICharacterController>();
			}catch(System.Exception){
			}
			
			if(charController != null){
				charController.enabled = false;
			}
			
			NavMeshAgent nav = gameObject.GetComponent<NavMeshAgent>();
			if(nav != null){
				nav.enabled = false;
			}
			
			CapsuleCollider collider = gameObject.GetComponent<CapsuleCollider>();
			if(collider != null){
				collider.enabled = false;
			}
			
			try{
				RAIN.Ontology.Decoration decoration = GetComponent<RAIN.Ontology.Decoration>();
				bufferAspect = decoration.aspect.aspectName;
				decoration.aspect.aspectName = string.Empty;
			}catch(System.Exception){
			}	
		}
		
		// Moves the passenger 2000 units along its own up axis. Disembarked does not move it back.
		thisTransform.Translate(Vector3.up*2000);
	}
	
	// Vehicle
	private void FailBoarding(GameObject carrier){
		// Only a unit still waiting to mount is reset; any other order it has taken since is kept.
		if(currentOrder == UnitOrderTypes.Mount){
			currentOrder = UnitOrderTypes.Idle;
			currentAction = UnitActionStates.None;
			currentTarget = null;
			targetUnitManager = null;			
		}
	}
	
	// Vehicle
	private void ChangeOwner(UnitOwnerTypes unitOwner){
		// Idles first so the unit drops its target before the handler is replaced.
		GoIdle();
		
		// Destroy takes effect only at the end of the frame, so the new handler below is added
		// while the old one still exists.
		AIHandler aiHandler = GetComponent<AIHandler>();
		if(aiHandler != null){
			Destroy(aiHandler);
		}
		
		// Every unit that turns AI gets the base AIHandler whatever its type, plus the child
		// sensor. The player branch does not assign a sensor.
		if(unitOwner == UnitOwnerTypes.AI){
			aiHandler = gameObject.AddComponent<AIHandler>();
			gameObject.layer = Globals.layerEnemyUnit;
			try{
				GetComponent<RAIN.Ontology.Decoration>().aspect.aspectName = Globals.aiOwnerAspect;
			}catch(System.Exception){
			}	
			
			thisUnitStats.unitOwner = UnitOwnerTypes.AI;
				
			if(aiHandler != null){
				aiHandler.ally = Globals.aiOwnerAspect;
				aiHandler.target = Globals.playerOwnerAspect;
				aiHandler.mySensor = GetComponentInChildren<RAIN.Sensors.SphereSensor>();
			}
			
		}else if(unitOwner == UnitOwnerTypes.Player){
			aiHandler = gameObject.AddComponent<PlayerAIHandler>();
			gameObject.layer = Globals.layerPlayerUnit;
			
			try{
				GetComponent<RAIN.Ontology.Decoration>().aspect.aspectName = Globals.playerOwnerAspect;
			}catch(System.Exception){
			}	
			
			thisUnitStats.unitOwner = UnitOwnerTypes.Player;
			
			if(aiHandler != null){
				aiHandler.ally = Globals.playerOwnerAspect;
				aiHandler.target = Globals.aiOwnerAspect;
			}
		}
		
		RevealUnit();
	}
	
	
	// Vehicle
	private void Disembarked(){
		// Reverses SucceedBoarding's RAIN changes, including restoring the saved aspect, then
		// clears the unit back to Idle in both orders.
		if(Globals.usingRAINAI){
			try{
				RAIN.Motion.AICharacterController charController = gameObject.GetComponent<RAIN.Motion.AICharacterController>();
				if(charController != null){
					charController.enabled = true;
				}
			}catch(System.Exception){
			}
			
			NavMeshAgent nav = gameObject.GetComponent<NavMeshAgent>();
			if(nav != null){
				nav.enabled = true;
			}
			
			CapsuleCollider collider = gameObject.GetComponent<CapsuleCollider>();
			if(collider != null){
				collider.enabled = true;
			}
			
			try{
				RAIN.Ontology.Decoration decoration = GetComponent<RAIN.Ontology.Decoration>();
				decoration.aspect.aspectName = bufferAspect;
			}catch(System.Exception){
			}
		}
		
		currentOrder = UnitOrderTypes.Idle;
		goalOrder = UnitOrderTypes.Idle;
		
		currentAction = UnitActionStates.None;
		currentTarget = null;
		targetUnitManager = null;
	}

	// Orders from external sources
	//*****************************
	private void OrderUseItem(ItemPackage itemPackage){
		if(isAlive){
			// itemIndex picks a slot filled in Start; a slot that held Locked or Empty yields a
			// null item.
			currentItem = equippedItems[itemPackage.itemIndex];
			currentTarget = itemPackage.targetTransform;
			if(currentTarget != null){
				targetUnitManager = currentTarget.GetComponent<BaseManager>();
			}
			currentTargetPosition = itemPackage.targetPosition;
			
			// A moving unit is halted before using the item, except capital ships, which keep
			// moving.
			if(currentMove == UnitMovementStates.Moving || currentMove == UnitMovementStates.MovingSlow){
				// Ships are exempt from this message, in order to still have the MovingSlow option
				if(thisUnitStats.unitType != UnitTypes.VehicleShip){
					SendMessage("OnMoveComplete");
				}
			}
			if(currentAction != UnitActionStates.None){
				gameObject.SendMessage("PlayAtEaseAnimation",SendMessageOptions.DontRequireReceiver);
			}
			
			currentOrder = UnitOrderTypes.UseItem;
			currentAction = UnitActionStates.None;
			
			// The item model is switched on only once the order is set.
			NGUITools.SetActive(currentItem, true);
		}
	}
	
	/// <summary>
	/// A carried unit hands the attack to its carrier, and a unit with no current weapon ignores
	/// the order. The order does not depend on the target being in range.
	/// </summary>
	public void OrderRangedAttack(Transform target){
		if(isAlive){
			// Carrier being masked unit made attack
			if(currentWeapon == null || currentOrder == UnitOrderTypes.Carried){
				if(currentOrder == UnitOrderTypes.Carried){
					currentTarget.SendMessage("OrderRangedAttack", target);
				}
				return;
			}
			
			// A melee main weapon turns the order into a melee attack, and a ranged goal is
			// rewritten to melee to match.
			if(currentWeaponStats.weaponType == WeaponTypes.Melee){
				OrderMeleeAttack(target);
				
				if(goalOrder == UnitOrderTypes.AttackRanged){
					goalOrder = UnitOrderTypes.AttackMelee;
				}
			}else{
				if(currentMove == UnitMovementStates.Moving || currentMove == UnitMovementStates.MovingSlow){
					SendMessage("OnMoveComplete");
				}
				
				currentOrder = UnitOrderTypes.AttackRanged;
				currentAction = UnitActionStates.None;
				currentTarget = target;
				targetUnitManager = currentTarget.GetComponent<BaseManager>();
				
				// Attacking a unit of the same owner is cancelled. On the lowest difficulty, the
				// player also cannot shoot a unit that is fighting in melee and gets a HUD message
				// instead. Both checks need the target to carry a BaseManager.
				if(thisUnitStats.unitOwner == targetUnitManager.thisUnitStats.unitOwner){
					GoIdle();
				}else if(thisUnitStats.unitOwner == UnitOwnerTypes.Player && Globals.myPlayerStats.difficultyLevel == 0 && targetUnitManager.CurrentUnitOrder() == UnitOrderTypes.AttackMelee){
					Messenger<string, string>.Broadcast("hud_message", "cannotAttack", "cannotAttackDescription");
					GoIdle();					
				}
				
				if(thisUnitStats.hidden){
					// Firing reveals a hidden unit, and this also happens when one of the checks
					// above has just cancelled the attack.
					RevealUnit();
				}
			}
		
		}
	}
	
	public void OrderMeleeAttack(Transform target){
		if(isAlive){
			// Friend or foe is judged by layer here rather than by owner. Since unowned units
			// share the player layer, player units cannot melee them.
			if(thisUnitStats.canMelee && target.gameObject.layer != gameObject.layer){
				if(currentMove == UnitMovementStates.Moving || currentMove == UnitMovementStates.MovingSlow){
					SendMessage("OnMoveComplete");
				}
				
				currentOrder = UnitOrderTypes.AttackMelee;
				currentAction = UnitActionStates.None;
				currentTarget = target;
				targetUnitManager = currentTarget.GetComponent<BaseManager>();
			}else{
				GoIdle();
			}
		}
	}
	
	/// <summary>
	/// No owner or melee checks are made; any target is accepted.
	/// </summary>
	public void OrderIncapacitateAttack(Transform target){
		if(isAlive){
			if(currentMove == UnitMovementStates.Moving || currentMove == UnitMovementStates.MovingSlow){
				SendMessage("OnMoveComplete");
			}
			
			currentOrder = UnitOrderTypes.AttackIncapacitate;
			currentAction = UnitActionStates.None;
			currentTarget = target;
			targetUnitManager = currentTarget.GetComponent<BaseManager>();
		}
	}
	
	public void OrderDefend(Vector3 targetPos){
		if(isAlive){
			if(currentMove == UnitMovementStates.Moving || currentMove == UnitMovementStates.MovingSlow){
				SendMessage("OnMoveComplete");
			}
			
			currentOrder = UnitOrderTypes.Defend;
			currentAction = UnitActionStates.None;
			
			// Vector3.zero means defend where the unit stands, so no move is requested.
			if(targetPos != Vector3.zero){
				SendMessage("MoveToScreenPos", targetPos, SendMessageOptions.DontRequireReceiver);
			}
				
			currentTarget = null;
			targetUnitManager = null;
		}
	}
	
	public void OrderDefend(){
		if(isAlive){
			if(currentMove == UnitMovementStates.Moving || currentMove == UnitMovementStates.MovingSlow){
				SendMessage("OnMoveComplete");
			}
			
			currentOrder = UnitOrderTypes.Defend;
			currentAction = UnitActionStates.None;
				
			currentTarget = null;
			targetUnitManager = null;
		}
	}
	
	/// <summary>
	/// Ignored while using an item. A carried unit sends the destination to its carrier instead.
	/// </summary>
	public void OrderMove(Vector3 targetPos){
		if(isAlive && currentOrder != UnitOrderTypes.Carried && currentOrder != UnitOrderTypes.UseItem){
			currentOrder = UnitOrderTypes.Move;
			currentAction = UnitActionStates.None;
				
			SendMessage("MoveToScreenPos", targetPos, SendMessageOptions.DontRequireReceiver);
			gameObject.SendMessage("PlayAtEaseAnimation",SendMessageOptions.DontRequireReceiver);
			
			currentTarget = null;
			targetUnitManager = null;
		}else if(currentOrder == UnitOrderTypes.Carried){
			currentTarget.SendMessage("OrderMove", targetPos);
		}
	}
	
	public void OrderMove(Transform targetPoint){
		if(isAlive && currentOrder != UnitOrderTypes.Carried && currentOrder != UnitOrderTypes.UseItem){
			currentOrder = UnitOrderTypes.Move;
			currentAction = UnitActionStates.None;
			
			SendMessage("MoveToWaypoint", targetPoint, SendMessageOptions.DontRequireReceiver);
			gameObject.SendMessage("PlayAtEaseAnimation",SendMessageOptions.DontRequireReceiver);
			
			currentTarget = null;
			targetUnitManager = null;
		}else if(currentOrder == UnitOrderTypes.Carried){
			currentTarget.SendMessage("OrderMove", targetPoint);
		}
	}
	
	/// <summary>
	/// The weapon swap itself is done by whatever component answers SwapWeapons.
	/// </summary>
	public void OrderSwapWeapons(){
		if(isAlive){
			currentOrder = UnitOrderTypes.Idle;
			currentAction = UnitActionStates.None;
			
			gameObject.SendMessage("PlayAtEaseAnimation",SendMessageOptions.DontRequireReceiver);
			
			currentTarget = null;
			targetUnitManager = null;
			
			SendMessage("SwapWeapons", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void OrderRetreat(){
		if(isAlive){
			OnMoveComplete();
			currentOrder = UnitOrderTypes.Idle;
			currentAction = UnitActionStates.None;
			currentMove = UnitMovementStates.Stopped;
			
			// Cover is sought relative to the current target if there is one, or else relative to
			// the unit's own transform.
			if(currentTarget == null){
				SendMessage("MoveToCover", thisTransform, SendMessageOptions.DontRequireReceiver);
			}else{
				SendMessage("MoveToCover", currentTarget, SendMessageOptions.DontRequireReceiver);
			}
			
			currentTarget = null;
			targetUnitManager = null;
		}
	}
	
	public void OrderWalk(Vector3 targetPos){
		if(isAlive){
			OnMoveComplete();
			currentOrder = UnitOrderTypes.Stealth;
			currentAction = UnitActionStates.None;
			
			// Sent without DontRequireReceiver, so Unity reports an error if nothing on the object
			// handles MoveToScreenPos.
			SendMessage("MoveToScreenPos", targetPos);
			gameObject.SendMessage("PlayAtEaseAnimation",SendMessageOptions.DontRequireReceiver);
			
			currentTarget = null;
			targetUnitManager = null;
		}
	}
	
	/// <summary>
	/// Changes only the movement state, so OnMoving can replace it on the next movement update.
	/// </summary>
	public void OrderMoveSlow(){
		if(isAlive){
			currentMove = UnitMovementStates.MovingSlow;
		}
	}
	
	// Reveal when player stops moving the unit
	private void RevealUnit(){
		// Runs only while hidden, so a unit is revealed and announced to the HUD at most once per
		// hidden spell.
		if(thisUnitStats.hidden){
			thisUnitStats.hidden = false;
			tag = "unit";
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			for(int i = 0; i < renderers.Length; i++){
				renderers[i].enabled = true;
			}
			
			// Enabling every renderer also shows weapon models, so holstered weapons are hidden
			// again.
			if(!weaponActive){
				// Holster All Weapons
				for (int i = 0; i < equippedWeapons.Length; i++) {
					MeshRenderer[] meshes = equippedWeapons[i].GetComponentsInChildren<MeshRenderer>();
					
					foreach(MeshRenderer mesh in meshes){
						mesh.enabled = false;
					}
				}
			}
			
			// Waking a revealed unit restarts its sensor, undoing Start's sleep setup.
			if(thisUnitStats.sleeping){
				thisUnitStats.sleeping = false;
				thisTransform.Find("Sensor").gameObject.active = true;
			}
			
			if(shadow != null){
				shadow.SetActive(true);
			}
			
			AnimatorPlaceholder animator = GetComponentInChildren<AnimatorPlaceholder>();
			if(animator != null){
				animator.UnitRevealed();
			}
				
			Infantry_MecanimController mecController = GetComponent<Infantry_MecanimController>();
			if(mecController != null){
				mecController.enabled = true;
			}
				
			// Speak to player
			Messenger<Transform>.Broadcast("hud_new_contact", thisTransform);
		}
	}
	
	// woke all units in circle
	private void AwakeUnit(){
		// Wakes only the sensor and leaves the unit hidden if it was.
		if(thisUnitStats.sleeping){
			thisUnitStats.sleeping = false;
			thisTransform.Find("Sensor").gameObject.active = true;
		}
	}
	
	/// <summary>
	/// Current over maximum hit points as a fraction; for example, 30 of 120 gives 0.25.
	/// </summary>
	public float HealthIsPercent(){
		return (float)thisUnitStats.HitPoints / (float)thisUnitStats.MaxHitPoints;
	}
	
	// Animations call indirectly
	public void PlayFootstepAudio(){
		// Allows at most one footstep every 0.3 seconds at a random volume between 0.7 and 1.
		if(footstepLimitTimer < 0){
			audio.PlayOneShot(footstepAudio, Random.Range(0.7f, 1f));
			footstepLimitTimer = 0.3f;
		}
	}
	
	/// <summary>
	/// Living units ignore this call.
	/// </summary>
	private void OrderRevive(bool forceReviveNPC){
		if(isAlive){
			return;
		}
		
		// A normal revive costs one bio human and needs at least one in stock. A forced revive is
		// free and keeps the current aspect.
		if(LevelManager.bioHumans > 0 || forceReviveNPC){
			isAlive = true;
			thisUnitStats.HitPoints = thisUnitStats.MaxHitPoints;
			thisUnitStats.incapacitated = false;
			
			if(shadow != null){
				shadow.SetActive(true);
			}
			
			// Only Spend BioHuman if it's being revived because player had enough resources
			if(!forceReviveNPC){
				// The HUD counter is updated right after the stock changes.
				LevelManager.bioHumans--;
				Messenger.Broadcast("hud_bio_human");
				
				// change to match selectors
				try{
					GetComponent<RAIN.Ontology.Decoration>().aspect.aspectName = Globals.playerOwnerAspect;
				}catch(System.Exception){
				}	
			}
			
			// HaveDied turned the collider off, so it is turned back on here.
			if(!collider.enabled){
				collider.enabled = true;
			}
			
			if(thisUnitStats.unitOwner == UnitOwnerTypes.Player){
				Messenger<UnitStats>.Broadcast("level_pc_revived", thisUnitStats);
			}
			
			// Lifts the unit one unit along its up axis before turning navigation back on.
			thisTransform.Translate(Vector3.up*1);
			NavMeshAgent nav = gameObject.GetComponent<NavMeshAgent>();
			if(nav != null){
				nav.enabled = true;
			}
			
			Infantry_MecanimController mecController = GetComponent<Infantry_MecanimController>();
			if(mecController != null){
				mecController.enabled = true;
			}
			
			// Must come after isAlive is set, since GoIdle does nothing for a dead unit. It also
			// shows the current weapon again.
			GoIdle();
			
			// Achievments
			if(thisUnitStats.unitOwner == UnitOwnerTypes.Player && !LevelManager.currentMissionIsSkirmish){
				StatsManager.Instance.AddAchievementProgress(Achievements.LIFE_SAVING_AWARD, 1);
			}
		}
	}
	
	/// <summary>
	/// Handles death: state is frozen first, then rewards and events are sent, then the model is
	/// removed or left as a wreck, and cover is released last.
	/// </summary>
	private void HaveDied(){
		// Prep AI for Destruction
		isAlive = false;
		// Clearing isAlive first makes every later order and GoIdle call do nothing.
		if(collider != null){
			collider.enabled = false;
		}
		
		// Stop in their tracks
		SendMessage("CancelWeaponFire", SendMessageOptions.DontRequireReceiver);
		
		// DEAD replaces both orders, so anything that reads the current or goal order sees the
		// death.
		currentOrder = UnitOrderTypes.DEAD;
		goalOrder = UnitOrderTypes.DEAD;
		currentAction = UnitActionStates.None;
		
		// Cancel Any Movement
		SendMessage("OnMoveComplete");
		
		if(shadow != null){
			shadow.SetActive(false);
		}
		
		// Reward Player with CEP
		if(thisUnitStats.unitOwner == UnitOwnerTypes.AI && thisUnitStats.unitType != UnitTypes.VehicleShip){
			// No CEP for Capital Ships, handled differently
			LevelManager.ChangeCEP(thisUnitStats.unitCEPValue);
			
			// Set pieces are not counted as kills here, though they still give CEP.
			if(thisUnitStats.unitType != UnitTypes.SetPiece){
				// Crates Counted by StorageCrate
				Messenger<UnitStats, int>.Broadcast("level_enemy_killed", thisUnitStats, 1);
			}
			
			// Outside skirmish, the outline is removed from dead enemies.
			if(!LevelManager.currentMissionIsSkirmish){
				Renderer[] renderers = GetComponentsInChildren<Renderer>();
				for(int i = 0; i < renderers.Length; i++){
					renderers[i].material.SetFloat("_Outline", 0);
				}	
			}
			
			// Crates drop loot only on a random roll: the roll is 0 to 99, so a chance of 25 drops
			// on 25 of the 100 values. Other enemies that drop loot always do.
			if(thisUnitStats.unitType == UnitTypes.SetPiece){
				// Crate
				int dice = Random.Range(0, 100);
				if(dice < Globals.lootDropChanceCrate && thisUnitStats.dropsLoot){
					Messenger<Vector3>.Broadcast("level_spawn_loot", thisTransform.position);	
				}
			}else if(thisUnitStats.dropsLoot){
				Messenger<Vector3>.Broadcast("level_spawn_loot", thisTransform.position);	
			}
			
		}else if(thisUnitStats.unitOwner == UnitOwnerTypes.Player){
			Messenger<UnitStats>.Broadcast("level_pc_killed", thisUnitStats);
		}
		
		// Turrets and set pieces explode.
		if(thisUnitStats.unitType == UnitTypes.Turret || thisUnitStats.unitType == UnitTypes.SetPiece){
			Messenger<ExplosionTypes, Transform>.Broadcast("particle_explosion",ExplosionTypes.TurretExplosion,thisTransform);
			
			// Skirmish crates are only switched off with full hit points, ready to be used again.
			if(LevelManager.currentMissionIsSkirmish && thisUnitStats.unitType == UnitTypes.SetPiece){
				// Crates that Regen in Skirmish
				gameObject.SetActive(false);		
				// isAlive stays false here, so the crate's orders stay ignored until something
				// revives it.
				thisUnitStats.HitPoints = thisUnitStats.MaxHitPoints;
			}else{
				// Destory only the Turret Part
				BroadcastMessage("Explode", SendMessageOptions.DontRequireReceiver);
				// Destroy is deferred, so the cover release at the end still runs for this object.
				Destroy(gameObject);
			}
		}else{
				// Clean Up RAIN Components on Enemy Units
				// clean up animated units
				if(Globals.usingRAINAI){
					// Enemy, unowned and non-infantry player units lose their navigation and RAIN
					// parts. In skirmish, these parts are kept.
					if(thisUnitStats.unitOwner == UnitOwnerTypes.AI || thisUnitStats.unitOwner == UnitOwnerTypes.None || (thisUnitStats.unitOwner == UnitOwnerTypes.Player && thisUnitStats.unitType != UnitTypes.Infantry)){
						if(!LevelManager.currentMissionIsSkirmish){
							Destroy(GetComponent<NavMeshAgent>());
							try{
								Destroy(GetComponent<RAIN.Ontology.Decoration>());	
								Destroy(GetComponent<RAIN.Ontology.Entity>());
								Destroy(GetComponent<RAIN.Core.RAINAgent>());
								Destroy(GetComponentInChildren<RAIN.Path.RAINPathManager>());
								Destroy(GetComponentInChildren<RAIN.Sensors.SphereSensor>());
								Destroy(GetComponentInChildren<RAIN.Minds.BehaviorTreeMind>());
							}catch(System.Exception){
							}
						}
						
						// Cleanup RAIN components but not controller on player dudes (careful emptying vehicles)
					}else if(thisUnitStats.unitOwner == UnitOwnerTypes.Player && thisUnitStats.unitType == UnitTypes.Infantry){
						// Player infantry keep their controller: only their aspect is blanked and
						// navigation turned off. The collider is turned back on after the top of
						// this method turned it off.
						try{
							// only the decoration needs removal
							GetComponent<RAIN.Ontology.Decoration>().aspect.aspectName = string.Empty;
						}catch(System.Exception){
						}
					
						// Get rid of Nav, as animator will freak otherwise
						NavMeshAgent nav = GetComponent<NavMeshAgent>();
						if(nav != null){
							nav.enabled = false;
						}
						
						collider.enabled = true;
					}
				}
				
				// Wheeled and tracked vehicles tilt, turn to the destroyed material and start
				// burning outside skirmish, and they explode in every mode.
				if(thisUnitStats.unitType == UnitTypes.VehicleWheeled || thisUnitStats.unitType == UnitTypes.VehicleTank){
					if(!LevelManager.currentMissionIsSkirmish){
						iTween.RotateAdd(gameObject, new Vector3(0,30,30), 0.5f);
						ChangeToDestroyedMaterial();
						Messenger<Transform, UnitTypes>.Broadcast("particle_fire_spawn", thisTransform, thisUnitStats.unitType);
					}
					Messenger<ExplosionTypes, Transform>.Broadcast("particle_explosion",ExplosionTypes.VehicleExplosion,thisTransform);
				}else if(thisUnitStats.unitType == UnitTypes.VehicleMech){
					if(!LevelManager.currentMissionIsSkirmish){
						// Give it time to select units etc...
						Invoke("ChangeToDestroyedMaterial",3);
						// For mechs, the destroyed material is applied three seconds later.
						Messenger<Transform, UnitTypes>.Broadcast("particle_fire_spawn", thisTransform, thisUnitStats.unitType);
					}
					Messenger<ExplosionTypes, Transform>.Broadcast("particle_explosion",ExplosionTypes.MechExplosion,thisTransform);
				}
		}
		
		// Tells the cover it is free. OutOfCover then reaches this component through SendMessage
		// and clears myCover.
		if(myCover != null){
			myCover.SendMessage("OccupantDied", SendMessageOptions.DontRequireReceiver);
			SendMessage("OutOfCover", myCover, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Replaces the material on every mesh and skinned mesh under the unit, weapons included, with
	/// the level's destroyed material.
	/// </summary>
	private void ChangeToDestroyedMaterial(){
		MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
		for(int i = 0; i < meshRenderers.Length; i++){
			meshRenderers[i].material = LevelManager.destroyedMaterial;
		}
		
		SkinnedMeshRenderer[] skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
		for(int i = 0; i < skinnedMeshRenderers.Length; i++){
			skinnedMeshRenderers[i].material = LevelManager.destroyedMaterial;
		}
	}
}
