// The infantry mission scenes as the Unity project held them, and the prefabs they use: the level
// (LevelManager with its LevelStats, the Globals prefab it brings in, the camera rig with the intro
// path), the ground, walls, cover spots, the door and its switch, the squad (the four saved player
// characters), the enemy soldiers, their commander, a hidden sniper, a turret, a supply crate, an
// empty vehicle, the mission events and objectives (event keys "m<n>primary1", "m<n>primary2",
// "m<n>secondary1" as the mission table names them), the reinforcements, the loot and the effects.
// Every campaign mission but the space ones (5 and 11) is this battlefield with its own keys.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Host.Build;

namespace Host
{
	public static class InfantryMission
	{
		// layers as Globals numbers them
		const int LayerWalkable = 18, LayerWall = 15, LayerCover = 14, LayerSensor = 13, LayerItem = 16, LayerPlayerUnit = 11;

		/// <summary>Where things stand on the battlefield (world units, the ground at y = 0).</summary>
		public static readonly Vector3[] SquadPositions = { new Vector3(-3f, 0f, -10f), new Vector3(-1f, 0f, -10f), new Vector3(1f, 0f, -10f), new Vector3(3f, 0f, -10f) };
		public static readonly Vector3[] CoverPositions = { new Vector3(-5f, 0f, 2f), new Vector3(0f, 0f, 2f), new Vector3(5f, 0f, 2f), new Vector3(0f, 0f, -4f) };
		public static readonly Vector3[] SoldierPositions = { new Vector3(-6f, 0f, 18f), new Vector3(6f, 0f, 18f) };
		public static readonly Vector3 CommanderPosition = new Vector3(0f, 0f, 20f);
		public static readonly Vector3 SniperPosition = new Vector3(6f, 0f, 32f);
		public static readonly Vector3 TurretPosition = new Vector3(12f, 0f, 22f);
		public static readonly Vector3 CratePosition = new Vector3(-10f, 0f, 6f);
		public static readonly Vector3 VehiclePosition = new Vector3(-9f, 0f, -8f);
		public static readonly Vector3 ExplosivePosition = new Vector3(16f, 0f, -8f);
		public static readonly Vector3 DoorSwitchPosition = new Vector3(-20f, 0f, -6f);
		public static readonly Vector3 ExtractionPosition = new Vector3(0f, 0f, 34f);
		public static readonly Vector3 CameraRigPosition = new Vector3(0f, 0f, -2f);
		public static readonly Vector3 CameraLocalPosition = new Vector3(0f, 28f, -22f);
		const float CameraPitch = 50f;

		static readonly int[] infantryMissions = { 1, 2, 3, 4, 6, 7, 8, 9, 10, 12, 13, 14, 15, 16 };

		/// <summary>Registers the infantry mission scenes and the prefabs they load by path.</summary>
		public static void Register()
		{
			foreach (int number in infantryMissions)
			{
				int n = number;
				Engine.RegisterScene("Mission" + n.ToString("00"), () => Build(n));
			}
			// the voice lines of the four player characters: VoiceFX/<saved index>/<line>
			for (int character = 0; character < 4; character++)
				for (int line = 0; line <= 28; line++)
				{
					string path = "VoiceFX/" + character + "/" + line.ToString("00");
					Engine.RegisterPrefab(path, () => new GameObject(path));
				}
		}

		/// <summary>A prefab as the project holds it: built once as an asset, its script fields as the inspector gives them.</summary>
		static GameObject Asset(Func<GameObject> build)
		{
			return Engine.BuildAsset(() => Inspector.Serialized(build()));
		}

		static string Key(int mission, string name) { return "m" + mission + name; }

