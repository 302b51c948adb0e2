/*
 * Adds an automatic and a single-shot WeaponStats, runs one engine step, and checks that the step
 * gives each gun the damage delay of its firing rate and fills the clip to clipSize, read back as
 * a float.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class UnitAndWeaponStatsTests : EngineTest
	{

		[Fact]
		public void DamageDelayFollowsTheFiringRateAndTheClipStartsFull()
		{
			WeaponStats gun = new GameObject("GPMG").AddComponent<WeaponStats>();
			gun.firingRate = WeaponFiringRateCategories.Automatic;
			gun.clipSize = 50;
			WeaponStats sniper = new GameObject("PL12").AddComponent<WeaponStats>();
			sniper.firingRate = WeaponFiringRateCategories.SingleShot;

			Engine.Step();

			Assert.Equal(0.8f, gun.damageDelay);
			Assert.Equal(0.25f, sniper.damageDelay);
			Assert.Equal(50f, gun.remainingShotsInClip);
		}
	}
}
