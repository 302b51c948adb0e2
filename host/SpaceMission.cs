// The space missions as the Unity project held them: the ship prefabs (the player's gunship, enemy
// fighters, a capital ship, the missiles and blaster bolts the ship items launch, the resupply
// shuttle, a starbase with its warning light) and the scenes Mission05 and Mission11: LevelManager
// with its LevelStats (missionType SpaceShip), the hex grid the ships fly over, the camera rig, the
// HUD (with the control manager and its finger gestures), the particle manager and the mission events.
// The camera looks straight down on the field: screen (640, 400) is the field's centre, screen up
// is +z, and the hexes sit on the plane y = 0.
using System.Collections.Generic;
using System.Linq;
using RAIN.Core;
using RAIN.Ontology;
using RAIN.Sensors;
using UnityEngine;

namespace Host
{
	public static class SpaceMission
	{
		// the project's layers (Globals.Awake gives the same numbers; missiles fly on 20, as ShipManager and UseMissile set)
		public const int LayerEnemyUnit = 8, LayerUI = 9, LayerPlayerUnit = 11, LayerSensor = 13, LayerItem = 16, LayerMissile = 20;

		// the ship items: three missiles the swap button cycles through and the blaster (index 3 of a
		// ship's items, UnitControlManager.FireBlaster); ids the menu lists no item under
		public const ItemModels HornetMissile = (ItemModels)13, SwarmMissile = (ItemModels)18, EMPMissile = (ItemModels)19, Blaster = (ItemModels)20;

		/// <summary>Centre of the field (the camera looks down on it).</summary>
		public static readonly Vector3 FieldCentre = new Vector3(39f, 0f, 40f);

		// ---------------------------------------------------------------- effects

		/// <summary>A plain visual effect: particles on an object.</summary>
		public static GameObject Effect(string name)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<ParticleSystem>();
			return go;
		}

		/// <summary>The particle manager of the mission scenes, with its explosion, flash, tracer and fire prefabs (arrays indexed by WeaponTypes and UnitTypes).</summary>
		public static GameObject Particles()
		{
			GameObject go = new GameObject("ParticleManager");
			ParticleManager p = go.AddComponent<ParticleManager>();
			p.vehicleExplosionPrefab = Engine.BuildAsset(() => Effect("VehicleExplosion"));
			p.fragGrenadeExplosionPrefab = Engine.BuildAsset(() => Effect("FragGrenadeExplosion"));
			p.turretExplosionPrefab = Engine.BuildAsset(() => Effect("TurretExplosion"));
			p.flashExplosionPrefab = Engine.BuildAsset(() => Effect("FlashExplosion"));
			p.smokeExplosionPrefab = Engine.BuildAsset(() => Effect("SmokeExplosion"));
			p.empExplosionPrefab = Engine.BuildAsset(() => Effect("EMPExplosion"));
			p.miceExplosionPrefab = Engine.BuildAsset(() => Effect("MechExplosion"));
			p.capitalShipExplosionPrefab = Engine.BuildAsset(() => Effect("CapitalShipExplosion"));
			int weaponTypes = System.Enum.GetValues(typeof(WeaponTypes)).Length;
			int unitTypes = System.Enum.GetValues(typeof(UnitTypes)).Length;
			p.muzzleFlashes = Enumerable.Range(0, weaponTypes).Select(i => Engine.BuildAsset(() => Effect("MuzzleFlash" + (WeaponTypes)i))).ToArray();
			p.tracerFire = Enumerable.Range(0, weaponTypes).Select(i => Engine.BuildAsset(() => Tracer((WeaponTypes)i))).ToArray();
			p.impactEffects = Enumerable.Range(0, weaponTypes).Select(i => Engine.BuildAsset(() => Effect("Impact" + (WeaponTypes)i))).ToArray();
			p.fireSmoke = Enumerable.Range(0, unitTypes).Select(i => Engine.BuildAsset(() => Effect("FireSmoke" + (UnitTypes)i))).ToArray();
			return go;
		}

		static GameObject Tracer(WeaponTypes type)
		{
			GameObject go = new GameObject("Tracer" + type);
			GameObject particles = new GameObject("Particles");
			particles.transform.parent = go.transform;
			particles.AddComponent<ParticleSystem>();
			return go;
		}

