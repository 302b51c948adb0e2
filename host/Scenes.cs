// The scenes and prefabs of the game as the Unity project held them: each builder makes the
// objects of a scene with their components, inspector values and the named children the code finds.
using UnityEngine;

namespace Host
{
	public static class Scenes
	{
		/// <summary>Registers every scene (in build order) and every prefab the game loads by name.</summary>
		public static void RegisterAll()
		{
			Engine.SceneBuilt += AddSceneExplorer;
			if (Resources.AudioFolders.Count == 0) Resources.AudioFolders.AddRange(new[] { "Music/", "Narration/", "VoiceFX/" });
			Engine.RegisterScene("Logos", Logos);
			Engine.RegisterScene("MainMenu", MainMenu);
			MainMenuScene.RegisterPrefabs();
			InfantryMission.Register();
			Engine.RegisterScene("PlayerStatsDisplay", PlayerStatsDisplay);
			Engine.RegisterScene("Demo", DemoScene.Build);
			DemoScene.RegisterPrefabs();
			Prefabs.RegisterAll();
			Engine.RegisterScene("Mission05", SpaceMission.Mission05);
			Engine.RegisterScene("Mission11", SpaceMission.Mission11);
			Engine.RegisterScene("Skirmish01", SkirmishScene.Build);
		}

		static void Logos()
		{
			new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			GameObject parseInit = new GameObject("ParseInitializeBehaviour");
			parseInit.AddComponent<Parse.ParseInitializeBehaviour>();
			parseInit.SetActive(false);
			LogosMenu logos = new GameObject("LogosMenu").AddComponent<LogosMenu>();
			logos.pelnofenLogo = new GameObject("Logo");
			logos.parseInit = parseInit;
		}

		/// <summary>
		/// The remote scene explorer, which every scene holds (added after each scene's builder): a
		/// SceneExplorerNetworkManager set as host, answering on this machine's port
		/// GAME_SCENE_EXPLORER_PORT (read here only; default 8080) at the path "/SceneExplorer".
		/// </summary>
		public static void AddSceneExplorer()
		{
			SceneExplorer.SceneExplorerNetworkManager explorer = new GameObject("SceneExplorer").AddComponent<SceneExplorer.SceneExplorerNetworkManager>();
			explorer.isHost = true;
			string port = System.Environment.GetEnvironmentVariable("GAME_SCENE_EXPLORER_PORT");
			explorer.endPoint.Port = string.IsNullOrEmpty(port) ? 8080 : int.Parse(port, System.Globalization.CultureInfo.InvariantCulture);
		}

		static void MainMenu()
		{
			MainMenuScene.Build();
		}
	

		/// <summary>The save inspector: a pasted save is shown as text; the clear button empties both.</summary>
		static void PlayerStatsDisplay()
		{
			new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			GameObject inspector = new GameObject("SaveInspector");
			PlayerStatsDisplayManager manager = inspector.AddComponent<PlayerStatsDisplayManager>();
			manager.textLabel = new GameObject("StatsText").AddComponent<UILabel>();
			manager.textLabel.transform.parent = inspector.transform;
			GameObject field = new GameObject("SaveInput");
			field.transform.parent = inspector.transform;
			manager.inputBox = field.AddComponent<UIInput>();
			manager.inputBox.eventReceiver = inspector;
			GameObject clear = new GameObject("ClearButton");
			clear.transform.parent = inspector.transform;
			clear.AddComponent<BoxCollider>();
			UIButtonMessage message = clear.AddComponent<UIButtonMessage>();
			message.target = inspector;
			message.functionName = "OnClear";
		}
	}
}
