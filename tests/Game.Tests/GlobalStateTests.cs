/*
 * Checks the game's global state object as it comes up from the Globals prefab: the first start,
 * reloading saved stats, the single-instance rule, the reset message, saved settings and the cloud
 * save paths. Each test builds the prefab through StartGlobals and then drives it with Messenger
 * broadcasts, reading the results from Globals' static fields and from PlayerPrefs. The saved
 * player survives Restart, since the second start reads back the CEP written before it. The cloud
 * tests poll with RunUntil because the cloud work finishes over several steps and in real time.
 */
using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The Globals prefab as MainMenuManager and LevelManager instantiate it.</summary>
	public class GlobalStateTests : EngineTest
	{
		/// <summary>
		/// Instantiates the engine-built prefab and runs one engine step, so the start-up work that
		/// fills Globals' static fields has happened before any assert reads them.
		/// </summary>
		static GameObject StartGlobals()
		{
			var globals = (GameObject)UnityEngine.Object.Instantiate(Engine.BuildAsset(Prefabs.Globals));
			Engine.Step();
			return globals;
		}

		/// <summary>
		/// Polls at most 300 times, stepping the engine once and sleeping 5 ms each round, so real
		/// time passes between checks as well as engine steps. If the condition still fails after
		/// that, the final assert fails the test.
		/// </summary>
		static void RunUntil(Func<bool> done)
		{
			for (int i = 0; i < 300 && !done(); i++) { Engine.Step(); System.Threading.Thread.Sleep(5); }
			Assert.True(done());
		}

		[Fact]
		public void AFirstStartCreatesAndSavesTheSquadAndTheNextStartLoadsIt()
		{
			StartGlobals();
			// On a first start with no saved player, four characters are created in this order and
			// 17 mission flags are set, with the first and the last of them unlocked.
			Assert.Equal(new[] { "Crater", "Mash", "Roach", "Thumper" }, Globals.myPlayerStats.playerCharacters.Select(c => c.unitName));
			Assert.Equal(17, Globals.myPlayerStats.playerMissionsUnlocked.Count);
			Assert.True(Globals.myPlayerStats.playerMissionsUnlocked[0] && Globals.myPlayerStats.playerMissionsUnlocked[16]);
			// The weapon table is keyed by model, and each entry's WeaponStats reports that same
			// model, so the key and the prefab agree.
			Assert.Equal(WeaponModels.FG45_Rifle, Globals.weaponModels[WeaponModels.FG45_Rifle].GetComponent<WeaponStats>().weaponModel);
			Assert.Equal(14, Globals.layerCover);
			Assert.True(PlayerPrefs.HasKey("player"));

			// The CEP is changed after start and then saved by message. The second start must load
			// it from the "player" key instead of building a new squad, which is why the squad
			// count is still 4.
			Globals.myPlayerStats.playerCEP = 321;
			Messenger.Broadcast("globals_save_player");
			Restart();
			StartGlobals();
			Assert.Equal(321, Globals.myPlayerStats.playerCEP);
			Assert.Equal(4, Globals.myPlayerStats.playerCharacters.Count);
		}

		[Fact]
		public void ASecondGlobalsIsNotSetUpAgainAndResetMakesANewPlayer()
		{
			StartGlobals();
			Globals.myPlayerStats.playerCEP = 900;
			// No engine step follows, so by the time Instantiate returns, the duplicate is already
			// gone or idle. The first instance keeps its CEP of 900.
			UnityEngine.Object.Instantiate(Engine.BuildAsset(Prefabs.Globals));
			Assert.Equal(900, Globals.myPlayerStats.playerCEP);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<Globals>());

			// The reset message replaces the stats at once, with no step: CEP drops to 0 and
			// firstGame is set again.
			Messenger.Broadcast("globals_create_new_player");
			Assert.Equal(0, Globals.myPlayerStats.playerCEP);
			Assert.True(Globals.myPlayerStats.firstGame);
		}

		[Fact]
		public void SavedControlsAreReadAndQualityChangesAreSaved()
		{
			// The control type is stored before the prefab starts, so it is read during start-up.
			PlayerPrefs.SetInt("controls", (int)ControlTypes.KeyboardMouse);
			StartGlobals();
			Assert.Equal(ControlTypes.KeyboardMouse, Globals.currentControlType);

			// The quality level (4) is written under the "quality" key as soon as the broadcast
			// returns.
			Messenger<int, bool>.Broadcast("globals_set_quality", 4, true);
			Assert.Equal(4, PlayerPrefs.GetInt("quality"));
		}

		[Fact]
		public void ASignedInPlayersSaveCreatesTheCloudRowAndUpdatesIt()
		{
			// The number before the comma is what ends up as playerID. The finally block clears
			// the variable so later tests see no signed-in user.
			Environment.SetEnvironmentVariable("GAME_SIGNED_IN_USER", "1001,Ace");
			try
			{
				// Cloud work is switched on, and an empty MainMenu scene is loaded, before Globals
				// starts.
				ParseStatus.Instance.parseAvailable = true;
				Engine.RegisterScene("MainMenu", () => { });
				Engine.LoadNow("MainMenu");
				StartGlobals();
				// Waits until the player's cloud row exists and has been saved, that is, until it
				// has an ObjectId.
				RunUntil(() => ParseStatus.Instance.playerSaveParseObject != null && ParseStatus.Instance.playerSaveParseObject.ObjectId != null);
				Assert.Equal("1001", PlayerPrefs.GetString("playerID", string.Empty));

				Globals.myPlayerStats.playerCEP = 77;
				Globals.myPlayerStats.totalCEPEarnedAndBought = 77;
				Messenger.Broadcast("globals_save_player");
				// Each poll queries the row by playerID and blocks on the result. The check passes
				// once the saved row's cepTotalEarned reads 77.
				RunUntil(() => Parse.ParseObject.GetQuery("PlayerSavePlay").WhereEqualTo("playerID", "1001").FirstAsync().GetAwaiter().GetResult().Get<int>("cepTotalEarned") == 77);
			}
			finally { Environment.SetEnvironmentVariable("GAME_SIGNED_IN_USER", null); }
		}

		[Fact]
		public void ACloudSaveWithMoreProgressIsAdoptedOverAnEmptyLocalGameAndOfferedOverAPlayedOne()
		{
			// A cloud row with far more progress than a fresh game is saved before any Globals
			// exists.
			var cloud = new PlayerStats { playerCEP = 5000, totalCEPEarnedAndBought = 9000 };
			var row = new Parse.ParseObject("PlayerSavePlay");
			row["playerID"] = "2002";
			row["playerStats"] = Storage.SerializeToString(cloud);
			row.SaveAsync().GetAwaiter().GetResult();
			Environment.SetEnvironmentVariable("GAME_SIGNED_IN_USER", "2002,Bee");
			try
			{
				ParseStatus.Instance.parseAvailable = true;
				Engine.RegisterScene("MainMenu", () => { });
				Engine.LoadNow("MainMenu");
				StartGlobals();
				RunUntil(() => Globals.myPlayerStats.playerCEP == 5000);

				// Second pass: the local game now has some campaign progress (10), so the cloud
				// stats are offered rather than adopted.
				Restart();
				var offered = new System.Collections.Generic.List<string>();
				PlayerPrefs.SetString("playerID", "2002");
				ParseStatus.Instance.parseAvailable = true;
				Globals.myPlayerStats = new PlayerStats { playerCEP = 10, totalCampaignCEPEarned = 10 };
				// Loading MainMenu creates a "UI Root (3D)" object carrying OverwriteOffer, which
				// records the offer in the shared list.
				Engine.RegisterScene("MainMenu", () => new GameObject("UI Root (3D)").AddComponent<OverwriteOffer>().offered = offered);
				Engine.LoadNow("MainMenu");
				StartGlobals();
				// Until the overwrite message arrives, the local CEP of 10 stays in place.
				RunUntil(() => offered.Count == 1);
				Assert.Equal(10, Globals.myPlayerStats.playerCEP);
				// Accepting the offer by message swaps in the cloud stats (5000 CEP) right away.
				Messenger.Broadcast("globals_overwrite_local_stats");
				Assert.Equal(5000, Globals.myPlayerStats.playerCEP);
			}
			finally { Environment.SetEnvironmentVariable("GAME_SIGNED_IN_USER", null); }
		}

		/// <summary>
		/// The OverwriteLocalGame method is private and has no caller here, so it is reached by
		/// name on the UI Root object. Each call adds one entry to the list the test polls.
		/// </summary>
		class OverwriteOffer : MonoBehaviour
		{
			public System.Collections.Generic.List<string> offered;
			void OverwriteLocalGame() { offered.Add("OverwriteLocalGame"); }
		}
	}
}