		// ---------------------------------------------------------------- ship items and missiles

		/// <summary>A missile (or blaster bolt): a homing unit that flies at its speed, senses enemies ahead, bursts on contact (SplashDamage) and fizzles at the end of its life.</summary>
		static GameObject Missile(string name, float speed, float turnRate, int damage, float radius, ExplosionTypes explosion, float senseAngle)
		{
			GameObject go = new GameObject(name) { layer = LayerMissile };
			SphereCollider body = go.AddComponent<SphereCollider>();
			body.radius = 0.5f;
			body.isTrigger = true;
			Rigidbody rb = go.AddComponent<Rigidbody>();
			rb.isKinematic = true;
			rb.useGravity = false;
			go.AddComponent<RAINAgent>();
			ShipManager manager = go.AddComponent<ShipManager>();
			manager.thisUnitStats = new UnitStats
			{
				unitName = name, unitType = UnitTypes.Missile, unitOwner = UnitOwnerTypes.Player, speed = speed, sensorRadius = 30f,
				unitWeapons = new WeaponModels[0], unitItems = new ItemModels[0], MaxHitPoints = 1,
			};
			GameObject sensorObject = new GameObject("Sensor") { layer = LayerSensor };
			sensorObject.transform.parent = go.transform;
			Sensor(sensorObject);
			SphereSensor sensor = sensorObject.GetComponent<SphereSensor>();
			MissileAIHandler ai = go.AddComponent<MissileAIHandler>();
			ai.target = "enemysoldier";
			ai.ally = "playersquad";
			ai.mySensor = sensor;
			ai.senseAngle = senseAngle;
			go.AddComponent<MoveMissile>().turningRadiusInRadians = turnRate;
			MissileExplode explode = go.AddComponent<MissileExplode>();
			explode.explosionFX = Engine.BuildAsset(() => Effect(name + "Burst"));
			SplashDamage splash = go.AddComponent<SplashDamage>();
			splash.damage = damage;
			splash.radius = radius;
			splash.explosionType = explosion;
			splash.thisCollider = body;
			splash.activationTimerLimit = 0.3f;
			GameObject model = new GameObject("Model");
			model.transform.parent = go.transform;
			model.AddComponent<MeshRenderer>();
			return go;
		}

		static GameObject ShipItem(ItemModels model, int quantity, bool limited, float lifeTime, GameObject missile)
		{
			GameObject go = new GameObject("item" + (int)model);
			ItemStats s = go.AddComponent<ItemStats>();
			s.itemType = ItemTypes.Grenade;
			s.itemModel = model;
			s.itemDescription = "itemDesc" + (int)model;
			s.limitedQuantity = limited;
			s.itemQuantity = quantity;
			s.itemStartingQuantity = quantity;
			s.range = lifeTime;		// UseMissile makes it the missile's life in seconds
			s.canTargetEnemyUnit = true;
			s.targetUnitTypes = new List<UnitTypes> { UnitTypes.VehicleFighterShip, UnitTypes.VehicleShip };
			s.prefab = missile;
			go.AddComponent<UseMissile>();
			return go;
		}

		/// <summary>The ship items the Globals prefab holds beside the infantry items: the Hornet, Swarm and EMP missiles and the blaster.</summary>
		public static GameObject[] ShipItems()
		{
			return new[]
			{
				ShipItem(HornetMissile, 4, true, 6f, Engine.BuildAsset(() => Missile("HornetMissile", 18f, 2.5f, 40, 3f, ExplosionTypes.VehicleExplosion, 120f))),
				ShipItem(SwarmMissile, 6, true, 4f, Engine.BuildAsset(() => Missile("SwarmMissile", 26f, 3f, 20, 2f, ExplosionTypes.ImpactCollision, 120f))),
				ShipItem(EMPMissile, 2, true, 6f, Engine.BuildAsset(() => Missile("EMPMissile", 16f, 2f, 0, 8f, ExplosionTypes.EMPExplosion, 120f))),
				ShipItem(Blaster, 1, false, 2f, Engine.BuildAsset(() => Missile("BlasterBolt", 40f, 1f, 12, 1.5f, ExplosionTypes.ImpactCollision, 25f))),
			};
		}