		/// <summary>The scene of an infantry mission.</summary>
		public static void Build(int mission)
		{
			// the level: its stats first, then the manager that reads them and brings the Globals in
			GameObject statsObject = new GameObject("LevelStats") { tag = "levelStats" };
			LevelStats stats = statsObject.AddComponent<LevelStats>();
			stats.levelCameraXLimits = new Vector2(-40f, 40f);
			stats.levelCameraZLimits = new Vector2(-40f, 40f);
			stats.lightAirstrikeStartQuantity = 1;
			stats.heavyAirstrikeStartQuantity = 1;
			stats.bloodhoundSupportStartQuantity = 1;
			stats.bioHumanStartQuantity = 1;
			stats.availableLoot = new[] { Asset(GrenadeLoot), Asset(SupportLoot), Asset(BioHumanLoot) };
			stats.missionType = MissionTypes.Infantry;
			LevelManager level = new GameObject("LevelManager").AddComponent<LevelManager>();
			level.globalsPrefab = Asset(Prefabs.Globals);
			level.lootDropPrefab = Asset(LootDropPrefab);
			level.detroyedVehicleMaterial = new Material(Shader.Find("Diffuse")) { name = "DestroyedVehicle" };
			level.resupplyShuttle = Asset(ResupplyShuttlePrefab);

			BuildCamera();
			MissionHud.Build();
			BuildEffects();
			UnityEngine.Object.Instantiate(Asset(Prefabs.GameMusic));
			BuildGround();
			BuildScenery();

			// the squad
			GameObject squadPrefab = Asset(PlayerCharacter);
			for (int i = 0; i < 4; i++)
			{
				GameObject member = (GameObject)UnityEngine.Object.Instantiate(squadPrefab, SquadPositions[i], Quaternion.identity);
				member.name = "Squad" + i;
				UnitManager manager = member.GetComponent<UnitManager>();
				manager.savedStatsIndex = i;
				manager.portraitSprite = "Portrait" + i;
			}

			foreach (Vector3 p in CoverPositions) CoverSpot(p);

			// the enemies: two soldiers, their commander (the first objective), a turret and a supply crate
			GameObject soldierPrefab = Asset(EnemySoldier);
			for (int i = 0; i < SoldierPositions.Length; i++)
			{
				GameObject soldier = (GameObject)UnityEngine.Object.Instantiate(soldierPrefab, SoldierPositions[i], Quaternion.Euler(0f, 180f, 0f));
				soldier.name = "EnemySoldier" + i;
			}
			GameObject commander = (GameObject)UnityEngine.Object.Instantiate(Asset(EnemyCommander), CommanderPosition, Quaternion.Euler(0f, 180f, 0f));
			commander.name = "EnemyCommander";
			MissionUnitStateEvent commanderDown = commander.AddComponent<MissionUnitStateEvent>();
			commanderDown.requiredUnitState = UnitOrderTypes.DEAD;
			commanderDown.eventKey = Key(mission, "primary1");
			commanderDown.showObjectiveMarker = true;
			commanderDown.missionDialogKey = "missionCommanderDown";
			GameObject turret = (GameObject)UnityEngine.Object.Instantiate(Asset(EnemyTurret), TurretPosition, Quaternion.Euler(0f, 180f, 0f));
			turret.name = "EnemyTurret";
			UnitStateBroadcaster turretDown = turret.AddComponent<UnitStateBroadcaster>();
			turretDown.instigatingState = UnitOrderTypes.DEAD;
			turretDown.messageTag = Key(mission, "turretdown");
			GameObject crate = (GameObject)UnityEngine.Object.Instantiate(Asset(SupplyCrate), CratePosition, Quaternion.identity);
			crate.name = "SupplyCrate";

			// the first soldier runs to the commander's side when the turret falls
			GameObject firstSoldier = GameObject.Find("EnemySoldier0");
			UnitStateBroadcastListener regroup = firstSoldier.AddComponent<UnitStateBroadcastListener>();
			regroup.messageTag = Key(mission, "turretdown");
			regroup.targetPoint = Marker("RegroupPoint", CommanderPosition + new Vector3(-2f, 0f, 0f)).transform;

			// a sniper lies hidden in the bunker until its door opens
			GameObject sniper = (GameObject)UnityEngine.Object.Instantiate(soldierPrefab, SniperPosition, Quaternion.Euler(0f, 180f, 0f));
			sniper.name = "HiddenSniper";
			UnitManager sniperManager = sniper.GetComponent<UnitManager>();
			sniperManager.thisUnitStats.hidden = true;
			sniperManager.thisUnitStats.sleeping = true;
			sniperManager.thisUnitStats.awakeByAlly = false;
			sniperManager.thisUnitStats.unitWeapons = new[] { WeaponModels.PL12_Sniper };
			MissionUnitAction reveal = sniper.AddComponent<MissionUnitAction>();
			reveal.requiredEventKey = Key(mission, "door");
			reveal.actionToTake = MissionActionTypes.RevealUnit;

			// the empty vehicle
			GameObject vehicle = (GameObject)UnityEngine.Object.Instantiate(Asset(Vehicle), VehiclePosition, Quaternion.identity);
			vehicle.name = "Vehicle";

			BuildEvents(mission);
			foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
				if (go.transform.parent == null) Inspector.Serialized(go);
		}

		// ---- the camera rig: pan and turn on the offset, height on the rotate offset, zoom on the camera; the intro path ----
		static void BuildCamera()
		{
			GameObject cameraObject = SpaceMission.CameraRig(CameraRigPosition, CameraLocalPosition.y, CameraPitch).gameObject;
			cameraObject.transform.localPosition = CameraLocalPosition;
			cameraObject.AddComponent<AudioSource>();
			GameObject bumper = Child(cameraObject, "CameraCollision");
			SphereCollider bumperSphere = bumper.AddComponent<SphereCollider>();
			bumperSphere.isTrigger = true;
			bumperSphere.radius = 2f;
			bumper.AddComponent<Rigidbody>().isKinematic = true;
			bumper.AddComponent<CameraCollision>();

			// the intro: from over the enemy lines down to where the camera rests, looking the way it rests
			GameObject path = new GameObject("CameraPath") { tag = "CameraPath" };
			CameraPathBezierAnimator animator = path.AddComponent<CameraPathBezierAnimator>();
			animator.animationTarget = cameraObject.transform;
			Vector3 rest = CameraRigPosition + CameraLocalPosition;
			Vector3 forward = Quaternion.Euler(CameraPitch, 0f, 0f) * Vector3.forward;
			animator.controlPoints = new[]
			{
				Marker("IntroStart", rest + new Vector3(0f, 8f, 40f)).transform,
				Marker("IntroTurn", rest - forward * 10f).transform,
				Marker("IntroEnd", rest).transform,
			};
			foreach (Transform point in animator.controlPoints) point.parent = path.transform;
			animator.pathTime = 1.5f;
		}

		// ---- the ground, walls, a door with its switch ----
		static void BuildGround()
		{
			GameObject ground = new GameObject("Terrain") { layer = LayerWalkable };
			ground.transform.position = new Vector3(0f, -0.5f, 0f);
			ground.AddComponent<Terrain>();
			ground.AddComponent<BoxCollider>().size = new Vector3(120f, 1f, 120f);

			// the bunker wall across the north, with the door in it
			Wall("BunkerWallWest", new Vector3(-12f, 1.5f, 28f), new Vector3(20f, 3f, 1f));
			Wall("BunkerWallEast", new Vector3(12f, 1.5f, 28f), new Vector3(20f, 3f, 1f));
			GameObject door = Wall("BunkerDoor", new Vector3(0f, 1.5f, 28f), new Vector3(4f, 3f, 1f));
			Door doorScript = door.AddComponent<Door>();
			TweenPosition slide = door.AddComponent<TweenPosition>();
			slide.from = door.transform.localPosition;
			slide.to = door.transform.localPosition + new Vector3(0f, 3.5f, 0f);
			slide.duration = 1f;
			slide.enabled = false;
			doorScript.myTweenPosition = slide;
		}

