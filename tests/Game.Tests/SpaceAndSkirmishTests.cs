using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The space missions and the skirmish, played with the start program's commands.</summary>
	public class SpaceAndSkirmishTests : EngineTest
	{
		readonly GameHost host = new GameHost();

		void Do(string command)
		{
			Assert.Equal("", host.Execute(command));
		}

		static ShipManager Ship(string name) { return GameObject.Find(name).GetComponent<ShipManager>(); }

		static string Text(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }

		static string At(Vector3 world, float below = 0f)
		{
			Vector3 p = Camera.main.WorldToScreenPoint(world) - new Vector3(0f, below, 0f);
			return p.x.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + p.y.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>Moves the enemy ships far off, where their sensors find nothing.</summary>
		static void SendEnemiesAway(params string[] names)
		{
			foreach (string name in names) GameObject.Find(name).transform.position += new Vector3(1000f, 0f, 0f);
		}

		/// <summary>A ship's gun rolls with the range to its target: the close-range bonus is for targets a couple of units off, far ones get the long-range malus.</summary>
		[Fact]
		public void ShipGunsGetNoCloseRangeBonusOnFarTargets()
		{
			UnityEngine.Random.seed = 45;
			host.Boot("Mission05");
			host.RunFor(0.5f);
			SendEnemiesAway("Raider2", "Raider3", "Scout", "Dreadnought");
			ShipManager ship = Ship("Vanguard"), raider = Ship("Raider1");
			ship.thisUnitStats.speed = raider.thisUnitStats.speed = 0f;
			raider.thisUnitStats.MaxHitPoints = 10000;
			raider.thisUnitStats.attackRanged = -1 - raider.currentWeaponStats.accuracyModifier;		// a hit at 15 units would need a 10 on the 0-9 die
			raider.transform.position = ship.transform.position + new Vector3(0f, 0f, 15f);
			int shots = 0;
			Messenger<TracerPackage>.AddListener("particle_tracer_spawn", (Callback<TracerPackage>)(p => { if (p.ownerTransform.root == raider.transform) shots++; }));
			host.RunFor(20f);
			Assert.True(shots >= 8, shots + " shots");
			Assert.Equal(120, ship.thisUnitStats.HitPoints);
		}

		[Fact]
		public void Job45_TheShipFliesWhereItIsDraggedRaisesShieldsTakesTargetsAndItsLossFailsTheMission()
		{
			host.Boot("Mission05");
			host.RunFor(0.5f);
			SendEnemiesAway("Raider1", "Raider2", "Raider3", "Scout", "Dreadnought");
			ShipManager ship = Ship("Vanguard");
			Assert.Equal(UnitOrderTypes.Idle, ship.CurrentUnitOrder());

			// a drag from the ship to a point of the hex plane: it flies there
			Vector3 goal = new Vector3(45f, 0f, 30f);
			Do("drag " + At(ship.transform.position) + " " + At(goal));
			Assert.Equal(UnitOrderTypes.Move, ship.CurrentUnitOrder());
			Assert.Equal(UnitMovementStates.Moving, ship.CurrentUnitMovementState());
			float before = Vector3.Distance(ship.transform.position, goal);
			host.RunFor(6f);
			Assert.True(Vector3.Distance(ship.transform.position, goal) < before - 20f);
			Assert.Equal(0f, ship.transform.position.y);

			// shields: a charge fills them, and they take whole hits until they are down
			Do("click ActivateShieldsButton");
			Assert.Equal(30, ship.thisUnitStats.currentShieldHP);
			Assert.Equal("2", Text("ShieldQuantity"));
			Assert.True(ship.shieldRenderer.enabled);
			Do("click TutorialMessageOkButton");
			ship.SendMessage("ReceiveDamage", 25);
			Assert.Equal(120, ship.thisUnitStats.HitPoints);
			ship.SendMessage("ReceiveDamage", 25);
			Assert.Equal(120, ship.thisUnitStats.HitPoints);
			host.RunFor(1f);
			Assert.False(ship.shieldRenderer.enabled);
			ship.SendMessage("ReceiveDamage", 25);
			Assert.Equal(95, ship.thisUnitStats.HitPoints);

			// a tap on an enemy ship and Focus Fire in its orders: the gun takes it as its target
			ShipManager raider = Ship("Raider1");
			raider.transform.position = ship.transform.position + ship.transform.forward * 15f;
			Do("tap " + At(raider.transform.position));
			Do("click ContextMenu/Button2");
			Assert.Equal(UnitOrderTypes.AttackRanged, ship.CurrentUnitOrder());
			Assert.Equal(UnitOrderTypes.FocusFire, ship.GoalUnitOrder());
			Assert.Equal(raider.transform, ship.CurrentUnitTarget());

			// death: the ship explodes and the mission is lost
			ship.SendMessage("ReceiveDamage", 1000);
			host.RunFor(2f);
			Assert.Null(GameObject.Find("Vanguard"));
			Assert.True(LevelManager.gameOver);
			Assert.False(LevelManager.levelCompleted);
			Assert.Contains("Mission failed.", host.Screen());
		}

		[Fact]
		public void Job46_TheHudButtonsSwapAndLaunchMissilesThatHomeOnTheEnemyAndTheShuttleResupplies()
		{
			host.Boot("Mission05");
			host.RunFor(0.5f);
			SendEnemiesAway("Raider1", "Raider2", "Raider3", "Scout", "Dreadnought");
			ShipManager ship = Ship("Vanguard");
			UILocalize missileType = GameObject.Find("CurrentMissileType").GetComponent<UILocalize>();

			// the first missile is chosen at start; the swap button goes through the three missiles, not the blaster
			Assert.Equal("item13", missileType.key);
			Assert.Equal("4", Text("MissileQuantity"));
			Do("click SwapMissileButton");
			Assert.Equal("item18", missileType.key);
			Assert.Equal("6", Text("MissileQuantity"));
			Do("click SwapMissileButton");
			Assert.Equal("item19", missileType.key);
			Assert.Equal("2", Text("MissileQuantity"));
			Do("click SwapMissileButton");
			Assert.Equal("item13", missileType.key);
			Assert.Equal("4", Text("MissileQuantity"));

			// a fighter ahead: the Hornet finds it, flies to it and blows it up
			ShipManager raider = Ship("Raider1");
			raider.transform.position = ship.transform.position + ship.transform.forward * 25f + ship.transform.TransformDirection(Vector3.right) * 8f;
			Do("click FireMissileButton");
			Assert.Equal("3", Text("MissileQuantity"));
			ShipManager missile = Object.FindObjectsOfType<ShipManager>().Single(m => m.name == "HornetMissile(Clone)");
			host.RunFor(1f);
			Assert.Equal(raider.transform, missile.CurrentUnitTarget());
			host.RunFor(2f);
			Assert.Null(GameObject.Find("Raider1"));
			Assert.Null(GameObject.Find("HornetMissile(Clone)"));
			Assert.Equal(50, LevelManager.currentMissionCEP);

			// the blaster fires a bolt, then recharges for a second
			Do("click FireBlasterButton");
			Assert.Single(Object.FindObjectsOfType<ShipManager>(), m => m.name == "BlasterBolt(Clone)");
			Do("click FireBlasterButton");
			Assert.Single(Object.FindObjectsOfType<ShipManager>(), m => m.name == "BlasterBolt(Clone)");

			// no missiles while the shields are up
			Do("click ActivateShieldsButton");
			Do("click TutorialMessageOkButton");
			Do("click FireMissileButton");
			Assert.Equal("3", Text("MissileQuantity"));
			Assert.Equal("Missiles cannot be fired while your shields are up.", Text("TutorialMessageLabel"));
			Do("click TutorialMessageOkButton");
			host.RunFor(0.5f);

			// a tap on the ship opens its orders; Resupply brings the shuttle, which docks and refills the missiles
			Globals.myPlayerStats.shipResupplies = 1;
			Do("tap " + At(ship.transform.position));
			Do("click ContextMenu/Button2");
			Assert.NotNull(GameObject.Find("ResupplyShuttle(Clone)"));
			host.RunFor(16f);
			Assert.Equal("4", Text("MissileQuantity"));
			Assert.Equal(3, ship.thisUnitStats.shieldUses);
			Assert.Equal(0, Globals.myPlayerStats.shipResupplies);
		}

		[Fact]
		public void Job47_FightersAndTheCapitalShipHuntThePlayerAndTheLightsBlink()
		{
			UnityEngine.Random.seed = 47;
			host.Boot("Mission11");
			host.RunFor(0.5f);
			ShipManager ship = Ship("Vanguard"), fighter = Ship("Interceptor1"), capital = Ship("Leviathan");
			Transform model = fighter.transform.Find("Model");
			Material light = GameObject.Find("WarningLight").GetComponent<Renderer>().material;
			float capitalOff = Vector3.Distance(capital.transform.position, ship.transform.position);

			float lag = 0f, lastAlpha = light.color.a;
			bool dimmed = false, flashed = false;
			host.RunFor(6f, () =>
			{
				lag = Mathf.Max(lag, model.localPosition.magnitude);
				dimmed |= light.color.a < lastAlpha;
				flashed |= light.color.a > lastAlpha;
				lastAlpha = light.color.a;
			});

			// the fighters sense the player's ship and attack it; the capital ship steers for it
			Assert.Equal(UnitOrderTypes.AttackRanged, fighter.CurrentUnitOrder());
			Assert.Equal(ship.transform, fighter.CurrentUnitTarget());
			Assert.Equal(UnitOrderTypes.Move, capital.CurrentUnitOrder());
			Assert.True(Vector3.Distance(capital.transform.position, ship.transform.position) < capitalOff - 5f);
			// the fighter's hull floats behind its moves, the light blinks
			Assert.InRange(lag, 0.05f, 3f);
			Assert.True(dimmed && flashed);
			host.RunFor(8f);
			Assert.True(ship.thisUnitStats.HitPoints < 120);
		}

		/// <summary>The ship ordered to fire at the starbase, no unit, before it has a point to fly to: it turns on it, stays near it and its gun fires.</summary>
		[Fact]
		public void TheShipTurnsOnAndFiresAtATargetThatIsNoUnit()
		{
			host.Boot("Mission11");
			host.RunFor(0.5f);
			SendEnemiesAway("Leviathan", "Interceptor1", "Interceptor2", "Interceptor3", "Bomber1", "Bomber2");
			ShipManager ship = Ship("Vanguard");
			Transform starbase = GameObject.Find("Starbase").transform;
			starbase.position = ship.transform.position + ship.transform.TransformDirection(Vector3.right) * 15f;
			ship.thisUnitStats.attackRanged = 20;		// every shot hits a target that has no manager
			int shots = 0;
			Messenger<TracerPackage>.AddListener("particle_tracer_spawn", (Callback<TracerPackage>)(p => shots++));
			ship.SendMessage("OrderRangedAttack", starbase);
			host.RunFor(10f);
			Assert.Empty(errors);
			Assert.True(shots > 0);
			Assert.True(Vector3.Distance(ship.transform.position, starbase.position) < 20f);
		}

		/// <summary>The capital ship's guns are turret units on it: each senses the player's ship, turns toward it and fires at it.</summary>
		[Fact]
		public void Job47_TheCapitalShipsTurretsTurnTowardAndFireAtThePlayersShip()
		{
			host.Boot("Mission05");
			host.RunFor(0.5f);
			SendEnemiesAway("Raider1", "Raider2", "Raider3", "Scout");
			ShipManager ship = Ship("Vanguard"), capital = Ship("Dreadnought");
			ship.thisUnitStats.speed = capital.thisUnitStats.speed = 0f;
			capital.transform.position = ship.transform.position + new Vector3(12f, 0f, 12f);
			Transform turret = capital.transform.Find("Turret1");
			turret.forward = Vector3.right;
			turret.GetComponent<ShipManager>().thisUnitStats.attackRanged = 20;		// every shot hits
			int shots = 0;
			Messenger<TracerPackage>.AddListener("particle_tracer_spawn", (Callback<TracerPackage>)(p => { if (p.ownerTransform.parent == turret) shots++; }));
			host.RunFor(15f);
			Assert.InRange(Vector3.Angle(turret.forward, ship.transform.position - turret.position), 0f, 10f);
			Assert.True(shots > 0);
			Assert.True(ship.thisUnitStats.HitPoints < 120);
		}

		/// <summary>On the ground, a hover tank's hull banks while the tank moves and keeps the tank's heading.</summary>
		[Fact]
		public void Job47_AHoverTankBanksWhileItMoves()
		{
			host.Boot("Skirmish01");
			host.RunFor(0.2f);
			GameObject tank = SkirmishSpawnSystem.GetNextObject(Object.FindObjectOfType<SkirmishManager>().level6UnitPrefabs[0], true);
			tank.transform.position = new Vector3(20f, 0f, 30f);
			host.RunFor(0.1f);
			tank.SendMessage("OrderRangedAttack", GameObject.Find("Squad0").transform);
			Transform hull = tank.transform.Find("Hull");
			float bank = 0f;
			host.RunFor(3f, () =>
			{
				Assert.Equal(tank.transform.eulerAngles.y, hull.eulerAngles.y, 1);
				bank = Mathf.Max(bank, Mathf.Min(hull.eulerAngles.z, 360f - hull.eulerAngles.z));
			});
			Assert.Equal(UnitMovementStates.Moving, tank.GetComponent<UnitManager>().CurrentUnitMovementState());
			Assert.InRange(bank, 0.5f, 25f);
		}

		static UnitManager[] Active(string name)
		{
			return Object.FindObjectsOfType<UnitManager>().Where(u => u.name == name + "(Clone)").ToArray();
		}

		/// <summary>A wave fields at most two vehicles: one drawn beyond them goes back to the pool, it does not stand in the field uncounted.</summary>
		[Fact]
		public void AWaveFieldsAtMostTwoVehiclesAndNoStrayOnes()
		{
			UnityEngine.Random.seed = 7;
			host.Boot("Skirmish01");
			host.RunFor(0.2f);
			SkirmishManager skirmish = Object.FindObjectOfType<SkirmishManager>();
			for (int wave = 0; wave < 16; wave++)
			{
				foreach (UnitManager enemy in skirmish.currentEnemies.ToList()) enemy.SendMessage("ReceiveDamage", 100000);
				host.RunFor(0.1f);
				UnitManager[] tanks = Active("HoverTank");
				Assert.True(tanks.Length <= 2, tanks.Length + " tanks in wave " + (wave + 2));
				Assert.All(tanks, t => Assert.Contains(t, skirmish.currentEnemies));
			}
		}

		[Fact]
		public void Job49_WavesComeStrongerEachWithACrateUntilTheSquadFalls()
		{
			host.Boot("Skirmish01");
			host.RunFor(1f);
			SkirmishManager skirmish = Object.FindObjectOfType<SkirmishManager>();

			// the first wave: two soldiers, buffed for difficulty 1, sent at the squad; a crate at a loot point
			Assert.Equal(2, skirmish.currentEnemies.Count);
			UnitManager first = skirmish.currentEnemies[0];
			Assert.Equal(25, first.thisUnitStats.MaxHitPoints);
			Assert.All(skirmish.currentEnemies, e => Assert.Equal(UnitOrderTypes.AttackRanged, e.CurrentUnitOrder()));
			Assert.All(skirmish.currentEnemies, e => Assert.Contains(SkirmishScene.SpawnPositions, p => Vector3.Distance(p, e.transform.position) < 5f));
			Assert.Single(Active("SupplyCrate"));

			// once the wave is down its units are put away and the next, stronger wave comes from the same pool
			foreach (UnitManager enemy in skirmish.currentEnemies.ToList()) enemy.SendMessage("ReceiveDamage", 1000);
			host.RunFor(1f);
			Assert.Equal(50, LevelManager.currentMissionCEP);
			Assert.True(skirmish.currentEnemies.Count >= 2);
			Assert.Contains(first, skirmish.currentEnemies);
			Assert.True(first.NotDeadYet());
			Assert.Equal(35, first.thisUnitStats.MaxHitPoints);
			Assert.Equal(2, Active("SupplyCrate").Length);

			// a crate opened in one wave comes back whole in a later one, and a squad member dragged onto it opens it
			foreach (UnitManager crate in Active("SupplyCrate")) crate.SendMessage("ReceiveDamage", 1000);
			foreach (UnitManager enemy in skirmish.currentEnemies.ToList()) enemy.SendMessage("ReceiveDamage", 1000);
			host.RunFor(1f);
			UnitManager reused = Active("SupplyCrate").Single();
			Assert.True(reused.NotDeadYet());
			Do("drag " + At(GameObject.Find("Squad0").transform.position + Vector3.up) + " " + At(reused.transform.position + Vector3.up * 0.5f, 40f));		// the game picks 40 pixels above where a drag ends
			host.RunFor(10f);
			Assert.False(reused.gameObject.activeSelf);

			// endless until the squad falls: then the skirmish ends, a quarter of its CEP earned
			int cep = Globals.myPlayerStats.playerCEP;
			for (int i = 0; i < 4; i++)
			{
				GameObject.Find("Squad" + i).SendMessage("ReceiveDamage", 1000);
				if (GameObject.Find("TutorialMessageBox") != null) Do("click TutorialMessageOkButton");
			}
			host.RunFor(3f);
			Assert.True(LevelManager.gameOver);
			Assert.True(LevelManager.levelCompleted);
			Assert.Equal(cep + LevelManager.currentMissionCEP / 4, Globals.myPlayerStats.playerCEP);
			Assert.Equal(LevelManager.currentMissionCEP, Globals.myPlayerStats.totalSkirmishCEPEarned);
		}

		/// <summary>A fighter's model floats behind the hull's turns.</summary>
		[Fact]
		public void AFightersModelLagsBehindItsTurns()
		{
			host.Boot("Mission05");
			host.RunFor(0.5f);
			Transform fighter = GameObject.Find("Raider1").transform, model = fighter.Find("Model");
			float lag = 0f;
			host.RunFor(15f, () => lag = Mathf.Max(lag, Quaternion.Angle(model.rotation, fighter.rotation)));
			Assert.True(lag > 1f, lag + " degrees");
			Assert.Empty(errors);
		}
	}
}
