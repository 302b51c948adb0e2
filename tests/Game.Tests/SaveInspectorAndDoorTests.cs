/*
 * Drives the game through GameHost commands and checks what the player would see. The save test
 * boots the stats display scene and types a serialized PlayerStats into SaveInput, then text that
 * is no save, then clicks ClearButton, checking the label each time. The door test builds a door
 * by hand with a disabled slide tween, broadcasts door_open with a tag that doesn't match and then
 * one that does, and runs game time after each broadcast.
 */
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SaveInspectorTests : EngineTest
	{
		[Fact]
		public void TypedSaveIsShownAsTextAndClearEmptiesBoth()
		{
			var host = new GameHost();
			host.Boot("PlayerStatsDisplay");
			var manager = UnityEngine.Object.FindObjectOfType<PlayerStatsDisplayManager>();

			// The save text comes from the game's own serializer, so the display has to parse back
			// what Storage writes; only the CEP and difficulty lines are checked.
			string save = Storage.SerializeToString(new PlayerStats { playerCEP = 250, difficultyLevel = 1 });
			// Execute returns an empty string when a command runs without complaint, which is why
			// every call is compared with "".
			Assert.Equal("", host.Execute("type SaveInput " + save));
			Assert.Contains("CEP: 250\n", manager.textLabel.text);
			Assert.Contains("Difficulty (0=Normal,1=Hardcore): 1\n", manager.textLabel.text);
			// a text that is no save leaves no stats of the one before
			Assert.Equal("", host.Execute("type SaveInput not a save"));
			Assert.DoesNotContain("CEP: 250", manager.textLabel.text);

			Assert.Equal("", host.Execute("click ClearButton"));
			Assert.Equal("", manager.textLabel.text);
			Assert.Equal("", manager.inputBox.text);
		}
	}

	public class DoorTests : EngineTest
	{
		[Fact]
		public void OnlyTheDoorWithTheBroadcastTagSlidesOpen()
		{
			GameObject door = new GameObject("Door");
			TweenPosition slide = door.AddComponent<TweenPosition>();
			slide.to = new Vector3(0f, 0f, 5f);
			slide.duration = 1f;
			// The tween starts off, so the door stays at the origin where a new GameObject is
			// placed until something enables the tween.
			slide.enabled = false;
			Door script = door.AddComponent<Door>();
			script.doorMessageTagID = "gate";
			script.myTweenPosition = slide;
			var host = new GameHost();

			Messenger<string>.Broadcast("door_open", "hangar");
			// 1.5 s of game time is longer than the 1 s tween, so a slide started by the "hangar"
			// broadcast would have finished by now.
			host.RunFor(1.5f);
			Assert.Equal(Vector3.zero, door.transform.localPosition);

			Messenger<string>.Broadcast("door_open", "gate");
			host.RunFor(1.5f);
			Assert.Equal(new Vector3(0f, 0f, 5f), door.transform.localPosition);
			// After the matching broadcast has moved the door, the Door component is gone from the
			// object.
			Assert.Null(door.GetComponent<Door>());
		}
	}
}