		// ---------------------------------------------------------------- ships

		/// <summary>A RAIN sphere sensor: its range is the sphere's radius (ShipManager sets it from the stats); the sphere takes no part in the physics (no trigger contacts, no ray hits).</summary>
		static void Sensor(GameObject sensorObject)
		{
			SphereCollider sphere = sensorObject.AddComponent<SphereCollider>();
			sphere.isTrigger = true;
			sphere.enabled = false;
			sensorObject.AddComponent<SphereSensor>();
		}

		/// <summary>What every ship is made of: a tagged root with its collider, RAIN agent and decoration, the ship manager, flight (MoveFighter), gun (UseShipWeapon), health, a sensor child and a model child.</summary>
		static GameObject Ship(string name, UnitStats stats, Vector3 size, float turnRate)
		{
			bool player = stats.unitOwner == UnitOwnerTypes.Player;
			GameObject go = new GameObject(name) { tag = "unit", layer = player ? LayerPlayerUnit : LayerEnemyUnit };
			go.AddComponent<BoxCollider>().size = size;
			go.AddComponent<RAINAgent>();
			go.AddComponent<Decoration>().aspect.aspectName = player ? "playersquad" : "enemysoldier";
			go.AddComponent<Entity>();
			go.AddComponent<AudioSource>();
			ShipManager manager = go.AddComponent<ShipManager>();
			manager.thisUnitStats = stats;
			manager.weaponBarrelOffset = new Vector3(0f, 0f, size.z / 2f + 1f);
			MoveFighter flight = go.AddComponent<MoveFighter>();
			flight.lockedToPlane = true;
			flight.turningRadiusInRadians = turnRate;
			go.AddComponent<UseShipWeapon>();
			go.AddComponent<Health>().impactEffect = Engine.BuildAsset(() => Effect("ShipImpact"));
			GameObject sensorObject = new GameObject("Sensor") { layer = LayerSensor };
			sensorObject.transform.parent = go.transform;
			Sensor(sensorObject);
			GameObject model = new GameObject("Model");
			model.transform.parent = go.transform;
			model.AddComponent<MeshRenderer>();
			return go;
		}

		static GameObject Shield(GameObject ship, float size)
		{
			GameObject shield = new GameObject("Shield");
			shield.transform.parent = ship.transform;
			shield.transform.localScale = new Vector3(size, size, size);
			MeshRenderer r = shield.AddComponent<MeshRenderer>();
			r.material = new Material(Shader.Find("Transparent/Diffuse"));
			ship.GetComponent<ShipManager>().shieldRenderer = r;
			return shield;
		}

		/// <summary>The player's gunship: a machine gun that fires on its own at enemies in range, the three missiles and the blaster, shields with three charges; its loss is broadcast as "&lt;name&gt;Destroyed".</summary>
		public static GameObject PlayerShip(string name)
		{
			UnitStats stats = new UnitStats
			{
				unitName = name, unitType = UnitTypes.VehicleShip, unitOwner = UnitOwnerTypes.Player, attackRanged = 6, speed = 9f, sensorRadius = 28f,
				unitWeapons = new[] { WeaponModels.GPMG_MachineGun }, unitItems = new[] { HornetMissile, SwarmMissile, EMPMissile, Blaster },
				maxShieldHP = 30, shieldUses = 3, shieldStartingUses = 3, MaxHitPoints = 120,
			};
			GameObject ship = Ship(name, stats, new Vector3(3f, 1.5f, 4f), 1.4f);
			Shield(ship, 6f).GetComponent<MeshRenderer>().enabled = false;
			UnitStateBroadcaster lost = ship.AddComponent<UnitStateBroadcaster>();
			lost.instigatingState = UnitOrderTypes.DEAD;
			lost.messageTag = name + "Destroyed";
			return ship;
		}

