using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The dialogue-and-shop demo, played through the start program's commands.</summary>
	public class DemoTests : EngineTest
	{
		GameHost host;

		public DemoTests()
		{
			host = Start();
		}

		/// <summary>A start of the program at the demo: the game's and the dialogue engine's static state begin anew.</summary>
		static GameHost Start()
		{
			Restart();
			CMLDE.GameKeys = null;
			CMLDE.Language = string.Empty;
			var started = new GameHost();
			started.Boot("Demo");
			started.Execute("wait 0.1");
			return started;
		}

		string Play(params string[] commands)
		{
			foreach (string command in commands) Assert.Equal("", host.Execute(command));
			return host.Execute("screen");
		}

		int Gold { get { return CMLDE.GameKeys.Valuei("gold", "value"); } }

		/// <summary>Collects the coins and the sword in front of the player, then speaks to the merchant and agrees to trade.</summary>
		string OpenShop()
		{
			return Play("key K", "gui Continue", "key K", "gui Continue", "key L", "gui Continue");
		}

		[Fact]
		public void NearestItemIsFocusedAndKeysAndGlyphsActOnIt()
		{
			string screen = Play();
			Assert.Contains("button: Investigate\n  button: InteractOff\n  button: SpeakToOff\n  button: Collect", screen.Replace("\r", ""));

			Assert.DoesNotContain("Continue", Play("key I", "key L"));
			screen = Play("key J");
			Assert.Contains("label: A small pouch of gold coins.", screen);
			Assert.DoesNotContain("button: Investigate", screen);

			Assert.Contains("label: You pick up the gold coins.", Play("gui Continue", "gui Collect"));

			// out of reach nothing has focus: the sword stays on the ground
			GameObject.Find("Player").transform.position = new Vector3(50f, 0f, 0f);
			Assert.Contains("button: CollectOff", Play("gui Continue", "wait 0.1", "key K"));
			Assert.NotNull(GameObject.Find("Sword"));
		}

		[Fact]
		public void FirstStartCreatesTheProfileAndCollectingAddsToIt()
		{
			Assert.True(PlayerPrefs.HasKey("profile"));
			Assert.Equal(550, Gold);

			Play("key K", "gui Continue");
			Assert.Equal(600, Gold);
			Assert.Null(GameObject.Find("GoldCoins"));
			Assert.Contains("label: A short sword lies on the ground.", Play("key J"));
		}

		[Fact]
		public void ShopOpensByDialogueAndBuysAndSellsForGold()
		{
			string screen = OpenShop();
			Assert.Contains("label: Bob's Armoury", screen);
			Assert.Contains("label: Price: 150", screen);
			Assert.Contains("label: 0/3", screen);

			Assert.Contains("label: 0/1", Play("gui ", "gui ", "gui Buy item"));
			Assert.Equal(300, Gold);
			Assert.Equal(3, CMLDE.GameKeys.Valuei("Short_Sword", "value"));

			screen = Play("gui Sell...");
			Assert.Contains("label: Price: 50", screen);
			Assert.Contains("label: 0/2", Play("gui ", "gui Sell item"));
			Assert.Equal(350, Gold);
			Assert.Equal(2, CMLDE.GameKeys.Valuei("Short_Sword", "value"));

			// a quantity raised, then nothing of that kind to sell: selling does nothing
			Play("gui Buy...", "gui Farming", "gui ", "gui Sell...", "gui Sell item");
			Assert.Equal(350, Gold);
			Assert.Empty(errors);
		}

		[Fact]
		public void BuyIsRefusedWithoutEnoughGold()
		{
			OpenShop();
			// a quantity raised on one item, then another chosen: the total starts again at 0
			Assert.DoesNotContain("label: 150", Play("gui ", "gui Great Axe"));
			string screen = Play("gui ", "gui Buy item");
			Assert.Contains("label: Price: 675", screen);
			Assert.Contains("label: 0/1", screen);
			Assert.Equal(600, Gold);
			Assert.False(CMLDE.GameKeys.DoesHave("Great_Axe", 1, "value"));
		}

		[Fact]
		public void StockAndGoldAreKeptAfterARestart()
		{
			OpenShop();
			Play("gui ", "gui Buy item", "gui Leave shop");
			Assert.Equal(450, Gold);

			host = Start();
			Assert.Equal(450, Gold);
			Assert.Contains("label: 0/2", OpenShop());
		}

		[Fact]
		public void EquipListsOwnedWeaponsAndMountsOrUnmountsOne()
		{
			string screen = Play("key K", "gui Continue", "key K", "gui Continue", "gui Equip...");
			Assert.Contains("button: Short_Sword", screen);
			Assert.DoesNotContain("Long_Bow", screen);

			Transform hand = GameObject.Find("Player").transform.Find("RightHand");
			Play("gui Short_Sword");
			Assert.NotNull(hand.Find("Short_Sword(Clone)"));
			Play("gui Short_Sword");
			Assert.Equal(0, hand.childCount);
		}

		[Fact]
		public void PickedLanguageIsShownAndSpoken()
		{
			Assert.Contains("button: French", Play("gui Language: English"));
			string screen = Play("gui French");
			Assert.Contains("button: Language: French", screen);
			Assert.DoesNotContain("button: Spanish", screen);
			Assert.Contains("label: Une petite bourse de pièces d'or.", Play("key J"));
		}
	}
}
