using System.Globalization;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Issue 18: how weapons, incapacitation, tracers and the fighters' floating models behave in play.</summary>
	public class WeaponRulesTests : EngineTest
	{
		readonly GameHost host = new GameHost();

		static UnitManager Unit(string name) { return GameObject.Find(name).GetComponent<UnitManager>(); }

		static string Screen(Vector3 world, float dy = 0f)
		{
			Vector3 s = Camera.main.WorldToScreenPoint(world);
			return s.x.ToString("0.#", CultureInfo.InvariantCulture) + " " + (s.y + dy).ToString("0.#", CultureInfo.InvariantCulture);
		}

		void Do(string command) { Assert.Equal("", host.Execute(command)); }

		void RunUntil(System.Func<bool> done, float seconds)
		{
			for (float t = 0f; t < seconds && !done(); t += 0.25f) host.RunFor(0.25f);
			Assert.True(done(), "not reached in " + seconds + " s");
		}

		/// <summary>Find 31: an incapacitating strike takes the unit down whatever its armor or shield.</summary>
		[Fact]
		public void IncapacitationBringsDownAnArmoredShieldedUnit()
		{
			UnityEngine.Random.seed = 7;
			host.Boot("Mission01");
			host.RunFor(2f);
			UnitManager thumper = Unit("Squad3");
			UnitManager other = Unit("EnemySoldier1");
			other.thisUnitStats.armorDamageReduction = 0.2f;
			other.thisUnitStats.currentShieldHP = 10;
			thumper.transform.position = other.transform.position + new Vector3(0f, 0f, 3f);
			Do("tap " + Screen(thumper.transform.position + Vector3.up));
			Do("tap " + Screen(other.transform.position + Vector3.up));
			Do("click ContextMenu/Button5");
			RunUntil(() => other.thisUnitStats.incapacitated, 6f);
			host.RunFor(0.2f);
			Assert.False(other.NotDeadYet());
			Assert.Empty(errors);
		}

		/// <summary>Find 37: a shotgun hit at the edge of its range (the longest band) does less than one in the middle band (8 - 4).</summary>
		[Fact]
		public void AShotgunHitsWeakestAtTheEdgeOfItsRange()
		{
			UnityEngine.Random.seed = 7;
			host.Boot("MainMenu");
			host.RunFor(0.5f);
			Globals.myPlayerStats.playerCharacters[0].unitWeapons = new[] { WeaponModels.RT41_Shotgun };
			Application.LoadLevel("Mission01");
			host.RunFor(2f);
			UnitManager crater = Unit("Squad0");
			UnitManager enemy = Unit("EnemySoldier0");
			Assert.Equal(10f, crater.currentWeaponStats.range);
			enemy.thisUnitStats.attackRanged = -100;
			enemy.thisUnitStats.canMove = false;
			crater.thisUnitStats.attackRanged = Globals.attackToHit + 20;
			crater.transform.position = new Vector3(0f, 0f, -4f);
			enemy.transform.position = new Vector3(0f, 0f, 6f);
			Do("drag " + Screen(crater.transform.position + Vector3.up) + " " + Screen(enemy.transform.position + Vector3.up, -40f));
			RunUntil(() => enemy.thisUnitStats.HitPoints < enemy.thisUnitStats.MaxHitPoints, 6f);
			Assert.Equal(2, enemy.thisUnitStats.MaxHitPoints - enemy.thisUnitStats.HitPoints);
			Assert.Empty(errors);
		}

		/// <summary>Find 38: a fighter's model floats behind the hull's turns.</summary>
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

		/// <summary>A squad member who swaps weapons just after pulling the trigger and is sent at the enemy again fires on: the shot under way and the next each show a tracer.</summary>
		[Fact]
		public void SwappingWeaponsMidShotAndAttackingAgainKeepsFiring()
		{
			UnityEngine.Random.seed = 7;
			host.Boot("Mission01");
			host.RunFor(2f);
			UnitManager roach = Unit("Squad2");
			UnitManager enemy = Unit("EnemySoldier0");
			enemy.thisUnitStats.attackRanged = -100;
			System.Action attack = () => Do("drag " + Screen(roach.transform.position + Vector3.up) + " " + Screen(enemy.transform.position + Vector3.up, -40f));
			attack();
			for (int frame = 0; frame < 600 && roach.CurrentUnitActionState() != UnitActionStates.Firing; frame++) host.RunFor(Engine.FrameStep);
			host.RunFor(Engine.FrameStep);		// the trigger is pulled: the shot leaves half a second later
			Do("hold " + Screen(roach.transform.position));
			Do("click ContextMenu/Button1");
			Assert.Equal(WeaponModels.PL12_Sniper, roach.currentWeaponStats.weaponModel);
			int shots = 0;
			Messenger<TracerPackage>.AddListener("particle_tracer_spawn", (Callback<TracerPackage>)(p => { if (p.ownerTransform.root == roach.transform) shots++; }));
			attack();
			host.RunFor(3f);
			Assert.True(shots >= 2, shots + " shots");
			Assert.Empty(errors);
		}
	}
}
