using System.Globalization;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Jobs 28, 29 and 36 in Mission01: weapons drawn again after work, a side switch, and group orders for units that cannot move.</summary>
	public class UnitOrdersTests : EngineTest
	{
		readonly GameHost host = new GameHost();

		static UnitManager Unit(string name) { return GameObject.Find(name).GetComponent<UnitManager>(); }

		static string Screen(Vector3 world, float dy = 0f)
		{
			Vector3 s = Camera.main.WorldToScreenPoint(world);
			return s.x.ToString("0.#", CultureInfo.InvariantCulture) + " " + (s.y + dy).ToString("0.#", CultureInfo.InvariantCulture);
		}

		void Do(string command) { Assert.Equal("", host.Execute(command)); }

		/// <summary>Boots the mission past its intro flight.</summary>
		void Boot() { host.Boot("Mission01"); host.RunFor(2f); }

		/// <summary>A drag from the unit to a point (the game lifts a drag's end 40 pixels).</summary>
		void DragTo(UnitManager unit, Vector3 world) { Do("drag " + Screen(unit.transform.position + Vector3.up) + " " + Screen(world, -40f)); }

		void RunUntil(System.Func<bool> done, float seconds)
		{
			for (float t = 0f; t < seconds && !done(); t += 0.25f) host.RunFor(0.25f);
			Assert.True(done(), "not reached in " + seconds + " s");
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
			vehicle.GetComponent<CarryingCapacity>().capacity = 4;
			UnitManager[] squad = { Unit("Squad3"), Unit("Squad0"), Unit("Squad1"), Unit("Squad2") };
			foreach (UnitManager member in squad)
			{
				DragTo(member, vehicle.transform.position + Vector3.up);
				RunUntil(() => member.CurrentUnitOrder() == UnitOrderTypes.Carried, 8f);
			}
			Do("click Grid/0");
			Do("tap " + Screen(new Vector3(-12f, 0f, -8f)));
			Do("click ContextMenu/Button6");
			Assert.Empty(errors);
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
			foreach (UnitManager enemy in Object.FindObjectsOfType<UnitManager>())
				if (enemy.thisUnitStats.unitOwner == UnitOwnerTypes.AI) enemy.transform.position += new Vector3(1000f, 0f, 0f);		// no ally to tell it of the squad
			vehicle.SendMessage("ChangeOwner", UnitOwnerTypes.AI);
			host.RunFor(0.2f);
			AIHandler ai = vehicle.GetComponent<AIHandler>();
			Assert.True(ai != null && !(ai is PlayerAIHandler));
			Assert.Equal(Globals.aiOwnerAspect, ai.ally);
			UnitManager crater = Unit("Squad0");
			DragTo(crater, crater.transform.position + new Vector3(0f, 0f, 6f));
			RunUntil(() => vehicle.CurrentUnitOrder() == UnitOrderTypes.AttackRanged, 4f);
			Assert.Same(crater.transform, vehicle.CurrentUnitTarget());
			Assert.Empty(errors);
		}
	}
}
