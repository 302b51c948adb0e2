/*
 * Drives the MainMenu scene through a GameHost by booting it, advancing time and sending text
 * commands such as click, key and type. It then checks the menu controller's current screen, label
 * texts, the player's stats and PlayerPrefs. Each test calls Boot first, because ui is only looked
 * up after the scene has run for half a second. Click, Text and Shown wrap the host and the scene
 * lookups. OpenMissionList and AwaitLobby wrap multi-step navigation and the polling of a lobby
 * server started inside the login test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The MainMenu scene played with the start program's commands.</summary>
	public class MainMenuTests : EngineTest
	{
		/// <summary>
		/// xUnit builds a new instance of the class for each test, so every Fact gets a fresh host.
		/// </summary>
		readonly GameHost host = new GameHost();
		/// <summary>
		/// Stays null until Boot runs, so any test that reads ui must call Boot first.
		/// </summary>
		TCTUIController ui;

		void Boot()
		{
			host.Boot("MainMenu");
			// Half a second of frames lets the scene's startup finish before the controller is
			// looked up and the main menu is expected.
			host.RunFor(0.5f);
			ui = UnityEngine.Object.FindObjectOfType<TCTUIController>();
		}

		void Click(string name)
		{
			// Execute returns an empty string on success and a message otherwise, so asserting ""
			// makes a refused or missing target fail the test at the click itself.
			Assert.Equal("", host.Execute("click " + name));
		}

		/// <summary>
		/// GameObject.Find accepts hierarchy paths such as "MissionGrid/00/Status"; an absent
		/// object or a missing UILabel throws here instead of returning text.
		/// </summary>
		static string Text(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }

		/// <summary>
		/// GameObject.Find only sees active objects, so false means the object is either gone or
		/// inactive.
		/// </summary>
		static bool Shown(string name) { return GameObject.Find(name) != null; }

		/// <summary>From the main menu to the campaign's mission list (a new player picks normal difficulty first).</summary>
		void OpenMissionList()
		{
			Click("1-StartGame");
			// A first-time player gets the difficulty choice before the list, so the extra click
			// is needed only then.
			if (Globals.myPlayerStats.firstGame) Click("NormalButton");
			// Gives the screen transition time to finish before the list is inspected.
			host.RunFor(0.6f);
		}

		[Fact]
		public void MenusOpenAndGoBackWithTheirTitlesAndTheGameQuits()
		{
			Boot();
			Assert.Equal("Main-Menu", ui.currentUI);

			Click("4-Options");
			Assert.Equal("Options-Menu", ui.currentUI);
			host.Execute("key Escape");
			Assert.Equal("Main-Menu", ui.currentUI);

			Click("3-Database");
			Assert.Equal("Database", ui.currentUI);
			// The database's back button refuses taps just after opening and accepts them once
			// half a second has passed.
			Assert.Equal("click: BackButton does not take taps now", host.Execute("click BackButton"));
			host.RunFor(0.5f);
			Click("BackButton");
			Assert.Equal("Main-Menu", ui.currentUI);
			// The database screen is removed only after its exit transition, so it is checked
			// after a further second.
			host.RunFor(1f);
			Assert.False(Shown("DatabaseScreen"));

			OpenMissionList();
			Assert.Equal("Mission-Select", ui.currentUI);
			// The title is checked by localization key, so the test does not depend on the
			// displayed language.
			Assert.Equal("titleMission", ui.TitleControls.TitleLabelLocalize.key);
			Assert.Equal("titleSelect", ui.TitleControls.SubtitleLabelLocalize.key);
			Click("BackButton");
			Assert.Equal("Main-Menu", ui.currentUI);

			Click("GetGameButton");
			// The link is checked through the engine's log entry for the OpenURL call.
			Assert.Contains("OpenURL: http://www.game-site.example/", log);
			Click("6-QuitGame");
			Assert.True(Engine.QuitRequested);
		}

		[Fact]
		public void AGeneralMessageShowsItsTextAndErrorUntilClosed()
		{
			Boot();
			// DONT_REQUIRE_LISTENER keeps the broadcast from failing when no listener exists; the
			// "iapComplete" key resolves to the text checked below.
			Messenger<string>.Broadcast("tctui_general_message", "iapComplete", MessengerMode.DONT_REQUIRE_LISTENER);
			// SendMessage calls ShowErrorMessage by name, and the error code goes to a separate
			// label.
			ui.SendMessage("ShowErrorMessage", "IAP01");
			Assert.Equal("Purchase complete. Thank you!", Text("GeneralMessage"));
			Assert.Equal("IAP01", Text("GeneralErrorText"));

			Click("GeneralOkButton");
			Assert.False(Shown("GeneralDialog"));
			// Closing the dialog clears the error label, so a later message cannot show an old
			// code.
			Assert.Equal("", ui.generalDialogErrorText.text);
		}

		[Fact]
		public void TheMissionListShowsCompletedAndLockedMissionsOnItsTabs()
		{
			Boot();
			// The arrays are zero-based: mission 1 is completed, mission 2 is unlocked and mission
			// 3 keeps its default locked state.
			Globals.myPlayerStats.firstGame = false;
			Globals.myPlayerStats.playerMissionsCompleted[0] = true;
			Globals.myPlayerStats.playerMissionsUnlocked[1] = true;
			OpenMissionList();

			// The campaign tab builds 16 entries named 00 to 15, while the skirmish tab below
			// holds a single entry named 16.
			Assert.Equal(16, ui.missionMenuGrid.transform.childCount);
			Assert.Equal("Completed", Text("MissionGrid/00/Status"));
			// A completed mission's button is disabled and cannot be replayed from this list.
			Assert.False(GameObject.Find("MissionGrid/00").GetComponent<UIButton>().isEnabled);
			Assert.True(GameObject.Find("MissionGrid/01").GetComponent<UIButton>().isEnabled);
			Assert.Equal("Locked", Text("MissionGrid/02/Status"));
			Assert.False(GameObject.Find("MissionGrid/02").GetComponent<UIButton>().isEnabled);

			Click("SkirmishTab");
			Assert.Equal(new[] { "16" }, ui.missionMenuGrid.transform.Cast<Transform>().Select(t => t.name));
			Click("CampaignTab");
			Assert.Equal(16, ui.missionMenuGrid.transform.childCount);
		}

		[Fact]
		public void MissionsOneToThreeAreFreeTheRestNeedTheCampaignAndTheSkirmishItsUnlock()
		{
			Boot();
			Globals.myPlayerStats.firstGame = false;
			Globals.myPlayerStats.playerMissionsUnlocked[1] = true;
			// Index 3 is mission 4, the first one behind the campaign purchase.
			Globals.myPlayerStats.playerMissionsUnlocked[3] = true;
			OpenMissionList();
			// mission 4 is open but the campaign is not bought: its purchase is offered at once
			Assert.Equal("Unlock campaign", Text("UnlockTitle"));
			Click("UnlockCancelButton");

			Click("MissionGrid/01");
			Assert.Equal("Mission-Briefing", ui.currentUI);
			// missionNumber counts from one, so grid entry 01 opens mission 2.
			Assert.Equal(2, Globals.currentMission.missionNumber);
			host.RunFor(0.6f);
			Click("BackButton");
			host.RunFor(0.6f);

			Click("MissionGrid/03");
			Assert.Equal("Unlock campaign", Text("UnlockTitle"));
			// missionToUnlock holds the campaign's enum value, not a mission index.
			Assert.Equal((int)MissionList.campaignLyrius, ui.missionToUnlock);
			Click("UnlockCancelButton");
			Click("SkirmishTab");
			Click("MissionGrid/16");
			Assert.Equal("Unlock mission", Text("UnlockTitle"));
			Click("UnlockCancelButton");

			// Once campaign 0 is owned, the same grid entry opens mission 4's briefing instead of
			// the purchase dialog.
			Globals.myPlayerStats.campaignsUnlocked[0] = true;
			Click("CampaignTab");
			Click("MissionGrid/03");
			Assert.Equal(4, Globals.currentMission.missionNumber);
			Assert.Equal("Mission-Briefing", ui.currentUI);
		}

		[Fact]
		public void BuyingALockedMissionAnswersUnpaidAndARestoreFindsNothing()
		{
			Boot();
			OpenMissionList();
			Click("SkirmishTab");
			Click("MissionGrid/16");
			Assert.Equal("Unlock the first skirmish mission?", Text("UnlockDescription"));
			Assert.Equal("$1.99", Text("UnlockCost"));

			// The purchase reports failure here, so the dialog closes, a general message appears
			// and no skirmish unlock is recorded.
			Click("UnlockBuyButton");
			Assert.False(Shown("UnlockMissionDialog"));
			Assert.Equal("The purchase did not go through.", Text("GeneralMessage"));
			Assert.False(Globals.myPlayerStats.skirmishModesUnlocked[0]);

			Click("GeneralOkButton");
			// The restore reports success even though it unlocks nothing, as both flags below
			// show.
			Click("4-Restore");
			Assert.Equal("Your purchases have been restored.", Text("GeneralMessage"));
			Assert.False(Globals.myPlayerStats.skirmishModesUnlocked[0]);
			Assert.False(Globals.myPlayerStats.campaignsUnlocked[0]);
		}

		[Fact]
		public void TheBriefingListsTheObjectivesAndPlaysTheNarrationOverQuieterMusic()
		{
			Boot();
			OpenMissionList();
			Click("MissionGrid/00");
			Assert.Equal("Mission-Briefing", ui.currentUI);
			// Objectives are compared by localization key, in grid order.
			Assert.Equal(new[] { "mission1Objective1", "mission1Objective2" },
				ui.primaryObjectivesGrid.GetComponentsInChildren<UILocalize>().Select(l => l.key));
			Assert.Equal(new[] { "mission1Objective3" },
				ui.secondaryObjectivesGrid.GetComponentsInChildren<UILocalize>().Select(l => l.key));
			MissionBriefingController briefing = ui.MissionBriefObjectivesWindow.GetComponent<MissionBriefingController>();
			Assert.Equal("Primary&Secondary", briefing.objectivesLayout);
			Assert.Equal("missionBriefing1", ui.missionBriefingBodyText.key);

			host.RunFor(0.6f);
			Assert.True(briefing.briefingAudio.isPlaying);
			Assert.Equal("briefing01", briefing.briefingAudio.clip.name);
			// The menu music is lowered to 0.4 while the narration plays; the 3 is the decimal
			// precision of the comparison.
			Assert.Equal(0.4f, briefing.menuMusicAudio.volume, 3);

			Click("BackButton");
			host.RunFor(0.6f);
			Assert.Equal("Mission-Select", ui.currentUI);
			Assert.False(briefing.briefingAudio.isPlaying);
			// Leaving the briefing stops the narration and brings the music back to full volume.
			Assert.Equal(1f, briefing.menuMusicAudio.volume, 3);
			// The accept button is inactive once the briefing is closed, so the host cannot find
			// it.
			Assert.Equal("click: no active object AcceptMissionButton", host.Execute("click AcceptMissionButton"));
		}

		[Fact]
		public void AcceptingTheFirstMissionShowsTheLoadingScreenAndLoadsItsSceneAfterContinue()
		{
			Boot();
			OpenMissionList();
			Click("MissionGrid/00");
			host.RunFor(0.6f);
			Click("AcceptMissionButton");
			// Accepting a mission clears firstGame, so the difficulty choice is not offered again.
			Assert.False(Globals.myPlayerStats.firstGame);
			Assert.True(Shown("MissionLoadingWindow"));
			// The start button refuses taps while loading is shown.
			Assert.Equal("click: MissionTipStartButton does not take taps now", host.Execute("click MissionTipStartButton"));

			host.RunFor(0.2f);
			// After 0.2 seconds the progress bar is already full.
			Assert.Equal(1f, GameObject.Find("MissionTipProgressBar").GetComponent<UISlider>().sliderValue);
			host.RunFor(2f);
			// The scene does not change until the player presses continue, however long the wait.
			Assert.Equal("MainMenu", Application.loadedLevelName);
			Click("MissionTipStartButton");
			host.RunFor(2f);
			Assert.Equal("Mission01", Application.loadedLevelName);
			// The transition object is gone once the mission scene has loaded.
			Assert.Null(UnityEngine.Object.FindObjectOfType<SMTransitionWithUserFeedback>());
		}

		[Fact]
		public void QualityAboveTheDevicesWarnsAndIsSavedAndDifficultyIsChosenOnTheFirstGame()
		{
			Boot();
			Click("4-Options");
			Click("1-Quality");
			Click("QualityFast");
			Assert.False(Shown("GeneralDialog"));
			// Fast is stored as 1 in the "quality" preference, and its checkmark has the same
			// index.
			Assert.Equal(1, PlayerPrefs.GetInt("quality"));
			Assert.True(ui.QualityButtonCheckmarks[1].enabled);

			Click("QualityBeautiful");
			Assert.Equal("Higher quality may slow the game down on this device.", Text("GeneralMessage"));
			// A level above the device's shows a warning but is saved anyway.
			Assert.Equal((int)SettingsManager.QualityLevel.BestLooking, PlayerPrefs.GetInt("quality"));
			Assert.False(ui.QualityButtonCheckmarks[1].enabled);
			Click("GeneralOkButton");
			// Escape closes the quality window first, then the options
			host.Execute("key Escape");
			Assert.Equal("Options-Menu", ui.currentUI);
			Assert.False(ui.QualityWindow.activeSelf);
			Click("OptionsBackButton");

			Click("1-StartGame");
			// Hardcore stores difficulty 1 and goes straight to the mission list.
			Click("HardcoreButton");
			Assert.Equal(1, Globals.myPlayerStats.difficultyLevel);
			Assert.Equal("Mission-Select", ui.currentUI);
		}

		[Fact]
		public void ResetGameAsksFirstThenStartsANewPlayerAndTheCloudSaveNeedsAConnection()
		{
			Boot();
			// A nonzero CEP makes the reset to 0 visible.
			Globals.myPlayerStats.playerCEP = 700;
			Click("4-Options");
			Click("6-ResetGame");
			Assert.Equal("Reset game", Text("TitleBar/Label"));
			// The confirmation refuses taps for its first second.
			Assert.Equal("click: YesButton does not take taps now", host.Execute("click YesButton"));
			host.RunFor(1f);
			Click("YesButton");
			Assert.Equal(0, Globals.myPlayerStats.playerCEP);
			Assert.True(Globals.myPlayerStats.firstGame);
			host.RunFor(1f);
			Assert.False(Shown("SelectionDialog"));

			Click("7-CloudSave");
			// With no connection, the cloud save only shows this message.
			Assert.Equal("Cannot connect to the cloud save. Please try again later.", Text("GeneralMessage"));
		}

		[Fact]
		public void TheDatabaseShowsTheUnitsWithTheSelectedOnesPictureStatsAndLinks()
		{
			Boot();
			Click("3-Database");
			Assert.True(Shown("CategoryGrid/Aircraft"));
			// Only the ItemNameLabel labels are taken, one per unit, in the database's order.
			Assert.Equal(new[] { "HAMMERHEAD DROPSHIP", "KESTREL INTERCEPTOR", "WARDEN GUNSHIP" },
				GameObject.Find("ItemGrid").GetComponentsInChildren<UILabel>().Where(l => l.name == "ItemNameLabel").Select(l => l.text));
			Assert.Equal("Hammerhead Dropship", Text("StatTitle"));
			Assert.Equal("Crew: 2\nPassengers: 8\nArmament: twin chin cannons", Text("StatsText"));
			Assert.Equal("Dropship1024", ui.mainMenuManager.databaseSelectedItemTexture.mainTexture.name);
			// The link button is named after its URL, so the click targets it by that name.
			Click("http://www.game-site.example/database/dropship");
			Assert.Contains("OpenURL: http://www.game-site.example/database/dropship", log);

			// The "#2" suffix picks the second of the identically named clones, which is the
			// Kestrel entry.
			Click("DatabaseItem(Clone)#2");
			Assert.Equal("Kestrel Interceptor", Text("StatTitle"));
			// Rows that belong to the previously selected unit are removed when the selection
			// changes.
			Assert.DoesNotContain(GameObject.Find("StatsTable").GetComponentsInChildren<UILabel>(), l => l.text == "Dropship records");
		}

		[Fact]
		public void TheDatabaseSkipsBlankLinesAndOpensOnACategoryWithoutUnits()
		{
			Boot();
			// Doubling every newline and adding one at the end puts blank lines between the
			// entries, yet the count stays 3.
			ui.mainMenuManager.LODUnitDatabase = new TextAsset(ui.mainMenuManager.LODUnitDatabase.text.Replace("\n", "\n\n") + "\n");
			Click("3-Database");
			Assert.Equal(3, GameObject.Find("ItemGrid").GetComponentsInChildren<UILabel>().Count(l => l.name == "ItemNameLabel"));

			// Reloading destroys the old controller, so ui must be looked up again.
			Engine.LoadNow("MainMenu");
			host.RunFor(0.5f);
			ui = UnityEngine.Object.FindObjectOfType<TCTUIController>();
			// With an empty database the category grid still appears and nothing is logged as an
			// error.
			ui.mainMenuManager.LODUnitDatabase = new TextAsset("");
			Click("3-Database");
			Assert.True(Shown("CategoryGrid/Aircraft"));
			Assert.Empty(errors);
		}

		/// <summary>Runs frames while the lobby stand-in answers, until done or two seconds on.</summary>
		void AwaitLobby(Func<bool> done)
		{
			// The loop runs at most 200 rounds of one frame plus 10 ms, so about two seconds. It
			// returns silently on timeout, leaving the following assertion to report the failure.
			for (int i = 0; i < 200 && !done(); i++)
			{
				host.RunFor(Engine.FrameStep);
				// A real sleep gives the lobby's replies wall-clock time to arrive between frames.
				System.Threading.Thread.Sleep(10);
			}
		}

		[Fact]
		public void LoggingInToTheLobbyTakesTheAccountsCEP()
		{
			using (RunningLobby lobby = LobbyServer.Start(0, DataDir))
			{
				new Lobby.UserStore(DataDir).AddOrUpdate("demo", "73b95c2e713a9d4e0e87c3e1834ea7d3", 500);
				// Maps the host name lobby.example to the local server; the finally block clears
				// it so later tests are unaffected.
				Environment.SetEnvironmentVariable("GAME_HTTP_HOSTS", "lobby.example=" + lobby.Url);
				try
				{
					Boot();
					// a wrong password is refused and keeps the player's CEP
					Globals.myPlayerStats.playerCEP = 300;
					Click("5-Login");
					Assert.Equal("", host.Execute("type UsernameInput demo"));
					Assert.Equal("", host.Execute("type PasswordInput wrong"));
					Click("LoginButton");
					AwaitLobby(() => Shown("GeneralDialog"));
					Assert.Equal(300, Globals.myPlayerStats.playerCEP);
					Click("GeneralOkButton");

					Click("5-Login");
					Assert.Equal("", host.Execute("type PasswordInput secret"));
					Click("LoginButton");
					AwaitLobby(() => Globals.myPlayerStats.playerCEP == 500);
					Assert.Equal(500, Globals.myPlayerStats.playerCEP);
					// The accepted CEP is also saved as JSON under the "player" preference.
					Assert.Contains("\"playerCEP\":500", PlayerPrefs.GetString("player", string.Empty));
					// The label refreshes on a later frame, so one more frame is run first.
					host.RunFor(0.1f);
					Assert.Equal("500", ui.cepValueLabel.text);

					// a name and a password with an ampersand reach the lobby whole
					new Lobby.UserStore(DataDir).AddOrUpdate("tom&jerry", "0f994c26fa70381c93482412d76ab55a", 700);
					Click("5-Login");
					Assert.Equal("", host.Execute("type UsernameInput tom&jerry"));
					Assert.Equal("", host.Execute("type PasswordInput cat&mouse"));
					Click("LoginButton");
					AwaitLobby(() => Globals.myPlayerStats.playerCEP == 700);
					Assert.Equal(700, Globals.myPlayerStats.playerCEP);
				}
				finally { Environment.SetEnvironmentVariable("GAME_HTTP_HOSTS", null); }
			}
		}

		[Fact]
		public void TheDebugMenuUnlocksMissionsAndResetsAchievements()
		{
			Boot();
			// Some progress is recorded first so the reset has something to clear.
			StatsManager.Instance.AddAchievementProgress(Achievements.AWARD_FOR_GALLANTRY, 5);
			Globals.myPlayerStats.firstGame = false;
			Click("4-Options");
			Click("DebugButton");
			Click("DebugModeCheckbox");
			Assert.True(Globals.gameDebugMode);
			Click("DebugMissionUnlockButton");
			Click("ResetAchievementsButton");
			// The reset saves 14 zeros under the "ap" preference.
			Assert.Equal(new int[14], Storage.Deserialize<int[]>(PlayerPrefs.GetString("ap", string.Empty)));

			Click("OptionsBackButton");
			OpenMissionList();
			// The debug unlock marks the first three missions completed, leaves the fourth with an
			// empty status and enables mission 6.
			Assert.Equal(new[] { "Completed", "Completed", "Completed", "" },
				new[] { "00", "01", "02", "03" }.Select(n => Text("MissionGrid/" + n + "/Status")));
			Assert.True(GameObject.Find("MissionGrid/05").GetComponent<UIButton>().isEnabled);
		}
	}
}
