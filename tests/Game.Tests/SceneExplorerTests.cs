/*
 * Boots a scene whose SceneExplorer object answers HTTP on a free loopback port, which is handed
 * over in GAME_SCENE_EXPLORER_PORT, and plays the editor side with an in-test ExplorerWindow and
 * FENVODORNetworkLogicClient. A command goes into the window's queue. Each client poll through
 * UpdateNetwork takes at most one command from the queue, and replies come back into Received.
 * RunUntil interleaves these polls with Engine.Step frames, so the game side gets frames in which
 * to answer while the client waits. Ask pairs one request with the first reply of the expected
 * name. Changes go back as a CommandSendComponentDetails or CommandSendSceneChange, and the tests
 * then run until the scene shows them. Dispose quits the application and clears the variable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Host;
using LitJson;
using SceneExplorer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The running game (the start program's Logos scene) hosts the scene explorer; the explorer
	/// window's side talks to it through the game's own client logic over HTTP.
	/// </summary>
	public class SceneExplorerTests : EngineTest
	{
		/// <summary>The explorer window, as the editor side holds it: it queues the commands to send and keeps the replies.</summary>
		class ExplorerWindow : ITLGNetworkManager, ITLGCommandHandler, ITLGEditorWindow
		{
			/// <summary>
			/// SendCommand enqueues and GetCommandToSend dequeues, one command per call, returning
			/// null once the queue is empty.
			/// </summary>
			readonly Queue<Command> outgoing = new Queue<Command>();
			/// <summary>
			/// Replies in arrival order. Ask removes the one it consumes, so a later Ask with the
			/// same reply name waits for a new reply.
			/// </summary>
			public readonly List<Command> Received = new List<Command>();
			/// <summary>
			/// Serves both as the connection guid the client reports and as the connectionGuid the
			/// scene's explorer is given, the same path the raw HTTP test requests.
			/// </summary>
			public string Path;
			public ITLGCommandHandler GetBehavior() { return this; }
			public string GetConnectionGuid() { return Path; }
			public ITLGEditorWindow GetPanel() { return this; }
			public void ReceiveCommand(ITLGNetworkManager manager, Command command) { Received.Add(command); }
			public void SendCommand(ITLGNetworkManager manager, Command command) { outgoing.Enqueue(command); }
			public Command GetCommandToSend(ITLGNetworkManager manager, string uid) { return outgoing.Count > 0 ? outgoing.Dequeue() : null; }
			/// <summary>
			/// Returns a new empty list on every call.
			/// </summary>
			public List<ExampleCommandHandlerCommon.ClientDetails> GetClients() { return new List<ExampleCommandHandlerCommon.ClientDetails>(); }
		}

		/// <summary>
		/// xUnit creates a test class instance for each test, so each test gets its own port,
		/// window and client state.
		/// </summary>
		readonly int port = FreePort();
		readonly ExplorerWindow window = new ExplorerWindow();
		readonly FENVODORNetworkLogicClient client = new FENVODORNetworkLogicClient();
		readonly List<ITLGNetworkManager> managers = new List<ITLGNetworkManager>();
		readonly FENVODORNetworkEndPoint endPoint = new FENVODORNetworkEndPoint();
		/// <summary>
		/// Set only by the connect and disconnect callbacks passed to client.Connect.
		/// </summary>
		bool connected, lost;

		public SceneExplorerTests()
		{
			// Set before HostScene boots the scene, so the explorer created there can find this
			// port.
			Environment.SetEnvironmentVariable("GAME_SCENE_EXPLORER_PORT", port.ToString());
			// a path of this test's own, which no explorer left over from another test in this process answers
			window.Path = "/" + Guid.NewGuid().ToString("N");
			HostScene("Logos");
			endPoint.Port = port;
		}

		/// <summary>Loads the scene and points its explorer at this test's path.</summary>
		void HostScene(string scene)
		{
			new GameHost().Boot(scene);
			// The guid is set before the next Engine.Step, so no request reaches the explorer
			// under another path.
			GameObject.Find("SceneExplorer").GetComponent<SceneExplorerNetworkManager>().connectionGuid = window.Path;
			Engine.Step();
		}

		public override void Dispose()
		{
			// The explorer stops answering when the application quits (see the first test), and
			// clearing the variable keeps later tests from seeing this port.
			Application.Quit();
			Environment.SetEnvironmentVariable("GAME_SCENE_EXPLORER_PORT", null);
			base.Dispose();
		}

		static int FreePort()
		{
			// Port 0 makes the system pick a free port. The listener is stopped straight away and
			// only the number is kept.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int free = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return free;
		}

		/// <summary>Runs the client each few milliseconds and a game frame each 150 ms (Logos stays up for 2 s of game time) until done.</summary>
		void RunUntil(Func<bool> done)
		{
			Stopwatch clock = Stopwatch.StartNew();
			TimeSpan lastFrame = TimeSpan.Zero;
			// With the 8 s limit and a frame only after more than 150 ms have passed, one wait
			// runs at most 53 frames. Between frames the client is polled about every 5 ms.
			while (!done())
			{
				// The test fails here instead of waiting forever when no reply comes.
				Assert.True(clock.Elapsed < TimeSpan.FromSeconds(8), "the scene explorer did not answer");
				client.UpdateNetwork(managers, window, endPoint);
				if (clock.Elapsed - lastFrame > TimeSpan.FromMilliseconds(150)) { Engine.Step(); lastFrame = clock.Elapsed; }
				Thread.Sleep(5);
			}
		}

		string Ask(string name, string innerJSON, string replyName)
		{
			// Unlike the change commands sent later, requests carry the endpoint's host and port.
			// GetUID gives each request its own uid.
			window.SendCommand(window, new Command { command = name, innerJSON = innerJSON, uid = SceneExplorerCommon.GetUID(), host = endPoint.Address, port = port });
			Command reply = null;
			// The lambda stores the match as a side effect. Replies with other names stay in
			// Received for later asks.
			RunUntil(() => (reply = window.Received.FirstOrDefault(c => c.command == replyName)) != null);
			window.Received.Remove(reply);
			return reply.innerJSON;
		}

		[Fact]
		public void TheRunningGameListsItsObjectsComponentsAndDetailsAndMovesAnObjectAsTold()
		{
			// connected is checked only after the first reply, because the callback fires from
			// inside the client's polling in RunUntil.
			client.Connect(managers, window, endPoint, () => connected = true, () => lost = true, null);
			GameObject logo = GameObject.Find("Logo");

			var hierarchy = new CommandSendSceneHierarchy(Ask("CommandRequestSceneHierarchy", new CommandRequestSceneHierarchy().ConvertToJSON(), "CommandSendSceneHierarchy"));
			Assert.True(connected);
			// Single also fails if two objects are named Logo. The listed InstanceId must be the
			// object's own instance id.
			CommandSendSceneHierarchy.GameObjectItem logoItem = hierarchy.GameObjects.Single(g => g.Name == "Logo");
			Assert.Equal(logo.GetInstanceID(), logoItem.InstanceId);
			Assert.Contains(hierarchy.GameObjects, g => g.Name == "SceneExplorer" && g.Active);

			var components = new CommandSendComponents(Ask("CommandRequestComponents", new CommandRequestComponents { InstanceId = logoItem.InstanceId }.ConvertToJSON(), "CommandSendComponents"));
			// Single: the Logo has no component but its Transform, whose instance id the listing
			// carries as ComponentId.
			CommandSendComponents.ComponentItem transformItem = components.Components.Single();
			Assert.Equal("Transform", transformItem.Name);
			Assert.Equal(logo.transform.GetInstanceID(), transformItem.ComponentId);

			var request = new CommandRequestComponentDetails { InstanceId = logoItem.InstanceId, ComponentId = transformItem.ComponentId };
			var details = new CommandSendComponentDetails(Ask("CommandRequestComponentDetails", request.ConvertToJSON(), "CommandSendComponentDetails"));
			Assert.Equal("Transform", details.ComponentType);
			CommandSendComponentDetails.PropertyItem position = details.Properties.Single(p => p.PropertyName == "localPosition");
			// A property value travels as the JSON of a SafeVector3, and ToObject turns it back
			// into a Vector3.
			Assert.Equal(Vector3.zero, JsonMapper.ToObject<SafeVector3>(position.PropertyValue).ToObject());

			// the window moves the logo: it sends the details back with the changed position marked
			var moved = new SafeVector3();
			moved.ToSafeObject(new Vector3(3f, 0f, 4f));
			position.PropertyValue = JsonMapper.ToJson(moved);
			// HasChanged marks which entries the game side should apply. The other properties in
			// the returned details are sent back unmarked.
			position.HasChanged = true;
			window.SendCommand(window, new Command { command = "CommandSendComponentDetails", innerJSON = details.ConvertToJSON(), uid = SceneExplorerCommon.GetUID() });
			// No reply is awaited for a change. The wait ends when the logo's position matches.
			RunUntil(() => logo.transform.localPosition == new Vector3(3f, 0f, 4f));

			// when the game quits, the explorer stops answering and the window is told the connection is lost
			Application.Quit();
			// The client reports the lost connection through the callback, which sets lost.
			RunUntil(() => lost);
		}

		[Fact]
		public void AnObjectSwitchedOffThroughTheExplorerStaysListedAndComesBackOnWithItsListenersOnce()
		{
			// The constructor already hosted Logos; this boots MainMenu and points its explorer at
			// the same path again.
			HostScene("MainMenu");
			client.Connect(managers, window, endPoint, () => connected = true, () => lost = true, null);
			GameObject globals = GameObject.Find("Globals");
			// Only log lines after this point are counted, so messages from booting the scene
			// don't count.
			int logged = log.Count;
			// First pass: Globals is listed active and switched off. Second pass: it is listed
			// again, inactive, and switched back on.
			foreach (bool active in new[] { false, true })
			{
				var hierarchy = new CommandSendSceneHierarchy(Ask("CommandRequestSceneHierarchy", new CommandRequestSceneHierarchy().ConvertToJSON(), "CommandSendSceneHierarchy"));
				CommandSendSceneHierarchy.GameObjectItem item = hierarchy.GameObjects.Single(g => g.Name == "Globals");
				Assert.Equal(!active, item.Active);
				var change = new CommandSendSceneChange { InstanceId = item.InstanceId, Name = item.Name, Active = active };
				window.SendCommand(window, new Command { command = "CommandSendSceneChange", innerJSON = change.ConvertToJSON(), uid = SceneExplorerCommon.GetUID() });
				RunUntil(() => globals.activeSelf == active);
			}
			Messenger.Broadcast("globals_create_new_player");
			// Exactly one "Creating New Player" line after the off and on switch shows a single
			// listener answering the broadcast.
			Assert.Equal(1, log.Skip(logged).Count(m => m == "Creating New Player"));
		}

		/// <summary>Lists the component's object and asks for the component's details.</summary>
		CommandSendComponentDetails Details(Component component)
		{
			var request = new CommandRequestComponentDetails { InstanceId = component.gameObject.GetInstanceID(), ComponentId = component.GetInstanceID() };
			Ask("CommandRequestComponents", new CommandRequestComponents { InstanceId = request.InstanceId }.ConvertToJSON(), "CommandSendComponents");
			return new CommandSendComponentDetails(Ask("CommandRequestComponentDetails", request.ConvertToJSON(), "CommandSendComponentDetails"));
		}

		/// <summary>Sends the details back, as the window does with its changes, and runs until they show.</summary>
		void SendBack(CommandSendComponentDetails details, Func<bool> applied)
		{
			window.SendCommand(window, new Command { command = "CommandSendComponentDetails", innerJSON = details.ConvertToJSON(), uid = SceneExplorerCommon.GetUID() });
			RunUntil(applied);
		}

		static string Moved(string safeTransform, Vector3 to)
		{
			// Only localPosition is replaced. Every other field of the SafeTransform is written
			// back as it was read.
			SafeTransform moved = JsonMapper.ToObject<SafeTransform>(safeTransform);
			moved.localPosition.ToSafeObject(to);
			return JsonMapper.ToJson(moved);
		}

		[Fact]
		public void ChangedTransformFieldsPropertiesAndArrayElementsSentBackMoveTheirObjects()
		{
			HostScene("Skirmish01");
			client.Connect(managers, window, endPoint, () => connected = true, () => lost = true, null);
			// The hierarchy is asked for first, and its reply is not used.
			Ask("CommandRequestSceneHierarchy", new CommandRequestSceneHierarchy().ConvertToJSON(), "CommandSendSceneHierarchy");

			// the camera manager's fields: three transforms, an empty one (no quality chooser), then more
			CameraControlManager camera = GameObject.Find("Main Camera").GetComponent<CameraControlManager>();
			CommandSendComponentDetails details = Details(camera);
			CommandSendComponentDetails.FieldItem offset = details.Fields.Single(f => f.FieldName == "cameraOffsetTransform");
			// A field holding a Transform carries a SafeTransform, just like the component's own
			// transform property.
			offset.FieldValue = Moved(offset.FieldValue, new Vector3(11f, 0f, 12f));
			offset.HasChanged = true;
			CommandSendComponentDetails.PropertyItem own = details.Properties.Single(p => p.PropertyName == "transform");
			own.PropertyValue = Moved(own.PropertyValue, new Vector3(0f, 21f, -22f));
			own.HasChanged = true;
			SendBack(details, () => camera.cameraOffsetTransform.localPosition == new Vector3(11f, 0f, 12f) && camera.transform.localPosition == new Vector3(0f, 21f, -22f));

			// the terrain collider's properties: an empty one (no rigidbody attached) comes before its transform
			BoxCollider ground = GameObject.Find("Terrain").GetComponent<BoxCollider>();
			details = Details(ground);
			own = details.Properties.Single(p => p.PropertyName == "transform");
			own.PropertyValue = Moved(own.PropertyValue, new Vector3(1f, -2f, 3f));
			own.HasChanged = true;
			SendBack(details, () => ground.transform.localPosition == new Vector3(1f, -2f, 3f));

			// an element of the skirmish's spawn nodes, after an empty one (which is not sent)
			SkirmishManager skirmish = GameObject.Find("SkirmishManager").GetComponent<SkirmishManager>();
			// A null element is not sent, so safeItems[0] describes spawnNodes[1]. That is why the
			// change is expected on element 1.
			skirmish.spawnNodes[0] = null;
			details = Details(skirmish);
			CommandSendComponentDetails.FieldItem nodes = details.Fields.Single(f => f.FieldName == "spawnNodes");
			SafeArray array = JsonMapper.ToObject<SafeArray>(nodes.FieldValue);
			// Each array item is itself the JSON of a FieldItem, so the change is written back
			// inside out: first the item, then the array, then the field.
			var first = JsonMapper.ToObject<CommandSendComponentDetails.FieldItem>(array.safeItems[0]);
			first.FieldValue = Moved(first.FieldValue, new Vector3(5f, 0f, 6f));
			first.HasChanged = true;
			array.safeItems[0] = JsonMapper.ToJson(first);
			nodes.FieldValue = JsonMapper.ToJson(array);
			SendBack(details, () => skirmish.spawnNodes[1].localPosition == new Vector3(5f, 0f, 6f));
		}

		[Fact]
		public void AnExplorerJoiningAnotherOnItsPortStillAnswersWhenTheFirstGoes()
		{
			GameObject first = GameObject.Find("SceneExplorer");
			// Both explorers share the test's port and path. The second one's endpoint port is set
			// directly rather than read from the variable.
			SceneExplorerNetworkManager second = new GameObject("SecondExplorer").AddComponent<SceneExplorerNetworkManager>();
			second.endPoint.Port = port;
			second.connectionGuid = window.Path;
			Engine.Step();
			UnityEngine.Object.Destroy(first);
			// One frame so the destroyed first explorer is gone before the client connects.
			Engine.Step();
			client.Connect(managers, window, endPoint, () => connected = true, () => lost = true, null);
			var hierarchy = new CommandSendSceneHierarchy(Ask("CommandRequestSceneHierarchy", new CommandRequestSceneHierarchy().ConvertToJSON(), "CommandSendSceneHierarchy"));
			// The answer comes from the second explorer alone, since the first has been destroyed.
			Assert.Contains(hierarchy.GameObjects, g => g.Name == "SecondExplorer");
		}

		[Fact]
		public void ARequestWithoutACommandOrForAnotherPathGetsNoCommand()
		{
			using (var http = new HttpClient())
			{
				// A request on the explorer's path with no query, or with an empty j, gets
				// REQUEST_INVALID.
				Assert.Equal(FENVODORNetworkSDK.REQUEST_INVALID, http.GetStringAsync("http://localhost:" + port + window.Path).Result);
				Assert.Equal(FENVODORNetworkSDK.REQUEST_INVALID, http.GetStringAsync("http://localhost:" + port + window.Path + "?j=").Result);
				// Any other path gets a page whose text starts with "Example Games Network".
				Assert.StartsWith("Example Games Network", http.GetStringAsync("http://localhost:" + port + "/elsewhere").Result);
			}
		}
	}
}