		static GameObject Wall(string name, Vector3 position, Vector3 size)
		{
			GameObject wall = new GameObject(name) { layer = LayerWall };
			wall.transform.position = position;
			wall.AddComponent<BoxCollider>().size = size;
			wall.AddComponent<MeshRenderer>().Painted();
			// on Android the walls take the mobile shader's material
			PlatformAlternateMaterial mobile = wall.AddComponent<PlatformAlternateMaterial>();
			mobile.platforms = new List<PlatformTypes> { PlatformTypes.AndroidPhone, PlatformTypes.AndroidTablet };
			mobile.targetRenderer = wall.renderer;
			mobile.alternateMaterial = new Material(Shader.Find("Mobile/Diffuse")) { name = name + "Mobile" };
			return wall;
		}

		// ---- the scenery the settings gate: the smoke over the bunker (from quality Good) and its lamp (from Simple), the heat haze (not on Android), the designers' guide ----
		static void BuildScenery()
		{
			GameObject smoke = Effect("BunkerSmoke");
			smoke.transform.position = new Vector3(6f, 3f, 30f);
			QualityLevelActiveControl smokeQuality = smoke.AddComponent<QualityLevelActiveControl>();
			smokeQuality.action = PlatformActions.disable;
			smokeQuality.minimumQualityLevel = 3;
			GameObject lamp = Marker("BunkerLamp", new Vector3(0f, 3.5f, 27f));
			lamp.AddComponent<Light>();
			QualityLevelActiveControl lampQuality = lamp.AddComponent<QualityLevelActiveControl>();
			lampQuality.action = PlatformActions.disable;
			lampQuality.minimumQualityLevel = 2;
			PlatformActiveControl haze = Effect("HeatHaze").AddComponent<PlatformActiveControl>();
			haze.action = PlatformActions.destroy;
			haze.platforms = new List<PlatformTypes> { PlatformTypes.AndroidPhone, PlatformTypes.AndroidTablet };
			// the outline of the camera limits that the level designers place by: gone as the level loads
			GameObject guide = Marker("CameraLimitsGuide", Vector3.zero);
			guide.AddComponent<MeshRenderer>().Painted();
			guide.AddComponent<DestroyOnLoad>();
		}

		static GameObject Marker(string name, Vector3 position)
		{
			GameObject go = new GameObject(name);
			go.transform.position = position;
			return go;
		}

		/// <summary>A cover spot: a trigger on the Cover layer, tagged "cover", that sensors see by its "cover" aspect; it shields against fire from the north.</summary>
		public static GameObject CoverSpot(Vector3 position)
		{
			GameObject go = new GameObject("Cover") { tag = "cover", layer = LayerCover };
			go.transform.position = position;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.center = new Vector3(0f, 0.5f, 0f);
			box.size = new Vector3(1.6f, 1f, 1.6f);
			go.AddComponent<MeshRenderer>().Painted();
			go.AddComponent<RAIN.Ontology.Decoration>().aspect.aspectName = "cover";
			go.AddComponent<Cover>();
			return go;
		}

		// ---- the mission events and objectives ----
		static void BuildEvents(int mission)
		{
			// the door switch opens the bunker door
			GameObject doorSwitch = Zone("DoorSwitch", DoorSwitchPosition, 3f);
			MissionOccupyEvent switchEvent = doorSwitch.AddComponent<MissionOccupyEvent>();
			switchEvent.eventKey = Key(mission, "door");
			switchEvent.customMessageBroadcast = "door_open";
			switchEvent.showEventIndicator = true;
			switchEvent.eventIndicatorPosition = Marker("DoorIndicator", new Vector3(0f, 4f, 28f)).transform;
			GameObject.Find("BunkerDoor").GetComponent<Door>().doorMessageTagID = Key(mission, "door");

			// the second objective: reach the extraction point behind the door once the commander is down
			GameObject extraction = Zone("ExtractionPoint", ExtractionPosition, 3f);
			MissionOccupyEvent extract = extraction.AddComponent<MissionOccupyEvent>();
			extract.eventKey = Key(mission, "primary2");
			extract.eventActive = false;
			extract.activateEventKey = Key(mission, "primary1");
			extract.showObjectiveMarker = true;
			// the beacon over it comes on with the first objective
			GameObject beacon = Marker("ExtractionBeacon", ExtractionPosition + new Vector3(0f, 3f, 0f));
			beacon.AddComponent<MeshRenderer>().Painted();
			beacon.AddComponent<CameraFacingBillboard>();
			beacon.SetActive(false);
			MissionObjectAction showBeacon = new GameObject("ExtractionBeaconAction").AddComponent<MissionObjectAction>();
			showBeacon.requiredEventKey = Key(mission, "primary1");
			showBeacon.actionToTake = MissionActionTypes.AwakeUnit;
			showBeacon.targetObject = beacon;

			// the optional objective: disarm the explosive (the squad member waits by it for three seconds)
			GameObject explosive = Zone("Explosive", ExplosivePosition, 2f);
			MissionInteractEvent disarm = explosive.AddComponent<MissionInteractEvent>();
			disarm.eventKey = Key(mission, "secondary1");
			disarm.requiredInteraction = MissionInteractTypes.DisarmExplosive;
			disarm.timer = 3f;
			disarm.successChance = 75;
			disarm.eventBroadcastDelay = 0.5f;
			disarm.explosionPrefab = Asset(SmallExplosion);
			disarm.cooldownController = explosive.AddComponent<CooldownIconController>();
			disarm.showObjectiveMarker = true;

			// reinforcements: a minute in, two soldiers come out of the bunker and make for the squad's start
			EventStateBroadcaster reinforcementTimer = new GameObject("ReinforcementTimer").AddComponent<EventStateBroadcaster>();
			reinforcementTimer.eventType = EventStateTypes.Timer;
			reinforcementTimer.messageTag = Key(mission, "reinforce");
			reinforcementTimer.timerGoal = 60f;
			reinforcementTimer.startActive = true;
			GameObject gate = Marker("ReinforcementGate", new Vector3(0f, 0f, 31f));
			LevelBroadcastListener call = gate.AddComponent<LevelBroadcastListener>();
			call.messageTag = Key(mission, "reinforce");
			call.messageEventName = string.Empty;
			call.messageAction = LevelEventTypes.ActivateObjective;
			call.actionData = Key(mission, "spawnreinforcements");
			SquadBuilder reinforcements = gate.AddComponent<SquadBuilder>();
			GameObject soldierPrefab = Asset(EnemySoldier);
			reinforcements.SquadMemberPrefabs = new[] { soldierPrefab, soldierPrefab };
			reinforcements.SquadMemberOwners = new[] { UnitOwnerTypes.AI, UnitOwnerTypes.AI };
			reinforcements.SquadMemberHiddenAtSpawn = new[] { false, false };
			reinforcements.eventName = Key(mission, "spawnreinforcements");
			reinforcements.spawnAtStart = false;
			reinforcements.NavigatePoint = Marker("ReinforcementTarget", new Vector3(0f, 0f, 0f)).transform;
		}

