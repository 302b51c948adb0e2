/*
 * Drives the MainMenu squad editor through a GameHost by clicking named widgets and advancing
 * simulated time. It then checks the labels, sprites, the CEP held in Globals and the PlayerStats
 * saved under the "player" PlayerPrefs key. Each test calls Boot first, then OpenSquad or
 * EditCrater, and dismisses the help dialog before clicking further. Tests that change Globals do
 * so after Boot and before the editor opens. Saved is read only after CloseEdit has left the
 * editor.
 */
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The squad editor of the MainMenu scene, played through its widgets.</summary>
	public class SquadEditorTests : EngineTest
	{
		/// <summary>
		/// Made anew by Boot, so every helper below needs Boot to have run first in the same test.
		/// </summary>
		GameHost host;

		void Boot()
		{
			host = new GameHost();
			host.Boot("MainMenu");
			// The helpers assume the menu is ready for clicks once these 3.5 simulated seconds
			// have passed.
			host.RunFor(3.5f);
		}

		/// <summary>
		/// Yields the localization key of the open GeneralMessage, or null when no such object
		/// exists, so tests can assert both which dialog is shown and that none is.
		/// </summary>
		string Dialog { get { GameObject d = GameObject.Find("GeneralMessage"); return d == null ? null : d.GetComponent<UILocalize>().key; } }
		void Click(string path) { Assert.Equal("", host.Execute("click " + path)); }
		void CloseDialog() { Click("GeneralOkButton"); }

		void OpenSquad()
		{
			Click("2-EditSquad");
			host.RunFor(1f);
		}

		[Fact]
		public void TheTurntableTurnsToTheNextAndPreviousCharacterAndShowsTheirAbout()
		{
			Boot();
			OpenSquad();
			Assert.Equal("tCharacterSelect", Dialog);
			CloseDialog();

			Click("CharNext");
			host.RunFor(1.5f);
			// One Next moves from quad 0 to 1, and the turntable's y angle is compared to 90
			// rounded to one decimal place.
			Assert.Equal(1, Object.FindObjectOfType<CharSelectController>().currentQuad);
			Assert.Equal(Localization.Localize("characterMash"), GameObject.Find("CharacterName").GetComponent<UILabel>().text);
			Assert.Equal(90f, GameObject.Find("TurnTable").transform.localEulerAngles.y, 1);
			Click("AboutCharacter");
			Assert.Equal(Localization.Localize("tipMash"), GameObject.Find("AboutText").GetComponent<UILabel>().text);
			Click("AboutClose");

			Click("CharPrev");
			host.RunFor(1.5f);
			Click("CharPrev");
			host.RunFor(1.5f);
			Assert.Equal(Localization.Localize("characterThumper"), GameObject.Find("CharacterName").GetComponent<UILabel>().text);

			// Escape leaves the squad screen so that OpenSquad can open it a second time.
			host.Execute("key Escape");
			host.RunFor(1f);
			OpenSquad();
			Assert.Null(Dialog);
		}

		/// <summary>
		/// Leaves the tCharacterEdit help dialog open, so callers must check or close it
		/// themselves.
		/// </summary>
		void EditCrater()
		{
			OpenSquad();
			CloseDialog();
			Click("EditCharacter");
		}

		/// <summary>
		/// Waits before and after BackButton; the saved PlayerStats is read only after this.
		/// </summary>
		void CloseEdit()
		{
			host.RunFor(0.5f);
			Click("BackButton");
			host.RunFor(1f);
		}

		/// <summary>
		/// Deserializes PlayerPrefs afresh on each read, so it shows what was written, not the live
		/// Globals.
		/// </summary>
		static PlayerStats Saved { get { return Storage.Deserialize<PlayerStats>(PlayerPrefs.GetString("player", string.Empty)); } }

		[Fact]
		public void EditingACharacterShowsTheirStatsAndClosingSavesTheChosenWeaponAndItem()
		{
			Boot();
			EditCrater();
			Assert.Equal("tCharacterEdit", Dialog);
			CloseDialog();
			Assert.Equal("4", GameObject.Find("StatRanged").GetComponent<UILabel>().text);
			Assert.Equal("40", GameObject.Find("StatHP").GetComponent<UILabel>().text);
			Assert.Equal("FG45_Rifle", GameObject.Find("WeaponSlot1/Icon").GetComponent<UISprite>().spriteName);
			Assert.Equal("FlashGrenade", GameObject.Find("ItemSlot1/Icon").GetComponent<UISprite>().spriteName);

			Click("WeaponSlot2");
			// While the second weapon slot is chosen, grid entry 02 is not offered at all.
			Assert.Null(GameObject.Find("WeaponGrid/02"));
			Click("WeaponGrid/05");
			Assert.Equal("0", GameObject.Find("PurchaseCost").GetComponent<UILabel>().text);
			Click("PurchaseYes");
			Assert.Equal("M310_Pistol", GameObject.Find("WeaponSlot2/Icon").GetComponent<UISprite>().spriteName);
			// Once the pistol is taken, the stepper's Previous refuses taps, and Execute returns
			// that message instead of an empty string.
			Assert.Equal("click: PrimaryWeaponStepper/Previous does not take taps now", host.Execute("click PrimaryWeaponStepper/Previous"));

			Click("ItemSlot1");
			Click("ItemToggle02");
			Click("PurchaseYes");
			Assert.Equal("APGGrenade", GameObject.Find("ItemSlot1/Icon").GetComponent<UISprite>().spriteName);

			Click("PrimaryWeaponStepper/Next");
			Assert.Equal("GPMG_MachineGun", GameObject.Find("PrimaryWeaponStepper/Label").GetComponent<UILabel>().text);

			CloseEdit();
			// The saved weapons stay rifle then pistol, even after the stepper showed
			// GPMG_MachineGun.
			Assert.Equal(new[] { WeaponModels.FG45_Rifle, WeaponModels.M310_Pistol }, Saved.playerCharacters[0].unitWeapons);
			Assert.Equal(ItemModels.APGGrenade, Saved.playerCharacters[0].unitItems[0]);
		}

		[Fact]
		public void CEPUnlocksTheSecondItemSlotAnItemACertificationAndAWeaponAndTheUnlocksAreKept()
		{
			Boot();
			// CEP is set after Boot, so the editor starts from 1000.
			Globals.myPlayerStats.playerCEP = 1000;
			EditCrater();
			CloseDialog();

			// The first click on the locked slot asks to unlock it; after ItemSlotYes, the second
			// click opens the item choice.
			Click("ItemSlot2");
			Click("ItemSlotYes");
			Click("ItemSlot2");
			Click("ItemToggle07");
			Assert.Equal("400", GameObject.Find("PurchaseCost").GetComponent<UILabel>().text);
			Click("PurchaseYes");
			// 1000 drops to 500 across the slot unlock and the 400-CEP item.
			Assert.Equal(500, Globals.myPlayerStats.playerCEP);

			Click("CertsButton");
			Click("CTCRow(Clone)/UnlockButton#10");
			Click("PurchaseYes");
			Click("CTCWindowClose");
			Click("WeaponSlot1");
			Click("WeaponGrid/03");
			Click("PurchaseYes");
			// 500 drops to 100 across the certification and the weapon bought with it.
			Assert.Equal(100, Globals.myPlayerStats.playerCEP);

			CloseEdit();
			PlayerStats saved = Saved;
			Assert.Equal(100, saved.playerCEP);
			Assert.False(saved.playerCharacters[0].unitItemSlotsLocked[1]);
			Assert.Equal(ItemModels.ArmorCL2, saved.playerCharacters[0].unitItems[1]);
			Assert.Contains(ItemModels.ArmorCL2, saved.unlockedItems);
			Assert.Contains(CTCModels.ctcMachineGun, saved.playerCharacters[0].unitCTCs);
			Assert.Equal(WeaponModels.GPMG_MachineGun, saved.playerCharacters[0].unitWeapons[0]);
		}

		[Fact]
		public void AFirstItemSlotLeftEmptyIsSavedEmpty()
		{
			Boot();
			Globals.myPlayerStats.playerCEP = 100;
			// The first slot is locked before the editor opens, so unlocking it leaves the slot
			// with no item, shown as item_null.
			Globals.myPlayerStats.playerCharacters[0].unitItemSlotsLocked[0] = true;
			EditCrater();
			CloseDialog();
			Click("ItemSlot1");
			Click("ItemSlotYes");
			Assert.Equal("item_null", GameObject.Find("ItemSlot1/Icon").GetComponent<UISprite>().spriteName);
			CloseEdit();
			Assert.False(Saved.playerCharacters[0].unitItemSlotsLocked[0]);
			Assert.Equal(ItemModels.Empty, Saved.playerCharacters[0].unitItems[0]);
		}

		[Fact]
		public void AnUnlockCostingMoreCEPThanThePlayerHasIsRefused()
		{
			Boot();
			Globals.myPlayerStats.playerCEP = 150;
			EditCrater();
			CloseDialog();
			Click("WeaponSlot1");
			// With only 150 CEP, this entry brings up noCEP and no PurchaseDialog, and nothing is
			// spent or unlocked.
			Click("WeaponGrid/07");
			Assert.Equal("noCEP", Dialog);
			Assert.Null(GameObject.Find("PurchaseDialog"));
			Assert.Equal(150, Globals.myPlayerStats.playerCEP);
			Assert.DoesNotContain(WeaponModels.RT41_Shotgun, Globals.myPlayerStats.unlockedWeapons);
		}

		[Fact]
		public void ASecondArmourIsRefused()
		{
			Boot();
			Globals.myPlayerStats.playerCEP = 2000;
			// Both armours are unlocked beforehand, so the refusal comes from the second-armour
			// rule and not from cost.
			Globals.myPlayerStats.unlockedItems.Add(ItemModels.ArmorCL1);
			Globals.myPlayerStats.unlockedItems.Add(ItemModels.ArmorCL2);
			EditCrater();
			CloseDialog();
			Click("ItemSlot1");
			Click("ItemToggle06");
			Click("ItemSlot2");
			Click("ItemSlotYes");
			Click("ItemSlot2");
			Click("ItemToggle07");
			Assert.Equal("noArmorTwice", Dialog);
			Assert.Equal("item_null", GameObject.Find("ItemSlot2/Icon").GetComponent<UISprite>().spriteName);
		}

		[Fact]
		public void APaidCEPPackAddsItsCEPAndClosesTheShop()
		{
			// Reads the private static flag that the buy click depends on.
			var paid = typeof(Unibiller).GetField("storeAcceptsPayment", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
			Boot();
			EditCrater();
			CloseDialog();
			Click("CEPBuyButton");
			paid.SetValue(null, true);
			// The finally block puts the flag back to false even when the click's assertion
			// throws.
			try { Click("IAPGrid/01/BuyButton"); }
			finally { paid.SetValue(null, false); }
			Assert.Equal("iapComplete", Dialog);
			Assert.Equal(1000, Saved.playerCEP);
			// After a completed purchase the shop grid has no children left.
			Assert.Equal(0, GameObject.Find("IAPGrid").transform.childCount);
		}
	}
}
