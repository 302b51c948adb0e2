/*
 * Checks startup behaviour that depends on PlayerPrefs and static managers. It covers which
 * Mission01 objects a quality and controls setting keeps, and how menu and battle music hand over
 * across scene loads and obey Messenger broadcasts. It also checks how StatsManager keeps
 * achievement progress and a login counter across Restart calls. PlayerPrefs survive a Restart,
 * and the third test relies on that.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Quality and platform gating, music, leaderboards and achievements.</summary>
	public class StartupSettingsTests : EngineTest
	{
		[Fact]
		public void SceneObjectsAreGatedByQualityControlsAndPlatform()
		{
			// The prefs are set before Boot, since the objects are gated while Mission01 loads.
			PlayerPrefs.SetInt("quality", 2);
			PlayerPrefs.SetInt("controls", (int)ControlTypes.KeyboardMouse);
			var host = new GameHost();
			host.Boot("Mission01");
			host.RunFor(2f);

			Assert.Null(GameObject.Find("BunkerSmoke"));
			Assert.NotNull(GameObject.Find("BunkerLamp"));
			Assert.Null(GameObject.Find("HeatHaze"));
			Assert.Equal("Mobile/Diffuse", GameObject.Find("BunkerWallWest").renderer.sharedMaterial.shader.name);
			Assert.Null(GameObject.Find("CameraLimitsGuide"));
			host.Execute("click PauseButton");
			host.Execute("click HelpButton");
			// Keyboard-and-mouse controls bring up the keyboard help label in place of the general
			// one.
			Assert.NotNull(GameObject.Find("KeyboardHelpLabel"));
			Assert.Null(GameObject.Find("HelpLabel"));
		}

		[Fact]
		public void TheMenuThemeSurvivesALoadAndFadesIntoABattleTrackWhoseVolumeIsSaved()
		{
			Scenes.RegisterAll();
			// These overrides make each scene hold only its music prefab.
			Engine.RegisterScene("Menu", () => UnityEngine.Object.Instantiate(Engine.BuildAsset(Prefabs.MenuMusic)));
			Engine.RegisterScene("Battle", () => UnityEngine.Object.Instantiate(Engine.BuildAsset(Prefabs.GameMusic)));
			var host = new GameHost();
			Engine.LoadNow("Menu");
			AudioSource theme = GameObject.Find("MenuMusicManagerPrefab").audio;
			Assert.Equal("LOD Theme Mix", theme.clip.name);
			Messenger<bool>.Broadcast("menu_music_pause", true);
			Assert.False(theme.isPlaying);
			Messenger<bool>.Broadcast("menu_music_pause", false);

			Engine.LoadNow("Battle");
			// Half a second into the battle scene the menu theme still exists; by 2.5 seconds it
			// is gone.
			host.RunFor(0.5f);
			Assert.NotNull(GameObject.Find("MenuMusicManagerPrefab"));
			host.RunFor(2f);
			Assert.Null(GameObject.Find("MenuMusicManagerPrefab"));
			AudioSource battle = UnityEngine.Object.FindObjectOfType<GameMusicManager>().audio;
			Assert.True(battle.isPlaying);
			Assert.Equal(0.5f, battle.volume);
			Assert.Contains(battle.clip.name, new[] { "TRIAL BY FIRE", "FORBIDDEN CONFLICT", "DEATH HUNTER", "BLACK ATMOSPHERE" });

			Messenger<float>.Broadcast("music_volume", 0.3f);
			Assert.Equal(0.3f, battle.volume);
			// GetFloat's 0.5 default means that reading 0.3 shows the broadcast wrote the key.
			Assert.Equal(0.3f, PlayerPrefs.GetFloat("musicVolume", 0.5f));
			Messenger<bool>.Broadcast("music_pause", true);
			Assert.False(battle.isPlaying);
		}

		[Fact]
		public void AchievementProgressIsKeptAcrossStartsAndTheLoginPromptStopsAfterTwoStarts()
		{
			StatsManager.Instance.AddAchievementProgress(Achievements.GROUND_WARFARE, 3);
			Assert.True(StatsManager.Instance.ReportScore(1200, Leaderboards.CampaignScore));
			Assert.Equal(1, PlayerPrefs.GetInt("okLogin"));

			Restart();
			StatsManager.Instance.AddAchievementProgress(Achievements.GROUND_WARFARE, 2);
			int[] progress = Storage.Deserialize<int[]>(PlayerPrefs.GetString("ap", string.Empty));
			// The value 5 is the 3 added before Restart plus the 2 added after it, which shows
			// progress is stored and not held in memory.
			Assert.Equal(5, progress[(int)Achievements.GROUND_WARFARE]);
			Assert.Equal(14, progress.Length);

			Restart();
			StatsManager.Instance.IsUserAuthenticated();
			Restart();
			StatsManager.Instance.IsUserAuthenticated();
			// The counter, at 1 after the first start, ends at 2 after two more starts that check
			// authentication.
			Assert.Equal(2, PlayerPrefs.GetInt("okLogin"));
		}
	}
}