		/// <summary>A trigger zone on the ground for an event.</summary>
		static GameObject Zone(string name, Vector3 position, float size)
		{
			GameObject go = new GameObject(name);
			go.transform.position = position;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.center = new Vector3(0f, 1f, 0f);
			box.size = new Vector3(size, 2f, size);
			return go;
		}

		// ---- the unit prefabs ----
		public static UnitStats EnemyStats(string name, int hitPoints, params WeaponModels[] weapons)
		{
			UnitStats s = new UnitStats();
			s.unitName = name;
			s.attackMelee = 2;
			s.attackRanged = 3;
			s.attackMeleeBase = 2;
			s.attackRangedBase = 3;
			s.speed = 3.5f;
			s.turnSpeed = 180f;
			s.unitCEPValue = 25;
			s.sensorRadius = 22f;
			s.unitType = UnitTypes.Infantry;
			s.unitOwner = UnitOwnerTypes.AI;
			s.unitFaction = UnitFactionTypes.Marine;
			s.unitWeapons = weapons;
			s.unitItems = new[] { ItemModels.Empty, ItemModels.Locked };
			s.unitCTCs = new List<CTCModels>();
			s.waypoints = new Transform[0];
			s.MaxHitPoints = hitPoints;
			return s;
		}

		/// <summary>The parts every infantry unit has: body, sensor, model with its bones, shadow, health, HUD.</summary>
		public static UnitManager Infantry(GameObject go, UnitStats stats)
		{
			go.tag = "unit";
			Rigidbody body = go.AddComponent<Rigidbody>();
			body.isKinematic = true;
			body.useGravity = false;
			go.AddComponent<AudioSource>();
			go.AddComponent<RAIN.Core.RAINAgent>().maxSpeed = stats.speed;
			go.AddComponent<RAIN.Ontology.Decoration>();
			GameObject sensor = Child(go, "Sensor");
			sensor.layer = LayerSensor;
			sensor.AddComponent<SphereCollider>().isTrigger = true;
			sensor.AddComponent<RAIN.Sensors.SphereSensor>();
			GameObject model = Child(go, "Model");
			model.AddComponent<SkinnedMeshRenderer>().Painted();
			model.AddComponent<AnimatorPlaceholder>().controller = new RuntimeAnimatorController { name = "InfantryController" };
			GameObject spine = Child(model, "Spine", new Vector3(0f, 1.2f, 0f));
			GameObject hand = Child(spine, "WeaponMount", new Vector3(0.3f, 0f, 0.3f));
			GameObject holster = Child(model, "HolsterMount", new Vector3(-0.3f, 1f, 0f));
			GameObject backpack = Child(spine, "Backpack", new Vector3(0f, 0f, -0.3f));
			GameObject shadow = Child(go, "Shadow", new Vector3(0f, 0.05f, 0f));
			shadow.AddComponent<MeshRenderer>().Painted();

			UnitManager manager = go.AddComponent<UnitManager>();
			manager.thisUnitStats = stats;
			manager.shadow = shadow;
			manager.footstepAudio = AudioClip.Create("Footstep");
			manager.weaponMountPoints = new[] { hand.transform, holster.transform };
			manager.weaponBarrelOffset = new Vector3(0f, 0f, 0.8f);
			manager.backpackMountPoint = backpack.transform;
			foreach (string side in new[] { "FootL", "FootR" })
			{
				GameObject foot = Child(model, side, new Vector3(side == "FootL" ? -0.15f : 0.15f, 0.1f, 0f));
				foot.AddComponent<MICEFootstepDetecter>().myManager = manager;
				foot.AddComponent<StrideBone>().phase = side == "FootL" ? 0f : 0.5f;
			}
			Health health = go.AddComponent<Health>();
			health.impactEffect = Asset(() => Effect("ImpactEffect"));
			go.AddComponent<Infantry_MecanimController>();
			SpineLook look = go.AddComponent<SpineLook>();
			look.lookTransform = spine.transform;
			look.twistLimit = 30f;
			look.tiltUpLimit = 30f;
			look.tiltDownLimit = -30f;
			go.AddComponent<HUDUnitCreator>().hudPrefab = Asset(MissionHud.HUDUnitPrefab);
			return manager;
		}

