/*
 * Plays the infantry mission Mission01 through GameHost's text commands (tap, hold, drag, click,
 * pinch, rotate, slide) and checks the level set-up, orders, combat, items, vehicles, mission
 * events, objectives, HUD, camera, support, loot and the damage and targeting rules. Each test
 * boots with a fixed random seed and runs game time with RunFor. World points go through the main
 * camera to screen coordinates, so commands land on units and ground. Units are found by object
 * name and read through UnitManager's order, target, action state and stats, while static state on
 * Globals, LevelManager and other classes is read directly. Loadout tests boot MainMenu first,
 * edit the characters in Globals, then load Mission01 so the level picks up the changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The infantry mission Mission01 played with the start program's commands, and the rules they rest on.</summary>
	public class InfantryMissionTests : EngineTest
	{
		/// <summary>
		/// xUnit creates a new class instance for every test, so each test gets a host of its own.
		/// </summary>
		readonly GameHost host = new GameHost();

		/// <summary>Holds on the unit and taps its cover button (6): it runs to the nearest free cover and takes it.</summary>
		UnitManager TakeCover(UnitManager unit)
		{
			// The hold is on the unit's feet rather than its body (see Body); Button6 is the cover
			// order in the hold menu.
			Do("hold " + Screen(unit.transform.position));
			Click("ContextMenu/Button6");
			// Waits at most 5 s of game time, checked every 0.25 s.
			RunUntil(() => unit.HaveCover(), 5f);
			return unit;
		}

		/// <summary>Boots the mission and lets the intro camera path run out.</summary>
		void Boot()
		{
			// Seed 7 makes the random rolls (hits, loot) repeat from run to run.
			UnityEngine.Random.seed = 7;
			host.Boot("Mission01");
			// A tap during the intro camera path doesn't select a unit (see the camera test), so
			// tests must start after these 2 s.
			host.RunFor(2f);
		}

		static GameObject Find(string name) { return GameObject.Find(name); }

		static UnitManager Unit(string name) { return GameObject.Find(name).GetComponent<UnitManager>(); }

		/// <summary>
		/// The point is formatted with at most one decimal and the invariant culture, so the
		/// command text parses the same in any locale. dy shifts the y value before formatting; for
		/// example, DragTo passes -40 so a point at screen y 300 is sent as 260.
		/// </summary>
		static string Screen(Vector3 world, float dy = 0f)
		{
			Vector3 s = Camera.main.WorldToScreenPoint(world);
			return s.x.ToString("0.#", CultureInfo.InvariantCulture) + " " + (s.y + dy).ToString("0.#", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Raised one unit above the unit's position, so the tap hits its body instead of the
		/// ground at its feet.
		/// </summary>
		static string Body(UnitManager unit) { return Screen(unit.transform.position + Vector3.up); }

		/// <summary>
		/// Any non-empty reply from the host fails the test at once.
		/// </summary>
		void Do(string command) { Assert.Equal("", host.Execute(command)); }

		void Tap(Vector3 world) { Do("tap " + Screen(world)); }

		void TapUnit(UnitManager unit) { Do("tap " + Body(unit)); }

		/// <summary>A drag from the unit to a point on the ground: the finger ends 40 pixels below it, as the game lifts the end point above the finger.</summary>
		void DragTo(UnitManager unit, Vector3 world) { Do("drag " + Body(unit) + " " + Screen(world, -40f)); }

		void Click(string name) { Do("click " + name); }

		/// <summary>The orders the context menu shows, by button.</summary>
		static Dictionary<string, string> Menu()
		{
			// Takes only the active direct children of ContextMenu, keyed by object name such as
			// "Button0", with the sprite name of the first UISprite under each as the order. With
			// no buttons showing, the dictionary is empty, and a duplicate button name would make
			// ToDictionary throw.
			return Find("ContextMenu").GetComponentsInChildren<Transform>().Where(t => t.parent != null && t.parent.name == "ContextMenu")
				.ToDictionary(t => t.name, t => t.GetComponentInChildren<UISprite>().spriteName);
		}

		static HUDCharacterSelector Portrait(UnitManager unit)
		{
			// First throws if no portrait belongs to the unit.
			return Find("CharacterSelection").GetComponentsInChildren<HUDCharacterSelector>().First(s => s.unitManager == unit);
		}

		static HUDUnit UnitHud(UnitManager unit)
		{
			// First throws if no HUD element follows the unit's transform.
			return UnityEngine.Object.FindObjectsOfType<HUDUnit>().First(h => h.target == unit.transform);
		}

		string Label(string name) { return Find(name).GetComponent<UILabel>().text; }

		void RunUntil(Func<bool> done, float seconds)
		{
			// The condition is checked before each 0.25 s step, so seconds = 5 allows at most 20
			// steps. The failure message names the limit.
			for (float t = 0f; t < seconds && !done(); t += 0.25f) host.RunFor(0.25f);
			Assert.True(done(), "not reached in " + seconds + " s");
		}

		// ---- level bootstrap ----
		[Fact]
		public void LevelBootstrapReadsTheLevelStatsAndFindsTheMissionAndSquad()
		{
			Boot();
			// These values come from the scene's LevelStats object, which is no longer found once
			// it has been read.
			Assert.Equal(1, Globals.currentMission.missionNumber);
			Assert.Equal(new[] { 1, 1, 1 }, LevelManager.supportTypeQuantities);
			Assert.Equal(1, LevelManager.bioHumans);
			Assert.Equal(MissionTypes.Infantry, LevelManager.currentMissionType);
			Assert.Null(Find("LevelStats"));
			Assert.Equal(3, Find("Objectives").GetComponents<MissionObjective>().Length);
			Assert.Equal(4, LevelManager.currentPlayerUnits.size);
			// The kill counter for enemySoldier starts at 0 and rises as kills are recorded.
			Assert.Equal(0, LevelManager.unitTypesKilled["enemySoldier"]);
			Assert.Equal("1", Label("BioHumanVarLabel"));
			Assert.Empty(errors);
		}

		// ---- unit setup ----
		[Fact]
		public void UnitsTakeTheirStatsWeaponsSensorsOwnersAndPortraits()
		{
			Boot();
			UnitManager crater = Unit("Squad0");
			// Same checks reference identity: the unit holds the very character object from
			// Globals, so a change made to either one is seen by both.
			Assert.Same(Globals.myPlayerStats.playerCharacters[0], crater.thisUnitStats);
			Assert.Equal("Crater", crater.thisUnitStats.unitName);
			Assert.Equal("WeaponMount", crater.currentWeapon.transform.parent.name);
			Assert.Equal(WeaponModels.FG45_Rifle, crater.currentWeaponStats.weaponModel);
			// The second mounted weapon stays invisible until it is swapped in (see the sniper
			// test).
			Assert.False(crater.equippedWeapons[1].GetComponent<MeshRenderer>().enabled);
			Assert.Equal(crater.thisUnitStats.sensorRadius, crater.transform.Find("Sensor").GetComponent<SphereCollider>().radius);
			Assert.Equal(Globals.layerPlayerUnit, crater.gameObject.layer);
			Assert.Equal(Globals.playerOwnerAspect, crater.GetComponent<RAIN.Ontology.Decoration>().aspect.aspectName);
			Assert.NotNull(crater.GetComponent<PlayerAIHandler>());
			Assert.NotNull(crater.GetComponent<UseWeapon>());
			Assert.NotNull(crater.GetComponent<UseMelee>());
			Assert.Equal(ItemModels.FlashGrenade, crater.equippedItems[0].GetComponent<ItemStats>().itemModel);
			// The equipped item object stays inactive until it is used.
			Assert.False(crater.equippedItems[0].activeSelf);
			Assert.Equal(4, Find("CharacterSelection").GetComponentsInChildren<HUDCharacterSelector>().Length);

			UnitManager enemy = Unit("EnemySoldier0");
			Assert.Equal(Globals.layerEnemyUnit, enemy.gameObject.layer);
			Assert.Equal(Globals.aiOwnerAspect, enemy.GetComponent<RAIN.Ontology.Decoration>().aspect.aspectName);
			Assert.NotNull(enemy.GetComponent<AIHandler>());
			Assert.NotNull(Unit("EnemyTurret").GetComponent<TurretAIHandler>());
			// The unmanned vehicle sits on the player layer but has no AI handler; a
			// PlayerAIHandler appears only once a driver boards.
			Assert.Equal(Globals.layerPlayerUnit, Find("Vehicle").layer);
			Assert.Null(Find("Vehicle").GetComponent<AIHandler>());
			Assert.Equal(10, UnityEngine.Object.FindObjectsOfType<HUDUnit>().Length);
			Assert.Empty(errors);
		}

		// ---- orders by touch ----
		[Fact]
		public void TapSelectsAndPausesAndTheGroundMenuMovesTheUnit()
		{
			Boot();
			UnitManager mash = Unit("Squad1");
			TapUnit(mash);
			Assert.True(mash.unitSelected);
			// In pause-orders mode, selecting a unit stops time (timeScale 0) until an order is
			// given.
			Assert.Equal(0f, Time.timeScale);
			Assert.True(Portrait(mash).transform.Find("SelectedFrame").gameObject.activeSelf);

			Vector3 point = new Vector3(2f, 0f, -6f);
			Tap(point);
			Dictionary<string, string> menu = Menu();
			Assert.Equal("Move", menu["Button0"]);
			Assert.Equal("Stealth", menu["Button1"]);
			Assert.Equal("Close", menu["Button8"]);
			Click("ContextMenu/Button0");
			// Giving the order resumes time and clears the selection.
			Assert.Equal(1f, Time.timeScale);
			Assert.False(mash.unitSelected);
			// An Idle order marks arrival; the unit must then stand within 0.5 of the tapped
			// point.
			RunUntil(() => mash.CurrentUnitOrder() == UnitOrderTypes.Idle, 4f);
			Assert.True(Vector3.Distance(mash.transform.position, point) < 0.5f);

			// move all: the whole squad walks to the point
			UnitManager[] squad = { Unit("Squad0"), mash, Unit("Squad2"), Unit("Squad3") };
			TapUnit(mash);
			Vector3 rally = new Vector3(8f, 0f, -14f);
			Tap(rally);
			// With a unit selected, a ground tap offers MoveAll on Button6.
			Assert.Equal("MoveAll", Menu()["Button6"]);
			Click("ContextMenu/Button6");
			// The order reaches the whole squad at once: Squad3 is already moving before any time
			// has run.
			Assert.Equal(UnitOrderTypes.Move, squad[3].CurrentUnitOrder());
			RunUntil(() => squad.All(u => u.CurrentUnitOrder() == UnitOrderTypes.Idle), 8f);
			// Members may stop up to 6 from the rally point, because they gather around it rather
			// than on it.
			Assert.All(squad, u => Assert.True(Vector3.Distance(u.transform.position, rally) < 6f));
			Assert.Empty(errors);
		}

		[Fact]
		public void DragOntoAnEnemyAttacksAndHoldOpensTheUnitsOwnOrders()
		{
			Boot();
			UnitManager roach = Unit("Squad2");
			UnitManager enemy = Unit("EnemySoldier1");
			DragTo(roach, enemy.transform.position + Vector3.up);
			// The drag ends on the enemy's body, so the order is a ranged attack on that enemy,
			// set at once with no time run.
			Assert.Equal(UnitOrderTypes.AttackRanged, roach.CurrentUnitOrder());
			Assert.Same(enemy.transform, roach.CurrentUnitTarget());

			UnitManager thumper = Unit("Squad3");
			// Holding on a unit opens that unit's own orders instead of ground orders, and stops
			// time as a tap does.
			Do("hold " + Screen(thumper.transform.position));
			Assert.Equal(0f, Time.timeScale);
			Dictionary<string, string> menu = Menu();
			Assert.Equal("SwapWeapon", menu["Button1"]);
			Assert.Equal("Defend", menu["Button3"]);
			Assert.Equal("Retreat", menu["Button6"]);
			Click("ContextMenu/Button3");
			Assert.Equal(UnitOrderTypes.Defend, thumper.CurrentUnitOrder());
			Assert.Equal(1f, Time.timeScale);
			Assert.Empty(errors);
		}

		[Fact]
		public void PortraitsSelectSeveralAndTheGroupMovesTogether()
		{
			Boot();
			UnitManager crater = Unit("Squad0");
			UnitManager mash = Unit("Squad1");
			// Grid/0 is the first portrait. One portrait selects that unit, stops time and shows
			// its own orders.
			Click("Grid/0");
			Assert.True(UnitControlManager.portraitsSelected);
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal("SwapWeapon", Menu()["Button1"]);
			Click("Grid/1");
			// A second portrait clears the menu and adds its unit to the selection.
			Assert.Empty(Menu());
			Assert.True(crater.unitSelected && mash.unitSelected);
			Vector3 point = new Vector3(-12f, 0f, -8f);
			Tap(point);
			// With two units selected, the ground menu shows group orders such as StealthAll.
			Assert.Equal("StealthAll", Menu()["Button1"]);
			Click("ContextMenu/Button0");
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(UnitOrderTypes.Move, crater.CurrentUnitOrder());
			Assert.Equal(UnitOrderTypes.Move, mash.CurrentUnitOrder());
			// Only the selected units move; Squad2 stays idle.
			Assert.Equal(UnitOrderTypes.Idle, Unit("Squad2").CurrentUnitOrder());
			RunUntil(() => crater.CurrentUnitOrder() == UnitOrderTypes.Idle && mash.CurrentUnitOrder() == UnitOrderTypes.Idle, 5f);
			Assert.True(Vector3.Distance(crater.transform.position, point) < 3f && Vector3.Distance(mash.transform.position, point) < 3f);
			// The two members end more than 0.5 apart instead of stacking on the one point.
			Assert.True(Vector3.Distance(crater.transform.position, mash.transform.position) > 0.5f);
			Assert.Empty(errors);
		}

		// ---- movement and cover ----
		[Fact]
		public void RetreatTakesTheNearestCoverAndStealthWalksAtHalfSpeed()
		{
			Boot();
			UnitManager mash = Unit("Squad1");
			TakeCover(mash);
			// The nearest free cover to Mash is at (0, 0, -4). Once taken, CoverAvailable(true)
			// reports it as no longer free.
			Assert.Equal(new Vector3(0f, 0f, -4f), mash.CurrentCover().transform.position);
			Assert.False(mash.CurrentCover().CoverAvailable(true));
			// The HUD cover icon updates only after time has run.
			host.RunFor(0.2f);
			Assert.True(UnitHud(mash).coverIcon.enabled);

			// dragged onto a free cover spot, a squad member takes it
			UnitManager roach = Unit("Squad2");
			// A drag that ends on a free cover spot makes the unit go there and take it.
			DragTo(roach, new Vector3(5f, 0f, 2f));
			RunUntil(() => roach.HaveCover(), 5f);
			Assert.Equal(new Vector3(5f, 0f, 2f), roach.CurrentCover().transform.position);

			UnitManager crater = Unit("Squad0");
			TapUnit(crater);
			Tap(new Vector3(-3f, 0f, -2f));
			// Button1 of the ground menu is Stealth.
			Click("ContextMenu/Button1");
			host.RunFor(0.5f);
			Assert.Equal(UnitOrderTypes.Stealth, crater.CurrentUnitOrder());
			Assert.Equal(UnitMovementStates.MovingStealth, crater.CurrentUnitMovementState());
			// Stealth halves the agent speed: for example, a stat speed of 4 gives an agent speed
			// of 2.
			Assert.Equal(crater.thisUnitStats.speed / 2f, crater.GetComponent<NavMeshAgent>().speed);
			Assert.Empty(errors);
		}

		// ---- AI sensing and targeting ----
		[Fact]
		public void EnemiesSenseAMovingSquadMemberAndTurnOnIt()
		{
			Boot();
			UnitManager roach = Unit("Squad2");
			DragTo(roach, new Vector3(4f, 0f, 4f));
			UnitManager soldier = Unit("EnemySoldier1");
			UnitManager turret = Unit("EnemyTurret");
			// Roach's move brings it within sensing range: the soldier targets it first, and the
			// turret follows.
			RunUntil(() => soldier.CurrentUnitTarget() == roach.transform, 5f);
			Assert.Equal(UnitOrderTypes.AttackRanged, soldier.CurrentUnitOrder());
			RunUntil(() => turret.CurrentUnitTarget() == roach.transform, 5f);
			// fired on in the open, the squad member fires back or runs for cover
			RunUntil(() => roach.CurrentUnitTarget() != null || roach.CurrentUnitActionState() == UnitActionStates.RunForCover || roach.HaveCover(), 6f);
			Assert.Empty(errors);
		}

		// ---- ranged combat ----
		[Fact]
		public void SwapToTheSniperRifleFireHitAndReload()
		{
			Boot();
			UnitManager roach = Unit("Squad2");
			Do("hold " + Screen(roach.transform.position));
			// Button1 of the hold menu is SwapWeapon; it changes the current weapon, range,
			// portrait icon and which mesh shows, all without any time run.
			Click("ContextMenu/Button1");
			Assert.Equal(WeaponModels.PL12_Sniper, roach.currentWeaponStats.weaponModel);
			Assert.Equal(35f, roach.CurrentRange());
			Assert.Equal("PL12_Sniper", Portrait(roach).transform.Find("WeaponIcon").GetComponent<UISprite>().spriteName);
			Assert.True(roach.currentWeapon.GetComponent<MeshRenderer>().enabled);
			Assert.False(roach.equippedWeapons[0].GetComponent<MeshRenderer>().enabled);

			// One round left means the first shot empties the clip and forces a reload, which
			// refills it to 5.
			roach.currentWeaponStats.remainingShotsInClip = 1f;
			UnitManager enemy = Unit("EnemySoldier1");
			int before = enemy.thisUnitStats.HitPoints;
			DragTo(roach, enemy.transform.position + Vector3.up);
			RunUntil(() => roach.CurrentUnitActionState() == UnitActionStates.Reloading, 5f);
			Assert.True(roach.GetComponentInChildren<Animator>().GetBool("Reloading"));
			Assert.Equal(0f, roach.currentWeaponStats.remainingShotsInClip);
			RunUntil(() => roach.currentWeaponStats.remainingShotsInClip == 5f, 4f);
			RunUntil(() => enemy.thisUnitStats.HitPoints < before, 8f);
			// The lost hit points must be a whole number of 12-point hits, unless the enemy is
			// already down.
			Assert.True(enemy.thisUnitStats.HitPoints % 12 == before % 12 || !enemy.NotDeadYet());
			Assert.Empty(errors);
		}

		// ---- melee and incapacitate ----
		[Fact]
		public void IncapacitateTakesOneOutAndMeleeStrikesDrawTheEnemyIntoMelee()
		{
			Boot();
			UnitManager thumper = Unit("Squad3");
			UnitManager other = Unit("EnemySoldier1");
			// Placed 3 units from the target, so the strike is in reach without a long walk.
			thumper.transform.position = other.transform.position + new Vector3(0f, 0f, 3f);
			TapUnit(thumper);
			// Tapping a selected unit and then an enemy opens the menu of orders against that
			// enemy.
			TapUnit(other);
			Assert.Equal("AttackIncapacitate", Menu()["Button5"]);
			Click("ContextMenu/Button5");
			// An incapacitated unit counts as down (NotDeadYet is false) and carries the
			// incapacitated flag.
			RunUntil(() => !other.NotDeadYet(), 6f);
			Assert.True(other.thisUnitStats.incapacitated);

			UnitManager crater = Unit("Squad0");
			UnitManager enemy = Unit("EnemySoldier0");
			crater.transform.position = enemy.transform.position + new Vector3(0f, 0f, -3f);
			TapUnit(crater);
			TapUnit(enemy);
			Assert.Equal("AttackMelee", Menu()["Button3"]);
			Click("ContextMenu/Button3");
			Assert.Equal(UnitOrderTypes.AttackMelee, crater.CurrentUnitOrder());
			RunUntil(() => crater.thisUnitStats.damageCausedMelee > 0, 6f);
			// Unless the enemy died, its lost hit points equal exactly the melee damage Crater has
			// recorded.
			Assert.True(!enemy.NotDeadYet() || enemy.thisUnitStats.HitPoints == enemy.thisUnitStats.MaxHitPoints - crater.thisUnitStats.damageCausedMelee);
			Assert.True(crater.GetComponentInChildren<Animator>().GetBool("MeleeAttacking"));
			// A melee strike draws the enemy into melee with Crater, unless the enemy is already
			// down.
			Assert.True(!enemy.NotDeadYet() || enemy.CurrentUnitOrder() == UnitOrderTypes.AttackMelee && enemy.CurrentUnitTarget() == crater.transform);
			Assert.Empty(errors);
		}

		// ---- damage, death, revive ----
		[Fact]
		public void ASquadMemberKilledInCoverIsRevivedWithABioHumanAndCoverShieldsItAgain()
		{
			Boot();
			UnitManager mash = Unit("Squad1");
			TakeCover(mash);

			// 1000 damage is more than any squad member's hit points here, so one message kills.
			mash.SendMessage("ReceiveDamage", 1000);
			Assert.False(mash.NotDeadYet());
			Assert.Equal(UnitOrderTypes.DEAD, mash.CurrentUnitOrder());
			// A dead unit gives up its cover.
			Assert.True(mash.CurrentCover() == null);
			host.RunFor(0.2f);
			// The tutorial message appears after a short run and must be dismissed before the
			// fallen unit can be tapped.
			Assert.Equal("Tap a fallen squad member to revive them.", Label("TutorialMessageLabel"));
			Click("TutorialMessageOkButton");
			host.RunFor(0.5f);

			TapUnit(mash);
			Assert.Equal("Revive", Menu()["Button1"]);
			Click("ContextMenu/Button1");
			// Revive restores full hit points and uses the level's one bio-human (1 becomes 0).
			// The HUD label follows after time runs.
			Assert.True(mash.NotDeadYet());
			Assert.Equal(mash.thisUnitStats.MaxHitPoints, mash.thisUnitStats.HitPoints);
			Assert.Equal(0, LevelManager.bioHumans);
			host.RunFor(0.2f);
			Assert.Equal("0", Label("BioHumanVarLabel"));

			DragTo(mash, new Vector3(-5f, 0f, -1f));
			RunUntil(() => mash.CurrentUnitOrder() == UnitOrderTypes.Idle, 4f);
			TakeCover(mash);
			// From (-5, 0, -1), the nearest free cover is at (-5, 0, 2).
			Assert.Equal(new Vector3(-5f, 0f, 2f), mash.CurrentCover().transform.position);
			int hitPoints = mash.thisUnitStats.HitPoints;
			mash.SendMessage("ReceiveDamage", 6);
			// Cover halves ranged damage: 6 costs 3 hit points.
			Assert.Equal(hitPoints - 3, mash.thisUnitStats.HitPoints);
			Assert.Empty(errors);
		}

		// ---- items ----
		[Fact]
		public void TheMedicHealsAWoundedSquadMateAndAGrenadeIsThrownAtAnEnemy()
		{
			Boot();
			UnitManager crater = Unit("Squad0");
			UnitManager mash = Unit("Squad1");
			crater.SendMessage("ReceiveDamage", 20);
			// 20 damage leaves Crater at 20. Its full health is 40, as the health bar check later
			// shows (30 / 40 = 0.75).
			Assert.Equal(20, crater.thisUnitStats.HitPoints);
			TapUnit(mash);
			TapUnit(crater);
			Assert.Equal("Medicalkit", Menu()["Button2"]);
			// A medic's menu against a wounded squad mate offers its kit on Button2; using it
			// heals Crater back to 40.
			Click("ContextMenu/Button2");
			Assert.Equal(UnitOrderTypes.UseItem, mash.CurrentUnitOrder());
			RunUntil(() => crater.thisUnitStats.HitPoints == 40, 5f);
			ItemStats medkit = mash.equippedItems[0].GetComponent<ItemStats>();
			// Each use takes one from the quantity and hides the item object again.
			Assert.Equal(medkit.itemStartingQuantity - 1, medkit.itemQuantity);
			Assert.False(medkit.gameObject.activeSelf);

			UnitManager roach = Unit("Squad2");
			UnitManager enemy = Unit("EnemySoldier1");
			TapUnit(roach);
			TapUnit(enemy);
			Assert.Equal("APGGrenade", Menu()["Button2"]);
			Click("ContextMenu/Button2");
			ItemStats grenade = roach.equippedItems[0].GetComponent<ItemStats>();
			RunUntil(() => grenade.itemQuantity == grenade.itemStartingQuantity - 1, 8f);
			// Roach closes to the grenade's range, within 0.5, before throwing.
			Assert.True(Vector3.Distance(roach.transform.position, enemy.transform.position) <= grenade.range + 0.5f);
			RunUntil(() => !enemy.NotDeadYet(), 3f);
			// The kill is credited as 25 points of ranged damage to Roach.
			Assert.Equal(25, roach.thisUnitStats.damageCausedRanged);
			Assert.Empty(errors);
		}

		[Fact]
		public void TheLoadoutsArmorScopeCloakJumpPackAndTurretWork()
		{
			host.Boot("MainMenu");
			host.RunFor(0.5f);
			// The edited loadouts are read when Mission01 loads, which is why the level is loaded
			// after the edits. Items 15 and 16 are set by number, and their menu sprites read "15"
			// and "16".
			Globals.myPlayerStats.playerCharacters[0].unitItems = new[] { ItemModels.CloakUnit, ItemModels.ArmorCL2 };
			Globals.myPlayerStats.playerCharacters[1].unitItems = new[] { ItemModels.Medicalkit, (ItemModels)15 };
			Globals.myPlayerStats.playerCharacters[3].unitItems = new[] { (ItemModels)16, ItemModels.Scope };
			Application.LoadLevel("Mission01");
			host.RunFor(2f);
			UnitManager crater = Unit("Squad0");
			UnitManager mash = Unit("Squad1");
			UnitManager thumper = Unit("Squad3");
			// ArmorCL2 gives a damage reduction of 0.2, and Scope gives sniper rifles a weapon
			// bonus of 1.
			Assert.Equal(0.2f, crater.thisUnitStats.armorDamageReduction);
			Assert.Equal(1, thumper.thisUnitStats.weaponBonusAmount);
			Assert.Contains(WeaponTypes.SniperRifle, thumper.thisUnitStats.weaponBonusTypes);

			Do("hold " + Screen(crater.transform.position));
			Assert.Equal("CloakUnit", Menu()["Button2"]);
			Click("ContextMenu/Button2");
			host.RunFor(0.2f);
			Assert.Equal(UnitActionStates.Cloaked, crater.CurrentUnitActionState());
			// Cloaking sets the action state to Cloaked and empties the unit's aspect name.
			Assert.Equal("", crater.GetComponent<RAIN.Ontology.Decoration>().aspect.aspectName);

			TapUnit(mash);
			Vector3 landing = new Vector3(-1f, 0f, -2f);
			Tap(landing);
			Assert.Equal("15", Menu()["Button4"]);
			Click("ContextMenu/Button4");
			// The check ignores height and compares only the ground position with the landing
			// point, to within 0.5.
			RunUntil(() => Vector3.Distance(new Vector3(mash.transform.position.x, 0f, mash.transform.position.z), landing) < 0.5f, 3f);
			Assert.NotNull(mash.backpackMountPoint.Find("JumpPack(Clone)"));

			TapUnit(thumper);
			Vector3 spot = new Vector3(4f, 0f, -7f);
			Tap(spot);
			Assert.Equal("16", Menu()["Button2"]);
			Click("ContextMenu/Button2");
			RunUntil(() => Find("DeployedTurret(Clone)") != null, 3f);
			UnitManager turret = Unit("DeployedTurret(Clone)");
			Assert.Equal(UnitOwnerTypes.Player, turret.thisUnitStats.unitOwner);
			host.RunFor(0.1f);
			// The deployed turret belongs to the player and gets its TurretAIHandler after a short
			// run.
			Assert.NotNull(turret.GetComponent<TurretAIHandler>());
			// the turret, tapped when selected, has no defend or engage order
			TapUnit(turret);
			// The first tap selects the turret; the second, on the already selected turret, opens
			// its own orders.
			TapUnit(turret);
			Assert.DoesNotContain("Defend", Menu().Values);
			Assert.Empty(errors);
		}

		// ---- vehicles ----
		[Fact]
		public void ADriverBoardsTheVehicleDrivesItAndDismounts()
		{
			Boot();
			UnitManager thumper = Unit("Squad3");
			UnitManager vehicle = Unit("Vehicle");
			CarryingCapacity capacity = vehicle.GetComponent<CarryingCapacity>();
			DragTo(thumper, vehicle.transform.position + Vector3.up);
			// A drag onto the vehicle gives a Mount order; Carried marks the unit as aboard.
			Assert.Equal(UnitOrderTypes.Mount, thumper.CurrentUnitOrder());
			RunUntil(() => thumper.CurrentUnitOrder() == UnitOrderTypes.Carried, 6f);
			Assert.Equal(1, capacity.NumberOfPassengers());
			// Boarding hands the vehicle to the player: owner, player AI handler and player
			// aspect. The HUD passenger count reads 1 after time runs.
			Assert.Equal(UnitOwnerTypes.Player, vehicle.thisUnitStats.unitOwner);
			Assert.NotNull(vehicle.GetComponent<PlayerAIHandler>());
			Assert.Equal(Globals.playerOwnerAspect, vehicle.GetComponent<RAIN.Ontology.Decoration>().aspect.aspectName);
			host.RunFor(0.2f);
			Assert.Equal("1", UnitHud(vehicle).vehicleStatsUnitQuantityLabel.text);

			Vector3 destination = new Vector3(-9f, 0f, -2f);
			// A manned vehicle is driven like a unit, by dragging it to a point.
			DragTo(vehicle, destination);
			RunUntil(() => Vector3.Distance(vehicle.transform.position, destination) < 0.5f, 3f);

			Do("hold " + Screen(vehicle.transform.position));
			Assert.Equal("Dismount", Menu()["Button6"]);
			Click("ContextMenu/Button6");
			// Dismount works at once: the passenger stands exactly at the DisembarkLeft point with
			// its nav agent back on. The vehicle goes back to no owner and its sensor is switched
			// off.
			Assert.Equal(UnitOrderTypes.Idle, thumper.CurrentUnitOrder());
			Assert.Equal(vehicle.transform.Find("DisembarkLeft").position, thumper.transform.position);
			Assert.Equal(0, capacity.NumberOfPassengers());
			Assert.Equal(UnitOwnerTypes.None, vehicle.thisUnitStats.unitOwner);
			Assert.False(vehicle.transform.Find("Sensor").gameObject.activeSelf);
			Assert.True(thumper.GetComponent<NavMeshAgent>().enabled);
			Assert.Empty(errors);
		}

		// ---- explosions, stun ----
		[Fact]
		public void AFlashGrenadeStunsAndAFragGrenadeBurstsWithItsOwnEffect()
		{
			Boot();
			UnitManager crater = Unit("Squad0");
			UnitManager enemy = Unit("EnemySoldier0");
			TapUnit(crater);
			TapUnit(enemy);
			Assert.Equal("FlashGrenade", Menu()["Button2"]);
			Click("ContextMenu/Button2");
			// A flash grenade stuns the target, leaves a FlashExplosion clone, and lights the HUD
			// stunned icon after time runs.
			RunUntil(() => enemy.CurrentUnitOrder() == UnitOrderTypes.Stunned, 8f);
			Assert.True(UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name == "FlashExplosion(Clone)"));
			host.RunFor(0.2f);
			Assert.True(UnitHud(enemy).stunnedIcon.enabled);

			UnitManager turret = Unit("EnemyTurret");
			GameObject frag = LevelManager.itemModels[ItemModels.FragGrenade].GetComponent<ItemStats>().prefab;
			// The frag prefab is placed 3 above and 1 to the side of the turret, so it bursts
			// beside it.
			UnityEngine.Object.Instantiate(frag, turret.transform.position + new Vector3(1f, 3f, 0f), Quaternion.identity);
			RunUntil(() => turret.thisUnitStats.HitPoints < turret.thisUnitStats.MaxHitPoints, 3f);
			// The turret loses exactly 15 and survives, so only the frag grenade's own effect
			// appears, not the turret's death explosion.
			Assert.Equal(turret.thisUnitStats.MaxHitPoints - 15, turret.thisUnitStats.HitPoints);
			Assert.True(UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name == "FragGrenadeExplosion(Clone)"));
			Assert.False(UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name == "TurretExplosion(Clone)"));
			Assert.Empty(errors);
		}

		// ---- animation, voice, footsteps ----
		[Fact]
		public void AMovingSquadMemberRunsSpeaksAndStepsAndFallsWhenKilled()
		{
			Boot();
			UnitManager crater = Unit("Squad0");
			Animator animator = crater.GetComponentInChildren<Animator>();
			Assert.Equal("InfantryController", animator.runtimeAnimatorController.name);
			AudioSource audio = crater.GetComponent<AudioSource>();
			DragTo(crater, new Vector3(-3f, 0f, -5f));
			UnityEngine.Object[] voice = crater.GetComponent<VoiceChatterHandler>().voiceChatter;
			// The unit has 29 voice clips, and Globals.voiceChatterMovingLines indexes into them.
			// A move order plays one of those clips as a one-shot.
			Assert.Equal(29, voice.Length);
			Assert.Contains(audio.oneShots, c => Globals.voiceChatterMovingLines.Any(line => voice[line] == c));
			host.RunFor(1f);
			// While moving, the Speed parameter reads 0.5, and footstep one-shots play.
			Assert.Equal(0.5f, animator.GetFloat("Speed"));
			Assert.Contains(audio.oneShots, c => c == crater.footstepAudio);
			RunUntil(() => crater.CurrentUnitOrder() == UnitOrderTypes.Idle, 4f);
			host.RunFor(0.2f);
			Assert.Equal(0f, animator.GetFloat("Speed"));
			int steps = audio.oneShots.Count(c => c == crater.footstepAudio);
			host.RunFor(1f);
			// After arrival, Speed falls to 0, and no new footsteps play over a further second.
			Assert.Equal(steps, audio.oneShots.Count(c => c == crater.footstepAudio));

			crater.SendMessage("ReceiveDamage", 1000);
			host.RunFor(0.2f);
			Assert.False(animator.GetBool("Alive"));
			Assert.Empty(errors);
		}

		// ---- mission events ----
		[Fact]
		public void TheSwitchOpensTheDoorAndDisarmingTheChargeCompletesTheSecondaryObjective()
		{
			Boot();
			UnitManager hidden = Unit("HiddenSniper");
			// A hidden unit is tagged "hidden" and has its mesh and sensor switched off.
			Assert.Equal("hidden", hidden.tag);
			Assert.False(hidden.GetComponentInChildren<SkinnedMeshRenderer>().enabled);
			Assert.False(hidden.transform.Find("Sensor").gameObject.activeSelf);
			// The hidden flag belongs to each unit's own stats object; other enemies don't share
			// it.
			Assert.True(Unit("EnemySoldier0").thisUnitStats != hidden.thisUnitStats && !Unit("EnemySoldier0").thisUnitStats.hidden);
			UnitManager roach = Unit("Squad2");
			// Roach starts 4 units short of the switch, so the walk is short.
			roach.transform.position = InfantryMission.DoorSwitchPosition + new Vector3(0f, 0f, -4f);
			DragTo(roach, InfantryMission.DoorSwitchPosition);
			GameObject door = Find("BunkerDoor");
			float closed = door.transform.position.y;
			// Using the switch sets the m1door event key, removes the Door component and reveals
			// the sniper.
			RunUntil(() => Globals.missionEventKeys.DoesHave("m1door", 1f, "value"), 3f);
			Assert.Null(door.GetComponent<Door>());
			UnitManager sniper = Unit("HiddenSniper");
			Assert.False(sniper.thisUnitStats.hidden);
			Assert.Equal("unit", sniper.tag);
			Assert.True(sniper.GetComponentInChildren<SkinnedMeshRenderer>().enabled);
			Assert.True(sniper.transform.Find("Sensor").gameObject.activeSelf);
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<HUDNewContactIndicator>(), c => c.target == sniper.transform);
			// An event indicator marks a fixed point at (0, 4, 28).
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == "EventIndicator(Clone)" && t.position == new Vector3(0f, 4f, 28f));
			host.RunFor(1.2f);
			// After 1.2 s, the door has risen 3.5 from its closed height, compared to 3 decimal
			// places.
			Assert.Equal(closed + 3.5f, door.transform.position.y, 3);

			UnitManager thumper = Unit("Squad3");
			thumper.transform.position = InfantryMission.ExplosivePosition + new Vector3(0f, 0f, -4f);
			DragTo(thumper, InfantryMission.ExplosivePosition);
			// Working on the charge puts the unit in IdleWorking with its weapon holstered, and
			// starts the charge's cooldown icon.
			RunUntil(() => thumper.CurrentUnitOrder() == UnitOrderTypes.IdleWorking, 3f);
			Assert.False(thumper.IsWeaponActive());
			Assert.True(Find("Explosive").GetComponent<CooldownIconController>().cooldownActive);
			Objective secondary = Globals.currentMission.missionObjectives[2];
			// The optional objective is the third entry (index 2). Disarming the charge completes
			// it and removes the charge object.
			RunUntil(() => secondary.objectiveCompleted, 5f);
			Assert.Null(Find("Explosive"));
			// the charge is disarmed: the squad member stops working on it
			Assert.Equal(UnitOrderTypes.Idle, thumper.CurrentUnitOrder());
			Assert.Empty(errors);
		}

		[Fact]
		public void ReinforcementsComeWhenTheTimerRunsOutAndASoldierRegroupsWhenTheTurretFalls()
		{
			Boot();
			// After the 2 s boot, the countdown reads 00:00:58.
			Assert.Equal("00:00:58", Label("TimerLabel"));
			int enemies = UnityEngine.Object.FindObjectsOfType<UnitManager>().Count(u => u.thisUnitStats.unitOwner == UnitOwnerTypes.AI);
			// Jumping timeCounted to 59.5 and running 1 s lets the timer run out without waiting
			// for the full count. The m1reinforce key is then set and two AI units are added.
			Find("ReinforcementTimer").GetComponent<EventStateBroadcaster>().timeCounted = 59.5f;
			host.RunFor(1f);
			Assert.True(Globals.stateKeys.DoesHave("m1reinforce", 1f, "value"));
			Assert.Equal(enemies + 2, UnityEngine.Object.FindObjectsOfType<UnitManager>().Count(u => u.thisUnitStats.unitOwner == UnitOwnerTypes.AI));
			UnitManager newcomer = UnityEngine.Object.FindObjectsOfType<UnitManager>().First(u => u.name == "EnemySoldier(Clone)");
			// A reinforcement starts moving within 2 s.
			RunUntil(() => newcomer.CurrentUnitOrder() == UnitOrderTypes.Move, 2f);

			UnitManager soldier = Unit("EnemySoldier0");
			// The turret's death removes it, leaves its explosion and sets m1turretdown;
			// EnemySoldier0 then walks to within 0.5 of the RegroupPoint.
			Unit("EnemyTurret").SendMessage("ReceiveDamage", 1000);
			host.RunFor(0.5f);
			Assert.Null(Find("EnemyTurret"));
			Assert.True(UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name == "TurretExplosion(Clone)"));
			Assert.True(Globals.stateKeys.DoesHave("m1turretdown", 1f, "value"));
			RunUntil(() => Vector3.Distance(soldier.transform.position, Find("RegroupPoint").transform.position) < 0.5f, 6f);
			Assert.Empty(errors);
		}

		// ---- objectives and game over ----
		/// <summary>Takes out the commander (the first objective) and brings a squad member to the extraction point (the second).</summary>
		void CompletePrimaryObjectives(UnitManager runner)
		{
			Unit("EnemyCommander").SendMessage("ReceiveDamage", 1000);
			host.RunFor(0.2f);
			Assert.Equal("The commander is down. Get to the extraction point behind the bunker door.", Label("TutorialMessageLabel"));
			Click("TutorialMessageOkButton");
			host.RunFor(0.5f);
			// The runner starts 4 units short of the extraction point. Reaching it ends the
			// mission (gameOver).
			runner.transform.position = InfantryMission.ExtractionPosition + new Vector3(0f, 0f, -4f);
			DragTo(runner, InfantryMission.ExtractionPosition);
			RunUntil(() => LevelManager.gameOver, 3f);
		}

		[Fact]
		public void WithTwoFallenTheSquadIsRevivedForCEPAndTheMissionIsSettledSavedAndLeft()
		{
			Boot();
			// Two fallen squad members make the game ask to revive them for CEP once the mission
			// ends.
			Unit("Squad0").SendMessage("ReceiveDamage", 1000);
			Unit("Squad1").SendMessage("ReceiveDamage", 1000);
			host.RunFor(0.2f);
			Click("TutorialMessageOkButton");
			host.RunFor(0.5f);
			CompletePrimaryObjectives(Unit("Squad2"));
			Assert.True(Globals.currentMission.missionObjectives[0].objectiveCompleted);
			Assert.True(Globals.currentMission.missionObjectives[1].objectiveCompleted);
			host.RunFor(2f);
			Assert.Equal("Use CEP to revive your squad?", Label("Menu/DescriptionLabel"));
			// The revive costs 50 against the mission's 75 CEP, so accepting leaves the player 75
			// - 50 = 25.
			Assert.Equal(50, LevelManager.reviveCEPCostTotal);
			Assert.Equal(75, LevelManager.currentMissionCEP);
			Click("Menu/OkButton");
			Assert.Equal("Mission completed", Label("MissionOutcomeLabel"));
			Assert.Equal(25, Globals.myPlayerStats.playerCEP);
			Assert.True(Globals.myPlayerStats.playerMissionsCompleted[0]);
			Assert.True(Globals.myPlayerStats.playerMissionsUnlocked[1]);
			// The result is saved at once: the "player" key deserializes to the same 25 CEP.
			Assert.Equal(25, Storage.Deserialize<PlayerStats>(PlayerPrefs.GetString("player", string.Empty)).playerCEP);
			Assert.Equal(3, Find("EndMissionObjectivesGrid").transform.childCount);

			Click("EndMissionOkButton");
			Assert.Equal("Your squad members gained experience.", Label("EndMissionDescriptionLabel"));
			// The first OK adds a fourth row to the objectives grid, the experience line.
			Assert.Equal(4, Find("EndMissionObjectivesGrid").transform.childCount);
			Click("EndMissionOkButton");
			host.RunFor(0.5f);
			// The second OK returns to MainMenu after a short run.
			Assert.Equal("MainMenu", Application.loadedLevelName);
			Assert.Empty(errors);
		}

		[Fact]
		public void WhenTheWholeSquadFallsTheMissionFails()
		{
			Boot();
			// With all four squad members dead, the mission fails and time stays stopped.
			for (int i = 0; i < 4; i++) Unit("Squad" + i).SendMessage("ReceiveDamage", 1000);
			host.RunFor(0.2f);
			Click("TutorialMessageOkButton");
			host.RunFor(2f);
			Assert.True(LevelManager.gameOver);
			Assert.False(LevelManager.levelCompleted);
			Assert.Equal("Mission failed", Label("MissionOutcomeLabel"));
			Assert.False(Globals.myPlayerStats.playerMissionsCompleted[0]);
			Assert.Equal(0f, Time.timeScale);
			Assert.Empty(errors);
		}

		// ---- HUD ----
		[Fact]
		public void ThePauseMenuObjectivesPointsPortraitsAndUnitInfoShowWhatHappens()
		{
			Boot();
			// The pause button stops time and shows the options menu.
			Click("PauseButton");
			Assert.Equal(0f, Time.timeScale);
			Assert.True(HUDManager.optionsMenuShowing);
			Assert.Equal("First Contact", Label("MissionNameLabel"));
			Do("slide MusicVolumeSlider 0.3");
			// The 0.5 passed to GetFloat is used only when the "musicVolume" key is missing; the
			// slider has just written 0.3.
			Assert.Equal(0.3f, PlayerPrefs.GetFloat("musicVolume", 0.5f));
			Click("PauseOrdersModeCheckbox");
			// Pause-orders mode is on at boot (a tap pauses, as the tap test shows), so one click
			// turns it off.
			Assert.False(Globals.pauseOrdersMode);
			Click("ObjectivesButton");
			// Opening the objectives removes the options panel; the rows are listed in objective
			// order.
			Assert.Null(Find("OptionsPanel"));
			string[] rows = Find("ObjectivesGrid").GetComponentsInChildren<UILabel>().Where(l => l.name == "ObjectiveDescription").Select(l => l.text).ToArray();
			Assert.Equal(new[] { "Take out the enemy commander.", "Reach the extraction point behind the bunker door.", "OPTIONAL - Disarm the explosive charge." }, rows);
			Click("MissionObjectivesOkButton");
			// Confirming the objectives resumes time and closes the box.
			Assert.Equal(1f, Time.timeScale);
			Assert.Null(Find("MissionObjectivesBox"));

			Unit("EnemySoldier0").SendMessage("ReceiveDamage", 1000);
			// A kill adds its points to the label at once, with no time run.
			Assert.Equal("0 + 25", Label("PointsVarLabel"));
			UnitManager crater = Unit("Squad0");
			crater.SendMessage("ReceiveDamage", 10);
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<HUDDamageIndicator>(), d => d.target == crater.transform && d.damageLabel.text == "10");
			host.RunFor(0.1f);
			// 10 damage on Crater's 40 leaves 30, and 30 / 40 = 0.75 on both the portrait bar and
			// the HUD bar after a short run.
			Assert.Equal(0.75f, Portrait(crater).transform.Find("HealthBar").GetComponent<UISlider>().sliderValue);
			Assert.Equal(0.75f, UnitHud(crater).healthBarSlider.sliderValue);

			UnitManager mash = Unit("Squad1");
			Do("hold " + Screen(mash.transform.position));
			// Button5 of a unit's hold menu opens its stats panel.
			Assert.Equal("Stats", Menu()["Button5"]);
			Click("ContextMenu/Button5");
			Assert.Equal("Mash", Label("SelectionInfoPanel(Clone)/UnitNameLabel"));
			// Mash is unhurt, so health reads 30 / 30.
			Assert.Equal("30 / 30", Label("SelectionInfoPanel(Clone)/HealthLabel"));
			Assert.Equal("3", Label("SelectionInfoPanel(Clone)/RangedLabel"));
			Click("SelectionInfoCloseButton");
			host.RunFor(0.1f);
			// The closed panel is gone after 0.1 s.
			Assert.Null(Find("SelectionInfoPanel(Clone)"));
			Assert.Empty(errors);
		}

		/// <summary>In a skirmish a fallen enemy on screen keeps its (empty) health bar.</summary>
		[Fact]
		public void AFallenSkirmishEnemyKeepsItsHealthBar()
		{
			UnityEngine.Random.seed = 7;
			host.Boot("Skirmish01");
			host.RunFor(1f);
			// The first enemy of the skirmish's current list is the one killed.
			UnitManager enemy = UnityEngine.Object.FindObjectOfType<SkirmishManager>().currentEnemies[0];
			HUDUnit hud = UnitHud(enemy);
			enemy.SendMessage("ReceiveDamage", 1000);
			host.RunFor(0.1f);
			// The bar drops to 0, but its foreground and frame stay enabled.
			Assert.Equal(0f, hud.healthBarSlider.sliderValue);
			Assert.True(hud.healthBarForeground.enabled && hud.healthBarFrame.enabled);
			Assert.Empty(errors);
		}

		// ---- camera ----
		[Fact]
		public void TheIntroPathPlaysThenTheCameraPansZoomsAndTurnsWithinItsLimits()
		{
			UnityEngine.Random.seed = 7;
			host.Boot("Mission01");
			host.RunFor(0.5f);
			// Half a second in, the intro camera path is still running, and a tap on a unit does
			// not select it.
			Assert.True(CameraControlManager.cameraAnimationActive);
			UnitManager crater = Unit("Squad0");
			TapUnit(crater);
			Assert.False(crater.unitSelected);
			host.RunFor(1.5f);
			Assert.False(CameraControlManager.cameraAnimationActive);
			Transform camera = Camera.main.transform;
			// After the intro, the camera sits exactly at the rig position plus its local offset.
			Assert.Equal(InfantryMission.CameraRigPosition + InfantryMission.CameraLocalPosition, camera.position);

			float height = camera.position.y;
			// Pinching out lowers the camera; rotating turns the CameraOffset rig about y;
			// dragging pans the rig.
			Do("pinch 300");
			Assert.True(camera.position.y < height);
			Transform rig = Find("CameraOffset").transform;
			Do("rotate 40");
			Assert.NotEqual(0f, rig.eulerAngles.y);
			Vector3 before = rig.position;
			Do("drag 200 700 900 100");
			host.RunFor(1f);
			Assert.NotEqual(before, rig.position);
			// Eight long drags push the rig against its limit, so both x and z stay within ±40 and
			// at least one of them sits on ±40.
			for (int i = 0; i < 8; i++) Do("drag 100 700 1200 100");
			host.RunFor(1f);
			Assert.True(Mathf.Abs(rig.position.x) <= 40f && Mathf.Abs(rig.position.z) <= 40f);
			Assert.True(Mathf.Abs(rig.position.x) == 40f || Mathf.Abs(rig.position.z) == 40f);
			Assert.Empty(errors);
		}

		// ---- support ----
		[Fact]
		public void RoachCallsInALightAirstrikeFromTheSupportMenu()
		{
			host.Boot("MainMenu");
			host.RunFor(0.5f);
			// Item 17 goes in Roach's second slot, and 3 uses of it are counted once the level has
			// loaded.
			Globals.myPlayerStats.playerCharacters[2].unitItems = new[] { ItemModels.APGGrenade, (ItemModels)17 };
			Application.LoadLevel("Mission01");
			host.RunFor(2f);
			Assert.Equal("Mission01", Application.loadedLevelName);
			UnitManager roach = Unit("Squad2");
			ItemStats support = roach.equippedItems[1].GetComponent<ItemStats>();
			Assert.Equal(3, support.itemQuantity);

			TapUnit(roach);
			Vector3 target = new Vector3(0f, 0f, 12f);
			Tap(target);
			Assert.Equal("17", Menu()["Button4"]);
			Click("ContextMenu/Button4");
			// The order on Button4 opens a sub-menu of three support kinds, listed in this order.
			RunUntil(() => HUDSubContextMenu.subContextMenuShowing, 3f);
			Assert.Equal(new[] { "LightAirstrike", "HeavyAirstrike", "BloodhoundSupportDrop" }, Find("SubContextMenu").GetComponentsInChildren<UISprite>().Select(sprite => sprite.spriteName).ToArray());
			Click("SubContextMenu/Button0");
			// Calling the light airstrike uses the level's one light airstrike (1 becomes 0, label
			// included) and one use of the item (3 becomes 2).
			Assert.Equal(0, LevelManager.supportTypeQuantities[0]);
			Assert.Equal("0", Label("LightAirVarLabel"));
			Assert.Equal(2, support.itemQuantity);
			GameObject strike = Find("Airstrike(Clone)");
			// The strike appears within 1.5 of the tapped point, and a frag explosion follows
			// within 7 s.
			Assert.True(Vector3.Distance(strike.transform.position, target) < 1.5f);
			RunUntil(() => UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name == "FragGrenadeExplosion(Clone)"), 7f);
			Assert.Equal(UnitOrderTypes.Idle, roach.CurrentUnitOrder());
			Assert.Empty(errors);
		}

		// ---- loot and pools ----
		[Fact]
		public void AFallenEnemyDropsPooledLootThatASquadMemberPicksUpAndEachDropRollsItsLoot()
		{
			Boot();
			// No loot exists before the first kill.
			Assert.Null(UnityEngine.Object.FindObjectOfType<LootDrop>());
			UnitManager enemy = Unit("EnemySoldier0");
			Vector3 fallen = enemy.transform.position;
			enemy.SendMessage("ReceiveDamage", 1000);
			LootDrop drop = UnityEngine.Object.FindObjectOfType<LootDrop>();
			// The drop appears at once, exactly where the enemy fell.
			Assert.Equal(fallen, drop.transform.position);

			UnitManager crater = Unit("Squad0");
			// Crater starts 3 units from the drop and walks onto it. Pickup deactivates the drop
			// and shows what was found.
			crater.transform.position = fallen + new Vector3(0f, 0f, -3f);
			DragTo(crater, fallen);
			RunUntil(() => !drop.gameObject.activeSelf, 3f);
			string found = Label("InfoMessageLabel");
			Assert.Contains(found, new[] { "Frag grenade", "Light airstrike", "Bio-Human" });
			Assert.Equal("Supplies found", Label("InfoMessageTitleLabel"));

			// the pool hands the same drop out again; each time it rolls its loot afresh
			var kinds = new HashSet<string> { found };
			for (int i = 0; i < 8; i++)
			{
				// 1 + i % 3 cycles through Squad1, Squad2 and Squad3; for example, i = 3 gives
				// Squad1 again.
				UnitManager squadMember = Unit("Squad" + (1 + i % 3));
				Messenger<Vector3>.Broadcast("level_spawn_loot", squadMember.transform.position);
				// Spawning at a squad member's feet reactivates the same pooled drop, which that
				// member picks up within 0.1 s.
				Assert.True(drop.gameObject.activeSelf);
				host.RunFor(0.1f);
				Assert.False(drop.gameObject.activeSelf);
				kinds.Add(Label("InfoMessageLabel"));
			}
			// With seed 7, the nine rolls must give more than one kind of loot.
			Assert.True(kinds.Count > 1);
			Assert.Empty(errors);
		}

		// ---- the rules the jobs rest on ----
		[Fact]
		public void AShotHitsOnlyWhenTheRollReachesTheToHitValueAndAHitTakesTheWeaponsDamage()
		{
			Boot();
			UnitManager crater = Unit("Squad0");
			UnitManager enemy = Unit("EnemySoldier0");
			enemy.thisUnitStats.attackRanged = -100;
			// Crater's attack is set to 20 below what cancels attackToHit, so no roll reaches the
			// to-hit value. Four shots spent (the clip down by 4), plus another second, leave the
			// enemy at full health.
			crater.thisUnitStats.attackRanged = -Globals.attackToHit - 20;
			DragTo(crater, enemy.transform.position + Vector3.up);
			RunUntil(() => crater.currentWeaponStats.remainingShotsInClip <= crater.currentWeaponStats.clipSize - 4f, 8f);
			host.RunFor(1f);
			Assert.Equal(enemy.thisUnitStats.MaxHitPoints, enemy.thisUnitStats.HitPoints);

			// At 20 above attackToHit, shots hit.
			crater.thisUnitStats.attackRanged = Globals.attackToHit + 20;
			RunUntil(() => enemy.thisUnitStats.HitPoints < enemy.thisUnitStats.MaxHitPoints, 4f);
			// The damage taken is a whole multiple of the weapon's damage, and it all shows up in
			// Crater's ranged damage total.
			Assert.Equal(0, (enemy.thisUnitStats.MaxHitPoints - enemy.thisUnitStats.HitPoints) % crater.currentWeaponStats.damage);
			Assert.Equal(enemy.thisUnitStats.MaxHitPoints - enemy.thisUnitStats.HitPoints, crater.thisUnitStats.damageCausedRanged);
			Assert.Empty(errors);
		}

		[Fact]
		public void CoverDoesNotHalveMeleeDamageAndArmorTakesItsShare()
		{
			Boot();
			UnitManager thumper = TakeCover(Unit("Squad3"));
			int hp = thumper.thisUnitStats.HitPoints;
			// In cover, melee damage is taken in full: 4 costs 4, while ranged damage is halved.
			thumper.SendMessage("ReceiveMeleeDamage", 4);
			Assert.Equal(hp - 4, thumper.thisUnitStats.HitPoints);

			UnitManager mash = Unit("Squad1");
			mash.thisUnitStats.armorDamageReduction = 0.2f;
			// Armor of 0.2 on 10 damage costs 10 × (1 − 0.2) = 8 hit points.
			mash.SendMessage("ReceiveDamage", 10);
			Assert.Equal(mash.thisUnitStats.MaxHitPoints - 8, mash.thisUnitStats.HitPoints);
			Assert.Empty(errors);
		}

		/// <summary>Disarming the charge holsters the weapon; going idle afterwards draws it and says so.</summary>
		[Fact]
		public void AfterDisarmingTheChargeTheWeaponIsDrawnAgain()
		{
			Boot();
			UnitManager thumper = Unit("Squad3");
			thumper.transform.position = InfantryMission.ExplosivePosition + new Vector3(0f, 0f, -4f);
			DragTo(thumper, InfantryMission.ExplosivePosition);
			RunUntil(() => thumper.CurrentUnitOrder() == UnitOrderTypes.IdleWorking, 3f);
			// Disarming leads to IdleWorking and then back to Idle, at which point the weapon mesh
			// and the weapon are active again.
			RunUntil(() => thumper.CurrentUnitOrder() == UnitOrderTypes.Idle, 5f);
			Assert.True(thumper.currentWeapon.GetComponentInChildren<MeshRenderer>().enabled);
			Assert.True(thumper.IsWeaponActive());
			Assert.Empty(errors);
		}

		/// <summary>The whole squad in a rover made a troop carrier; Move All from a carried member's portrait: nobody can walk, the order ends cleanly.</summary>
		[Fact]
		public void MoveAllWithTheWholeSquadCarriedEndsTheOrder()
		{
			Boot();
			UnitManager vehicle = Unit("Vehicle");
			// With capacity 4, all four members can board. Each one is dragged aboard and
			// confirmed as Carried before the next.
			vehicle.GetComponent<CarryingCapacity>().capacity = 4;
			UnitManager[] squad = { Unit("Squad3"), Unit("Squad0"), Unit("Squad1"), Unit("Squad2") };
			foreach (UnitManager member in squad)
			{
				DragTo(member, vehicle.transform.position + Vector3.up);
				RunUntil(() => member.CurrentUnitOrder() == UnitOrderTypes.Carried, 8f);
			}
			// Selects the first portrait and orders from a ground tap while every member is
			// carried.
			Do("click Grid/0");
			Do("tap " + Screen(new Vector3(-12f, 0f, -8f)));
			Do("click ContextMenu/Button6");
			Assert.Empty(errors);
			// The order ends cleanly: time resumes and the portrait selection is cleared.
			Assert.Equal(1f, Time.timeScale);
			Assert.False(UnitControlManager.portraitsSelected);
		}

		/// <summary>A mission turns the manned rover to the enemy side: it gets an enemy AI that senses a squad member on the move and attacks it.</summary>
		[Fact]
		public void AVehicleTurnedToTheEnemyGetsAnEnemyAI()
		{
			Boot();
			UnitManager thumper = Unit("Squad3"), vehicle = Unit("Vehicle");
			DragTo(thumper, vehicle.transform.position + Vector3.up);
			RunUntil(() => thumper.CurrentUnitOrder() == UnitOrderTypes.Carried, 6f);
			foreach (UnitManager enemy in UnityEngine.Object.FindObjectsOfType<UnitManager>())
				if (enemy.thisUnitStats.unitOwner == UnitOwnerTypes.AI) enemy.transform.position += new Vector3(1000f, 0f, 0f);		// no ally to tell it of the squad
			// The ChangeOwner message hands the vehicle to the AI side. After a short run, it has
			// an AI handler that is not a PlayerAIHandler, whose ally is the AI owner aspect.
			vehicle.SendMessage("ChangeOwner", UnitOwnerTypes.AI);
			host.RunFor(0.2f);
			AIHandler ai = vehicle.GetComponent<AIHandler>();
			Assert.True(ai != null && !(ai is PlayerAIHandler));
			Assert.Equal(Globals.aiOwnerAspect, ai.ally);
			UnitManager crater = Unit("Squad0");
			// Crater moves 6 forward in the open, and the vehicle picks it as its ranged target.
			DragTo(crater, crater.transform.position + new Vector3(0f, 0f, 6f));
			RunUntil(() => vehicle.CurrentUnitOrder() == UnitOrderTypes.AttackRanged, 4f);
			Assert.Same(crater.transform, vehicle.CurrentUnitTarget());
			Assert.Empty(errors);
		}

		/// <summary>An enemy whose first sensed foe is in melee with another unit still reports the next foe, on the move.</summary>
		[Fact]
		public void AnEnemySkipsOnlyTheFoeBusyInMeleeWithAnother()
		{
			Boot();
			UnitManager crater = Unit("Squad0"), mash = Unit("Squad1"), guard = Unit("EnemySoldier1"), other = Unit("EnemySoldier0");
			// All other AI units are moved 1000 away, so only the guard and EnemySoldier0 are near
			// the squad.
			foreach (UnitManager enemy in UnityEngine.Object.FindObjectsOfType<UnitManager>())
				if (enemy.thisUnitStats.unitOwner == UnitOwnerTypes.AI && enemy != guard && enemy != other) enemy.transform.position += new Vector3(1000f, 0f, 0f);
			// EnemySoldier0 is 30 from the guard, Crater is 8 away and Mash is 10 away. Crater is
			// then sent into melee with EnemySoldier0, while Mash moves 6.
			other.transform.position = guard.transform.position + new Vector3(30f, 0f, 0f);
			crater.transform.position = guard.transform.position + new Vector3(8f, 0f, 0f);
			mash.transform.position = guard.transform.position + new Vector3(0f, 0f, -10f);
			crater.OrderMeleeAttack(other.transform);
			DragTo(mash, mash.transform.position + new Vector3(6f, 0f, 0f));
			// The guard must still target Mash, the foe that is not busy in melee.
			RunUntil(() => guard.CurrentUnitTarget() == mash.transform, 3f);
			Assert.Empty(errors);
		}

		/// <summary>An incapacitating strike takes the unit down whatever its armor or shield.</summary>
		[Fact]
		public void IncapacitationBringsDownAnArmoredShieldedUnit()
		{
			Boot();
			UnitManager thumper = Unit("Squad3");
			UnitManager other = Unit("EnemySoldier1");
			// The target has 0.2 armor and 10 shield points.
			other.thisUnitStats.armorDamageReduction = 0.2f;
			other.thisUnitStats.currentShieldHP = 10;
			thumper.transform.position = other.transform.position + new Vector3(0f, 0f, 3f);
			TapUnit(thumper);
			TapUnit(other);
			Click("ContextMenu/Button5");
			RunUntil(() => other.thisUnitStats.incapacitated, 6f);
			host.RunFor(0.2f);
			// Incapacitation still takes it down.
			Assert.False(other.NotDeadYet());
			Assert.Empty(errors);
		}

		/// <summary>A shotgun hit at the edge of its range (the longest band) does less than one in the middle band (8 - 4).</summary>
		[Fact]
		public void AShotgunHitsWeakestAtTheEdgeOfItsRange()
		{
			UnityEngine.Random.seed = 7;
			host.Boot("MainMenu");
			host.RunFor(0.5f);
			// The shotgun becomes Crater's only weapon, with a range of 10.
			Globals.myPlayerStats.playerCharacters[0].unitWeapons = new[] { WeaponModels.RT41_Shotgun };
			Application.LoadLevel("Mission01");
			host.RunFor(2f);
			UnitManager crater = Unit("Squad0");
			UnitManager enemy = Unit("EnemySoldier0");
			Assert.Equal(10f, crater.currentWeaponStats.range);
			enemy.thisUnitStats.attackRanged = -100;
			enemy.thisUnitStats.canMove = false;
			crater.thisUnitStats.attackRanged = Globals.attackToHit + 20;
			// Crater stands at z = -4 and the enemy at z = 6, 10 apart, which is exactly the
			// range. The enemy can't move or hit back, and Crater always hits.
			crater.transform.position = new Vector3(0f, 0f, -4f);
			enemy.transform.position = new Vector3(0f, 0f, 6f);
			DragTo(crater, enemy.transform.position + Vector3.up);
			RunUntil(() => enemy.thisUnitStats.HitPoints < enemy.thisUnitStats.MaxHitPoints, 6f);
			// A hit at the edge of the range costs 2 hit points.
			Assert.Equal(2, enemy.thisUnitStats.MaxHitPoints - enemy.thisUnitStats.HitPoints);
			Assert.Empty(errors);
		}

		/// <summary>A squad member who swaps weapons just after pulling the trigger and is sent at the enemy again fires on: the shot under way and the next each show a tracer.</summary>
		[Fact]
		public void SwappingWeaponsMidShotAndAttackingAgainKeepsFiring()
		{
			Boot();
			UnitManager roach = Unit("Squad2");
			UnitManager enemy = Unit("EnemySoldier0");
			enemy.thisUnitStats.attackRanged = -100;
			System.Action attack = () => DragTo(roach, enemy.transform.position + Vector3.up);
			attack();
			// Steps one frame at a time, at most 600 frames, until Roach is Firing; one frame more
			// means the trigger has been pulled.
			for (int frame = 0; frame < 600 && roach.CurrentUnitActionState() != UnitActionStates.Firing; frame++) host.RunFor(Engine.FrameStep);
			host.RunFor(Engine.FrameStep);		// the trigger is pulled: the shot leaves half a second later
			Do("hold " + Screen(roach.transform.position));
			// Swaps weapons in the middle of the shot; the sniper rifle is current at once.
			Do("click ContextMenu/Button1");
			Assert.Equal(WeaponModels.PL12_Sniper, roach.currentWeaponStats.weaponModel);
			int shots = 0;
			// Counts tracer broadcasts whose owner belongs to Roach. The cast gives the lambda the
			// Callback<TracerPackage> delegate type that AddListener takes.
			Messenger<TracerPackage>.AddListener("particle_tracer_spawn", (Callback<TracerPackage>)(p => { if (p.ownerTransform.root == roach.transform) shots++; }));
			attack();
			host.RunFor(3f);
			// Within 3 s of the new attack, at least two tracers are counted: the shot already
			// under way and the next one.
			Assert.True(shots >= 2, shots + " shots");
			Assert.Empty(errors);
		}
	}
}