		/// <summary>An enemy fighter: it finds the player's ship with its sensor, makes strafing runs at it and fires its gun; its model floats behind the hull's turns.</summary>
		public static GameObject Fighter(string name, int cep)
		{
			UnitStats stats = new UnitStats
			{
				unitName = name, unitType = UnitTypes.VehicleFighterShip, unitOwner = UnitOwnerTypes.AI, attackRanged = 5, speed = 8f, sensorRadius = 55f,
				unitCEPValue = cep, unitWeapons = new[] { WeaponModels.FG45_Rifle }, unitItems = new ItemModels[0], MaxHitPoints = 30,
			};
			GameObject ship = Ship(name, stats, new Vector3(2f, 1f, 3f), 1.2f);
			FloatyMovementDelay floaty = ship.transform.Find("Model").gameObject.AddComponent<FloatyMovementDelay>();
			floaty.acceleration = 6f;
			floaty.turningAcceleration = 60f;
			return ship;
		}

		/// <summary>The enemy capital ship: slow and shielded, it steers for the enemies its long-range sensor finds; its two turrets turn toward and fire at them.</summary>
		public static GameObject CapitalShip(string name)
		{
			UnitStats stats = new UnitStats
			{
				unitName = name, unitType = UnitTypes.VehicleShip, unitOwner = UnitOwnerTypes.AI, attackRanged = 3, speed = 2.5f, sensorRadius = 90f,
				unitCEPValue = 300, unitWeapons = new[] { WeaponModels.GPMG_MachineGun }, unitItems = new ItemModels[0],
				maxShieldHP = 60, currentShieldHP = 60, MaxHitPoints = 200,
			};
			GameObject ship = Ship(name, stats, new Vector3(8f, 4f, 20f), 0.25f);
			ship.GetComponent<ShipManager>().isCapitalShip = true;
			Shield(ship, 24f);
			for (int i = 0; i < 2; i++)
				Turret(ship, "Turret" + (i + 1), new Vector3(0f, 3f, i == 0 ? 6f : -6f));
			return ship;
		}

		/// <summary>A gun turret on a capital ship: an AI turret unit (ShipManager gives it a TurretAIHandler) whose sensor finds the player's ship: AngleTowardsShips turns it toward the ship it targets, UseShipWeapon fires once it faces it. It is a part of the ship: the hull takes the hits, its own collider (which ShipManager turns off when the ship dies) stays off.</summary>
		static void Turret(GameObject ship, string name, Vector3 localPosition)
		{
			GameObject turret = new GameObject(name) { layer = LayerEnemyUnit };
			turret.transform.parent = ship.transform;
			turret.transform.localPosition = localPosition;
			turret.AddComponent<BoxCollider>().enabled = false;
			turret.AddComponent<RAINAgent>();
			turret.AddComponent<Decoration>();
			turret.AddComponent<AudioSource>();
			ShipManager manager = turret.AddComponent<ShipManager>();
			manager.thisUnitStats = new UnitStats
			{
				unitName = name, unitType = UnitTypes.Turret, unitOwner = UnitOwnerTypes.AI, attackRanged = 3, sensorRadius = 60f,
				unitWeapons = new[] { WeaponModels.GPMG_MachineGun }, unitItems = new ItemModels[0], MaxHitPoints = 40,
			};
			manager.weaponBarrelOffset = new Vector3(0f, 0f, 1.5f);
			turret.AddComponent<UseShipWeapon>();
			turret.AddComponent<AngleTowardsShips>().DetectionRange = 150f;
			GameObject sensorObject = new GameObject("Sensor") { layer = LayerSensor };
			sensorObject.transform.parent = turret.transform;
			Sensor(sensorObject);
			turret.AddComponent<MeshRenderer>();
		}