		/// <summary>A squad member: the saved character at its index (set on each copy), walking on the nav mesh, with its voice and the embarking behaviour.</summary>
		public static GameObject PlayerCharacter()
		{
			GameObject go = new GameObject("PlayerCharacter") { layer = LayerPlayerUnit };
			CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
			capsule.center = new Vector3(0f, 0.9f, 0f);
			capsule.radius = 0.4f;
			capsule.height = 1.8f;
			go.AddComponent<NavMeshAgent>();
			UnitManager manager = Infantry(go, new UnitStats { unitName = "PlayerCharacter" });
			manager.useSavedStats = true;
			go.AddComponent<MoveUnitNavMesh>();
			go.AddComponent<EmbarkingBehavior>();
			go.AddComponent<VoiceChatterHandler>().voiceChatterVolume = 1f;
			return go;
		}

		/// <summary>An enemy soldier: walks on RAIN paths through its character controller.</summary>
		static GameObject EnemySoldier()
		{
			return Enemy("EnemySoldier", EnemyStats("enemySoldier", 20, WeaponModels.FG45_Rifle));
		}

		/// <summary>The enemy commander: tougher, with a rifle and an energy lance.</summary>
		static GameObject EnemyCommander()
		{
			UnitStats stats = EnemyStats("enemyCommander", 35, WeaponModels.FG45_Rifle, WeaponModels.CL3_Lance);
			stats.attackRanged = 4;
			stats.unitCEPValue = 75;
			return Enemy("EnemyCommander", stats);
		}

		static GameObject Enemy(string name, UnitStats stats)
		{
			GameObject go = new GameObject(name);
			CharacterController controller = go.AddComponent<CharacterController>();
			controller.center = new Vector3(0f, 0.9f, 0f);
			controller.radius = 0.4f;
			controller.height = 1.8f;
			Infantry(go, stats);
			Child(go, "PathManager").AddComponent<RAIN.Path.RAINPathManager>();
			go.AddComponent<RAIN.Minds.BehaviorTreeMind>();
			go.AddComponent<RAIN.Ontology.Entity>();
			go.AddComponent<MoveUnitRain>();
			return go;
		}

		/// <summary>A gun turret: turns on its RAIN path manager, cannot move, explodes when destroyed.</summary>
		static GameObject EnemyTurret()
		{
			return Turret("EnemyTurret", UnitOwnerTypes.AI);
		}

		static GameObject Turret(string name, UnitOwnerTypes owner)
		{
			GameObject go = new GameObject(name) { tag = "unit" };
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.center = new Vector3(0f, 1f, 0f);
			box.size = new Vector3(1.5f, 2f, 1.5f);
			Rigidbody body = go.AddComponent<Rigidbody>();
			body.isKinematic = true;
			go.AddComponent<AudioSource>();
			go.AddComponent<RAIN.Core.RAINAgent>().rotationSpeed = 120f;
			go.AddComponent<RAIN.Ontology.Decoration>();
			GameObject sensor = Child(go, "Sensor");
			sensor.layer = LayerSensor;
			sensor.AddComponent<SphereCollider>().isTrigger = true;
			sensor.AddComponent<RAIN.Sensors.SphereSensor>();
			Child(go, "PathManager").AddComponent<RAIN.Path.RAINPathManager>();
			GameObject head = Child(go, "TurretHead", new Vector3(0f, 1.6f, 0f));
			head.AddComponent<MeshRenderer>().Painted();
			UnitStats stats = EnemyStats(owner == UnitOwnerTypes.Player ? "squadTurret" : "enemyTurret", 40, WeaponModels.GPMG_MachineGun);
			stats.unitType = UnitTypes.Turret;
			stats.unitOwner = owner;
			stats.sensorRadius = 20f;
			stats.unitCEPValue = 50;
			stats.dropsLoot = false;
			UnitManager manager = go.AddComponent<UnitManager>();
			manager.thisUnitStats = stats;
			manager.weaponMountPoints = new[] { head.transform };
			manager.weaponBarrelOffset = new Vector3(0f, 0f, 1f);
			go.AddComponent<Health>().impactEffect = Asset(() => Effect("SparksEffect"));
			go.AddComponent<MoveUnitRain>();
			go.AddComponent<HUDUnitCreator>().hudPrefab = Asset(MissionHud.HUDUnitPrefab);
			return go;
		}

		/// <summary>A supply crate: a set piece that may drop loot when shot open.</summary>
		public static GameObject SupplyCrate()
		{
			GameObject go = new GameObject("SupplyCrate") { tag = "unit" };
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.center = new Vector3(0f, 0.5f, 0f);
			box.size = new Vector3(1f, 1f, 1f);
			go.AddComponent<MeshRenderer>().Painted();
			go.AddComponent<AudioSource>();
			go.AddComponent<RAIN.Ontology.Decoration>();
			UnitStats stats = EnemyStats("supplyCrate", 10);
			stats.unitType = UnitTypes.SetPiece;
			stats.unitWeapons = new WeaponModels[0];
			stats.unitCEPValue = 10;
			go.AddComponent<UnitManager>().thisUnitStats = stats;
			go.AddComponent<Health>().impactEffect = Asset(() => Effect("SplintersEffect"));
			return go;
		}

		/// <summary>An empty wheeled vehicle for two: a driver with the ground vehicle certification takes it; it carries a machine gun on its turret.</summary>
		static GameObject Vehicle()
		{
			GameObject go = new GameObject("Vehicle") { tag = "unit" };
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.center = new Vector3(0f, 1f, 0f);
			box.size = new Vector3(2.5f, 2f, 4f);
			Rigidbody body = go.AddComponent<Rigidbody>();
			body.isKinematic = true;
			go.AddComponent<MeshRenderer>().Painted();
			go.AddComponent<AudioSource>();
			go.AddComponent<NavMeshAgent>();
			go.AddComponent<RAIN.Core.RAINAgent>();
			go.AddComponent<RAIN.Ontology.Decoration>();
			GameObject sensor = Child(go, "Sensor");
			sensor.layer = LayerSensor;
			sensor.AddComponent<SphereCollider>().isTrigger = true;
			sensor.AddComponent<RAIN.Sensors.SphereSensor>();
			GameObject turret = Child(go, "Turret", new Vector3(0f, 2f, 0f));
			turret.AddComponent<MeshRenderer>().Painted();
			UnitStats stats = EnemyStats("vehicleRover", 80, WeaponModels.GPMG_MachineGun);
			stats.unitType = UnitTypes.VehicleWheeled;
			stats.unitOwner = UnitOwnerTypes.None;
			stats.hasCapacity = true;
			stats.requiredCTC = CTCModels.ctcGroundVehicle;
			stats.speed = 6f;
			stats.attackRanged = 4;
			stats.sensorRadius = 22f;
			stats.dropsLoot = false;
			UnitManager manager = go.AddComponent<UnitManager>();
			manager.thisUnitStats = stats;
			manager.weaponMountPoints = new[] { turret.transform };
			manager.weaponBarrelOffset = new Vector3(0f, 0f, 1.2f);
			CarryingCapacity capacity = go.AddComponent<CarryingCapacity>();
			capacity.requirePilot = true;
			capacity.capacity = 2;
			capacity.disembarkPoints = new[] { Child(go, "DisembarkLeft", new Vector3(-2.5f, 0f, 0f)).transform, Child(go, "DisembarkRight", new Vector3(2.5f, 0f, 0f)).transform };
			capacity.startupAudioClip = AudioClip.Create("EngineStart");
			capacity.shutdownAudioClip = AudioClip.Create("EngineStop");
			go.AddComponent<UseVehicleWeapon>();
			Health health = go.AddComponent<Health>();
			health.impactEffect = Asset(() => Effect("SparksEffect"));
			health.emitDamageSmoke = true;
			go.AddComponent<MoveUnitNavMesh>();
			go.AddComponent<HUDUnitCreator>().hudPrefab = Asset(MissionHud.HUDUnitPrefab);
			return go;
		}

		// ---- the weapon and item models of the Globals prefab: what the mission code needs on them ----
		/// <summary>A weapon model as units mount it: its mesh has a material, a gun's clip runs empty, a lance has its blade trail.</summary>
		public static void MountableWeapon(GameObject weapon)
		{
			MeshRenderer mesh = weapon.GetComponent<MeshRenderer>();
			if (mesh != null) mesh.Painted();
			WeaponStats stats = weapon.GetComponent<WeaponStats>();
			stats.limitedAmmo = stats.weaponType != WeaponTypes.Melee;
			if (stats.weaponModel == WeaponModels.CL1_Lance || stats.weaponModel == WeaponModels.CL3_Lance)
				Child(weapon, "BladeTrail", new Vector3(0f, 0f, 0.8f)).AddComponent<TrailRenderer>().Painted();
		}

		/// <summary>An item model as units carry it: the script that uses it, and what it throws, drops or deploys.</summary>
		public static void UsableItem(GameObject item)
		{
			ItemStats stats = item.GetComponent<ItemStats>();
			switch ((int)stats.itemModel)
			{
				case (int)ItemModels.FragGrenade:
				case 21:
					item.AddComponent<UseGrenade>().grenadeLaunchAudio = AudioClip.Create("GrenadeThrow");
					stats.prefab = Asset(() => Grenade("FragGrenade", ExplosionTypes.FragGrenadeExplosion, 15, 4f));
					break;
				case (int)ItemModels.FlashGrenade:
					item.AddComponent<UseGrenade>();
					stats.prefab = Asset(() => Grenade("FlashGrenade", ExplosionTypes.FlashExplosion, 0, 5f));
					break;
				case (int)ItemModels.APGGrenade:
					item.AddComponent<UseGrenade>();
					stats.prefab = Asset(() => Grenade("APGGrenade", ExplosionTypes.ImpactCollision, 25, 2.5f));
					break;
				case (int)ItemModels.GrenadeLauncher:
					UseGrenade launcher = item.AddComponent<UseGrenade>();
					launcher.animateGrenadeThrow = false;
					launcher.grenadeLaunchAudio = AudioClip.Create("GrenadeLaunch");
					stats.prefab = Asset(() => Grenade("LauncherGrenade", ExplosionTypes.FragGrenadeExplosion, 15, 4f));
					break;
				case 23:
					item.AddComponent<UseGrenade>();
					stats.prefab = Asset(() => Grenade("SmokeGrenade", ExplosionTypes.SmokeExplosion, 0, 6f));
					break;
				case 24:
					item.AddComponent<UseGrenade>();
					stats.prefab = Asset(() => Grenade("EMPGrenade", ExplosionTypes.EMPExplosion, 0, 5f));
					break;
				case (int)ItemModels.Medicalkit:
					item.AddComponent<UseHealing>().healAmount = 20;
					stats.prefab = Asset(() => Effect("HealEffect"));
					break;
				case 14:
					item.AddComponent<UseHealing>().healAmount = 30;
					stats.prefab = Asset(() => Effect("RepairEffect"));
					break;
				case (int)ItemModels.CloakUnit:
					item.AddComponent<UseCloak>().cloakEffectShader = Shader.Find("Cloak");
					break;
				case (int)ItemModels.ArmorCL1:
				case (int)ItemModels.ArmorCL2:
				case (int)ItemModels.ArmorCL3:
				case (int)ItemModels.ArmorCL4:
					item.AddComponent<UseArmor>();
					break;
				case (int)ItemModels.Scope:
				case (int)ItemModels.LaserMarker:
				case (int)ItemModels.SilencerMK1:
					item.AddComponent<UseAttachment>();
					break;
				case 15:
					UseJump jump = item.AddComponent<UseJump>();
					jump.startingAnimationName = string.Empty;
					jump.endingAnimationName = string.Empty;
					jump.jumpEffectPrefab = Asset(() => Effect("JetFlame"));
					stats.prefab = Asset(JumpPack);
					break;
				case 16:
					item.AddComponent<UseDeployTurrets>();
					stats.prefab = Asset(() => Turret("DeployedTurret", UnitOwnerTypes.Player));
					break;
				case 17:
					UseSupport support = item.AddComponent<UseSupport>();
					support.airstrikePrefab = Asset(Airstrike);
					support.bloodhoundTurretPrefab = Asset(() => Turret("BloodhoundTurret", UnitOwnerTypes.Player));
					break;
			}
		}