		/// <summary>The starbase: a set piece with its blinking warning light.</summary>
		public static GameObject Starbase(string name)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<BoxCollider>().size = new Vector3(16f, 6f, 16f);
			go.AddComponent<MeshRenderer>();
			GameObject light = new GameObject("WarningLight");
			light.transform.parent = go.transform;
			light.transform.localPosition = new Vector3(0f, 4f, 0f);
			MeshRenderer lightRenderer = light.AddComponent<MeshRenderer>();
			lightRenderer.material = new Material(Shader.Find("Transparent/Diffuse"));
			light.AddComponent<StarbaseLight>();
			return go;
		}

		/// <summary>The resupply shuttle that LevelManager brings in: it flies to the player's ship, docks, resupplies it and leaves.</summary>
		public static GameObject ResupplyShuttle()
		{
			GameObject go = new GameObject("ResupplyShuttle");
			go.AddComponent<MeshRenderer>();
			ResupplyShuttleManager m = go.AddComponent<ResupplyShuttleManager>();
			GameObject hyperspace = new GameObject("Hyperspace");
			hyperspace.transform.parent = go.transform;
			m.hyperspaceParticles = hyperspace.AddComponent<ParticleSystem>();
			GameObject engine = new GameObject("Engine");
			engine.transform.parent = go.transform;
			engine.AddComponent<ParticleSystem>();
			m.engineParticles = new[] { engine };
			return go;
		}

		/// <summary>The loot drop LevelManager keeps a pool of: a pickup area.</summary>
		public static GameObject LootDropPrefab()
		{
			GameObject go = new GameObject("LootDrop") { layer = LayerItem };
			SphereCollider area = go.AddComponent<SphereCollider>();
			area.radius = 1.5f;
			area.isTrigger = true;
			go.AddComponent<LootDrop>();
			go.AddComponent<MeshRenderer>();
			return go;
		}

		// ---------------------------------------------------------------- scene pieces

		/// <summary>The camera rig CameraControlManager drives: an offset that pans, a rotate offset and the main camera under them.</summary>
		public static Camera CameraRig(Vector3 focus, float height, float pitch)
		{
			GameObject offset = new GameObject("CameraOffset");
			offset.transform.position = focus;
			GameObject rotate = new GameObject("CameraRotateOffset");
			rotate.transform.parent = offset.transform;
			rotate.transform.localPosition = Vector3.zero;
			GameObject cam = new GameObject("Main Camera") { tag = "MainCamera" };
			cam.transform.parent = rotate.transform;
			cam.transform.localPosition = new Vector3(0f, height, pitch >= 89f ? 0f : -height / Mathf.Tan(pitch * Mathf.Deg2Rad));
			cam.transform.localRotation = Quaternion.Euler(pitch, 0f, 0f);
			Camera camera = cam.AddComponent<Camera>();
			camera.cullingMask = ~(1 << LayerUI);
			CameraControlManager control = cam.AddComponent<CameraControlManager>();
			control.cameraOffsetTransform = offset.transform;
			control.cameraRotateOffsetTransform = rotate.transform;
			control.mainCameraTransform = cam.transform;
			return camera;
		}

		/// <summary>The level's LevelStats (tagged "levelStats", read and destroyed by LevelManager) and the LevelManager with its prefabs.</summary>
		public static LevelManager Level(MissionTypes type, Vector2 xLimits, Vector2 zLimits, GameObject[] loot)
		{
			GameObject statsObject = new GameObject("LevelStats") { tag = "levelStats" };
			LevelStats stats = statsObject.AddComponent<LevelStats>();
			stats.missionType = type;
			stats.levelCameraXLimits = xLimits;
			stats.levelCameraZLimits = zLimits;
			stats.availableLoot = loot;
			stats.bioHumanStartQuantity = type == MissionTypes.Infantry ? 2 : 0;
			stats.lightAirstrikeStartQuantity = type == MissionTypes.Infantry ? 1 : 0;
			stats.heavyAirstrikeStartQuantity = type == MissionTypes.Infantry ? 1 : 0;
			stats.bloodhoundSupportStartQuantity = type == MissionTypes.Infantry ? 1 : 0;
			LevelManager level = new GameObject("LevelManager").AddComponent<LevelManager>();
			level.globalsPrefab = Engine.BuildAsset(Prefabs.Globals);
			level.lootDropPrefab = Engine.BuildAsset(LootDropPrefab);
			level.resupplyShuttle = Engine.BuildAsset(ResupplyShuttle);
			level.detroyedVehicleMaterial = new Material(Shader.Find("Diffuse")) { name = "DestroyedVehicle" };
			return level;
		}

		/// <summary>The hex grid the ships fly over, on the hex layer that MoveFighter and the touch controls aim at.</summary>
		static HexagonManager HexGrid()
		{
			HexagonManager grid = new GameObject("HexGrid").AddComponent<HexagonManager>();
			grid.sideLength = 10f;
			grid.fieldWidth = 10;
			grid.fieldHeight = 3;
			grid.Construct();
			HexGenerator.SetupDebugVisualization(grid.hexMatrix);
			return grid;
		}

		/// <summary>A mission event's text fields as the inspector keeps them: empty, not missing.</summary>
		public static T Event<T>(T e, string key) where T : MissionEvent
		{
			e.eventKey = key;
			e.activateEventKey = e.deactivateEventKey = e.missionDialogKey = e.missionDialogKeyKeyboard = string.Empty;
			return e;
		}

		/// <summary>A mission event that fires its key once the ship is destroyed.</summary>
		static void KeyOnDeath(GameObject ship, string key)
		{
			Event(ship.AddComponent<MissionUnitStateEvent>(), key).requiredUnitState = UnitOrderTypes.DEAD;
		}

		/// <summary>A mission event that fires its key once another key reaches an amount (for example every fighter of a wing down).</summary>
		static void KeyOnCount(string name, string requiredKey, int amount, string key)
		{
			MissionMessageTagEvent e = Event(new GameObject(name).AddComponent<MissionMessageTagEvent>(), key);
			e.requiredEventKey = requiredKey;
			e.requiredEventKeyAmount = amount;
		}

		/// <summary>The level listener that fails the mission when a state broadcast (a unit's UnitStateBroadcaster) comes in.</summary>
		public static void FailOn(string messageTag)
		{
			LevelBroadcastListener l = new GameObject("MissionFailed" + messageTag).AddComponent<LevelBroadcastListener>();
			l.messageTag = messageTag;
			l.messageEventName = "statebroadcast_message";
			l.messageAction = LevelEventTypes.MissionFailed;
			l.actionData = string.Empty;
			l.requiredEventTags = new string[0];
			l.requiredEventAmounts = new float[0];
		}

		static GameObject Place(GameObject go, float x, float z, float heading)
		{
			go.transform.position = new Vector3(x, 0f, z);
			go.transform.rotation = Quaternion.Euler(0f, heading, 0f);
			return go;
		}

		/// <summary>What both space missions hold: level, HUD, controls, camera, particles, grid and the player's ship.</summary>
		static void Common(string playerShip)
		{
			Level(MissionTypes.SpaceShip, new Vector2(0f, 80f), new Vector2(0f, 80f), new GameObject[0]);
			Object.Instantiate(Engine.BuildAsset(Prefabs.GameMusic));
			CameraRig(FieldCentre, 75f, 90f);
			MissionHud.Build();
			Particles();
			HexGrid();
			Place(PlayerShip(playerShip), 12f, 15f, 45f);
			FailOn(playerShip + "Destroyed");
		}

		/// <summary>Mission 5: destroy the capital ship (primary 1) and its fighter wing (primary 2); the scout is the secondary.</summary>
		public static void Mission05()
		{
			Common("Vanguard");
			KeyOnDeath(Place(CapitalShip("Dreadnought"), 66f, 66f, 225f), "m5primary1");
			string[] wing = { "Raider1", "Raider2", "Raider3" };
			for (int i = 0; i < wing.Length; i++)
				KeyOnDeath(Place(Fighter(wing[i], 50), 48f + 6f * i, 52f - 6f * i, 225f), "m5wing");
			KeyOnCount("WingDestroyed", "m5wing", wing.Length, "m5primary2");
			KeyOnDeath(Place(Fighter("Scout", 80), 70f, 20f, 270f), "m5secondary1");
		}

		/// <summary>Mission 11: at the starbase, the capital ship (primary 1) and two fighter wings (primary 2, secondary 1) come in.</summary>
		public static void Mission11()
		{
			Common("Vanguard");
			Place(Starbase("Starbase"), 20f, 62f, 0f);
			KeyOnDeath(Place(CapitalShip("Leviathan"), 70f, 70f, 225f), "m11primary1");
			for (int i = 0; i < 3; i++)
				KeyOnDeath(Place(Fighter("Interceptor" + (i + 1), 50), 60f + 5f * i, 30f - 4f * i, 270f), "m11wing1");
			KeyOnCount("FirstWingDestroyed", "m11wing1", 3, "m11primary2");
			for (int i = 0; i < 2; i++)
				KeyOnDeath(Place(Fighter("Bomber" + (i + 1), 70), 45f + 6f * i, 75f, 180f), "m11wing2");
			KeyOnCount("SecondWingDestroyed", "m11wing2", 2, "m11secondary1");
		}
	}
}