		static GameObject JumpPack()
		{
			GameObject go = new GameObject("JumpPack");
			go.AddComponent<MeshRenderer>().Painted();
			go.AddComponent<Animation>();
			return go;
		}

		/// <summary>An airstrike: a spread of bombs that fall from above the target and burst on the ground.</summary>
		static GameObject Airstrike()
		{
			GameObject go = new GameObject("Airstrike");
			for (int i = 0; i < 8; i++)
			{
				GameObject bomb = Grenade("Bomb" + i, ExplosionTypes.FragGrenadeExplosion, 30, 4f);
				bomb.transform.parent = go.transform;
				bomb.transform.localPosition = new Vector3(0f, 6f, 0f);
				bomb.GetComponent<Rigidbody>().mass = 1f;
			}
			return go;
		}

		// ---- loot: the drop the level manager pools, and the kinds of loot it picks from ----
		public static GameObject LootDropPrefab()
		{
			GameObject go = new GameObject("LootDrop") { layer = LayerItem };
			SphereCollider sphere = go.AddComponent<SphereCollider>();
			sphere.isTrigger = true;
			sphere.center = new Vector3(0f, 0.5f, 0f);
			sphere.radius = 1f;
			go.AddComponent<MeshRenderer>().Painted();
			go.AddComponent<LootDrop>();
			RecycleObject expiry = go.AddComponent<RecycleObject>();
			expiry.whenToRecycle = RecycleEventTypes.Timer;
			expiry.timerLimit = 30f;
			expiry.recycleListenerName = "level_remove_loot";
			return go;
		}

		static GameObject Loot(string name, LootTypes type, string itemName, int quantity)
		{
			GameObject go = new GameObject(name);
			LootStats loot = go.AddComponent<LootStats>();
			loot.lootType = type;
			loot.itemName = itemName;
			loot.quantity = quantity;
			return go;
		}

		public static GameObject GrenadeLoot()
		{
			GameObject go = Loot("GrenadeLoot", LootTypes.Item, "itemFragGrenade", 1);
			go.GetComponent<LootStats>().prefab = Asset(GrenadeItemModel);
			return go;
		}

		/// <summary>The item a grenade loot refills: an item model of the grenade kind.</summary>
		static GameObject GrenadeItemModel()
		{
			GameObject go = new GameObject("FragGrenade");
			ItemStats item = go.AddComponent<ItemStats>();
			item.itemType = ItemTypes.Grenade;
			item.itemModel = ItemModels.FragGrenade;
			return go;
		}

		public static GameObject SupportLoot()
		{
			GameObject go = Loot("SupportLoot", LootTypes.Support, "LightAirstrike", 1);
			go.GetComponent<LootStats>().supportType = SupportTypes.LightAirstrike;
			return go;
		}

		public static GameObject BioHumanLoot()
		{
			return Loot("BioHumanLoot", LootTypes.BioHuman, "bioHuman", 1);
		}

		// ---- effects: the particle manager with its explosions, muzzle flashes, tracers and fires ----
		static GameObject Effect(string name)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<ParticleSystem>();
			return go;
		}

		static GameObject SmallExplosion()
		{
			GameObject go = Effect("SmallExplosion");
			go.AddComponent<AudioSource>();
			return go;
		}

		static void BuildEffects()
		{
			ParticleManager particles = new GameObject("ParticleManager").AddComponent<ParticleManager>();
			particles.vehicleExplosionPrefab = Asset(() => Effect("VehicleExplosion"));
			particles.fragGrenadeExplosionPrefab = Asset(() => Effect("FragGrenadeExplosion"));
			particles.turretExplosionPrefab = Asset(() => Effect("TurretExplosion"));
			particles.flashExplosionPrefab = Asset(() => Effect("FlashExplosion"));
			particles.smokeExplosionPrefab = Asset(() => Effect("SmokeExplosion"));
			particles.empExplosionPrefab = Asset(() => Effect("EMPExplosion"));
			particles.miceExplosionPrefab = Asset(() => Effect("MechExplosion"));
			particles.capitalShipExplosionPrefab = Asset(() => Effect("CapitalShipExplosion"));
			int weaponTypes = Enum.GetValues(typeof(WeaponTypes)).Length;
			particles.muzzleFlashes = new GameObject[weaponTypes];
			particles.tracerFire = new GameObject[weaponTypes];
			particles.impactEffects = new GameObject[weaponTypes];
			for (int i = 0; i < weaponTypes; i++)
			{
				string type = ((WeaponTypes)i).ToString();
				particles.muzzleFlashes[i] = Asset(() => Effect("MuzzleFlash" + type));
				particles.impactEffects[i] = Asset(() => Effect("Impact" + type));
				particles.tracerFire[i] = Asset(() => Tracer("Tracer" + type));
			}
			particles.tracerFire[(int)WeaponTypes.Launcher] = Asset(Rocket);
			particles.tracerFire[(int)WeaponTypes.GrenadeLauncher] = Asset(() => Grenade("LauncherGrenade", ExplosionTypes.FragGrenadeExplosion, 15, 4f));
			int unitTypes = Enum.GetValues(typeof(UnitTypes)).Length;
			particles.fireSmoke = new GameObject[unitTypes];
			for (int i = 0; i < unitTypes; i++)
			{
				string type = ((UnitTypes)i).ToString();
				particles.fireSmoke[i] = Asset(() => Effect("FireSmoke" + type));
			}
		}

		static GameObject Tracer(string name)
		{
			GameObject go = new GameObject(name);
			GameObject trail = new GameObject("Trail");
			trail.transform.parent = go.transform;
			trail.AddComponent<ParticleSystem>();
			return go;
		}

		/// <summary>A launcher's rocket: flies straight on and bursts on the first unit, wall or ground it meets.</summary>
		static GameObject Rocket()
		{
			GameObject go = new GameObject("Rocket");
			SphereCollider sphere = go.AddComponent<SphereCollider>();
			sphere.isTrigger = true;
			sphere.radius = 0.3f;
			go.AddComponent<Rigidbody>().isKinematic = true;
			SplashDamage splash = go.AddComponent<SplashDamage>();
			splash.explosionType = ExplosionTypes.VehicleExplosion;
			splash.radius = 3f;
			splash.thisCollider = sphere;
			splash.activationTimerLimit = 0.1f;
			MoveExplosiveRound flight = go.AddComponent<MoveExplosiveRound>();
			flight.moveSpeed = 30f;
			flight.lifeTime = 2f;
			Child(go, "Exhaust").AddComponent<ParticleSystem>();
			return go;
		}

		/// <summary>A thrown grenade: a light body that falls where it is thrown and bursts when it lands or strikes a unit.</summary>
		public static GameObject Grenade(string name, ExplosionTypes explosion, int damage, float radius)
		{
			GameObject go = new GameObject(name);
			SphereCollider sphere = go.AddComponent<SphereCollider>();
			sphere.isTrigger = true;
			sphere.radius = 0.2f;
			Rigidbody body = go.AddComponent<Rigidbody>();
			body.mass = 0.0115f;
			SplashDamage splash = go.AddComponent<SplashDamage>();
			splash.explosionType = explosion;
			splash.damage = damage;
			splash.radius = radius;
			splash.thisCollider = sphere;
			go.AddComponent<MeshRenderer>().Painted();
			return go;
		}

		/// <summary>The resupply shuttle the level manager brings in on "level_resupply_shuttle" (space missions: it docks with the player's ship).</summary>
		public static GameObject ResupplyShuttlePrefab()
		{
			GameObject go = new GameObject("ResupplyShuttle");
			go.AddComponent<MeshRenderer>().Painted().enabled = false;
			ResupplyShuttleManager shuttle = go.AddComponent<ResupplyShuttleManager>();
			shuttle.hyperspaceParticles = Child(go, "Hyperspace").AddComponent<ParticleSystem>();
			shuttle.engineParticles = new[] { Child(go, "EngineLeft", new Vector3(-1f, 0f, -2f)), Child(go, "EngineRight", new Vector3(1f, 0f, -2f)) };
			foreach (GameObject engine in shuttle.engineParticles)
			{
				engine.AddComponent<ParticleSystem>();
				engine.SetActive(false);
			}
			return go;
		}
	}

	/// <summary>
	/// The engine's part in a walk cycle: while the unit's animator runs with a speed above zero (the
	/// run and walk clips), this foot bone lifts and sets down twice a second, as the clip poses it.
	/// </summary>
	public class StrideBone : MonoBehaviour
	{
		public float phase;
		public float height = 0.25f;
		float restY, cycle;
		Animator animator;

		void Start()
		{
			restY = transform.localPosition.y;
		}

		void Update()
		{
			if (animator == null) animator = transform.root.GetComponentInChildren<Animator>();
			Vector3 p = transform.localPosition;
			if (animator != null && animator.enabled && animator.GetFloat("Speed") > 0f)
			{
				cycle += Time.deltaTime * 2f;
				p.y = restY + height * Mathf.Max(0f, Mathf.Sin((cycle + phase) * 2f * Mathf.PI));
			}
			else p.y = restY;
			transform.localPosition = p;
		}
	}

	static class RendererPaint
	{
		/// <summary>Gives a renderer its material, as each model in the project has one (the game sets colours and outlines on it).</summary>
		public static T Painted<T>(this T renderer) where T : Renderer
		{
			renderer.sharedMaterial = new Material(Shader.Find("Outlined/Diffuse")) { name = renderer.gameObject.name };
			return renderer;
		}
	}

	/// <summary>
	/// What the inspector gives a script's fields: a string field is never null (an empty string) and an
	/// array field is never null (an empty array), as Unity serializes them; the builders set the rest.
	/// </summary>
	public static class Inspector
	{
		public static GameObject Serialized(GameObject root)
		{
			foreach (MonoBehaviour script in root.GetComponentsInChildren<MonoBehaviour>(true))
			{
				if (script.GetType().Assembly != typeof(Globals).Assembly) continue;
				foreach (System.Reflection.FieldInfo field in script.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
				{
					if (field.GetValue(script) != null) continue;
					if (field.FieldType == typeof(string)) field.SetValue(script, string.Empty);
					else if (field.FieldType.IsArray) field.SetValue(script, Array.CreateInstance(field.FieldType.GetElementType(), 0));
				}
			}
			return root;
		}
	}
}
