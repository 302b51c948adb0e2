/*
 * Drives the character screens: a four-position turntable for picking a character, an edit view
 * that shows and saves that character's weapons and items, and sub-windows for weapon, item,
 * certification and in-app purchase choices. currentQuad is the shared index into the name keys,
 * charList and Globals.myPlayerStats.playerCharacters. allowTurn blocks turning and entering edit
 * mode until the turntable is ready or a turn tween has finished. A turn starts two tweens whose
 * finish callbacks, enableTurn and updateCharLabel, swap the active model and restore the
 * controls. Sub-windows are chosen by the UI state string on TCTUIController, and their clips run
 * forward or backward through PlayAnimation.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// This is the control object for all the character editing, character selection, weapon assignment, CTCs and everything else character-based

public class CharSelectController : MonoBehaviour {
	
	public GameObject	UI3DScene;
	public GameObject 	UIPrimeController;
		/// <summary>
		/// Cached in Start from UIPrimeController; methods that call setCurrentUI or read currentUI
		/// through it need Start to have run first.
		/// </summary>
		private TCTUIController		UIPrimeScript;
	public GameObject 	UITargetCamera;

	public GameObject 	UICharacterEdit;
	public GameObject   UICTCWindow;
	public GameObject	AnchorLeft;
	public GameObject	AnchorRight;
	public GameObject 	turnTable;
	public GameObject 	infoBar;
	public GameObject 	CharacterSpotlight;
	public GameObject	ControlBar;
	public GameObject	CEPTotalLabels;
	public GameObject	CEPBuyButton;

	// Dialog window
	public GameObject purchaseDialogWindow;
	public UILabel purchaseDialogCostLabel;

	public GameObject purchaseItemSlotDialogWindow;

	public ItemSlotButton Item1Button;
	public ItemSlotButton Item2Button;
	/// <summary>
	/// Item slot that the next itemSelected call fills.
	/// </summary>
	public ItemSlotButton SelectedItemSlot;

	// Shoppe - Items
	public GameObject ItemEditWindow;
		public UIDraggablePanel itemListPanel;
		public GameObject[] ItemToggles;

	// Steppers
	public GameObject PrimaryWeaponStepper;
	public GameObject SecondaryWeaponStepper;

	// Weapons
	public WeaponSlotButton WeaponSlot1Button;
	public WeaponSlotButton WeaponSlot2Button;
	/// <summary>
	/// Weapon slot that WeaponSelected fills; null while no weapon window is open, and
	/// WeaponSelected then does nothing.
	/// </summary>
	public WeaponSlotButton SelectedWeaponSlot;
			
	public GameObject	weaponTogglePrefab;
	public GameObject	weaponToggleGrid;
	/// <summary>
	/// Holds the clones built by populateWeaponData so that weaponButtonSelected can filter them
	/// and ClearWeaponToggleList can destroy them.
	/// </summary>
	public BetterList<GameObject> weaponToggleList;
	public GameObject 	weaponEditWindow;
		
	// CTC Certifications
	public GameObject			ctcPrefab;
	public GameObject			ctcListGrid;
	/// <summary>
	/// Rebuilt as a new list on each PopulateCTCData call.
	/// </summary>
	public BetterList<GameObject>	ctcList;
	
	// IAP
	public GameObject 			iapEditWindow;
	public GameObject 			iapPrefab;
	public GameObject 			iapListGrid;
	/// <summary>
	/// Stays null until the first PopulateIAPData call, which is why ClearIAPData checks for null.
	/// </summary>
	public BetterList<GameObject>	iapList;
	
	// About
	public GameObject			aboutWindow;
	public UILocalize 			aboutTitleLocalize;
	public UILocalize 			aboutLocalize;

	// Title
	public GameObject 			UITitles;

	// Nav Buttons
	public	UIButton			buttCharNext;
	public	UIButton			buttCharPrev;
	
	// Label
	public	UILabel				labelCharacterName;
	public	UILocalize		  	labelCharacterNameLocalize;
	public	GameObject			objCharLabel;

	
	/// <summary>
	/// Selected character index, kept in 0..3 by the wrap-around in the next/previous handlers, and
	/// used to index dataCharacter, characterAboutKeys, charList and playerCharacters alike.
	/// </summary>
	public	int				currentQuad = 0;
	private	string[]		dataCharacter;
	private string[]		characterAboutKeys;
	/// <summary>
	/// Seconds the turntable tween takes for each 90-degree step.
	/// </summary>
	private	float			turnTime = 0.8f;
	public	Quaternion		turnQCW;
	public	Quaternion		turnQCCW;
	/// <summary>
	/// False by default, so turning and characterEditSelected are ignored until initTurnTable or
	/// enableTurn sets it.
	/// </summary>
	private bool			allowTurn;
	/// <summary>
	/// Either "next" or "previous"; enableTurn reads it to re-enable only the arrow button that the
	/// turn disabled.
	/// </summary>
	private string			lastDirection;
	
	public GameObject[]		charList;
	public GameObject		currentModel;
	private Spin			spinScript;
	private CapsuleCollider ModelSpinCollider;
	
	private GameObject		previousModel;
	/// <summary>
	/// Y rotation that the selected model is snapped to: 60 degrees in edit view, 0 elsewhere.
	/// </summary>
	public Quaternion		targetRotation;
	

	public UIButton[]		UIListCharacterSelectControls;
	
	
	HeaderController		titleScript;
	
	public UILabel			statRanged;
	public UILabel			statMelee;
	public UILabel			statSensorRadius;
	public UILabel			statHP;
	
	public UILabel			primaryWeaponName;
	public UILabel			secondaryWeaponName;
	
	public UILocalize		characterName;
	
	private string[]		TitleCharEdit;
	private string[]		TitleCharSelect;

	// Use this for initialization
	void Start () {
		// UI3DScene and UITitles are overwritten with the TCTUIController's references, so values
		// set in the inspector for them are not used.
		UI3DScene = UIPrimeController.GetComponent<TCTUIController>().UI3DScene;
		UITitles = UIPrimeController.GetComponent<TCTUIController>().UITitles;
		// initData must come first because refreshDisplay indexes dataCharacter.
		initData();
		refreshDisplay();
		titleScript = UITitles.GetComponent<HeaderController>();
		
		UIPrimeScript = UIPrimeController.GetComponent<TCTUIController>();
		
		 
			// The purchase button is hidden when Globals.primeVersion is true.
			CEPBuyButton.SetActive(!Globals.primeVersion);	
		

	}

	//This is done every time the charactedit opens
	void UpdateCharacterStatsDisplay()
	{
		//update Character stats
		statRanged.text     = Globals.myPlayerStats.playerCharacters[currentQuad].attackRanged.ToString();
			// Each label shows the stat of the character at currentQuad as plain text.
			statMelee.text      = Globals.myPlayerStats.playerCharacters[currentQuad].attackMelee.ToString();
			statSensorRadius.text     = Globals.myPlayerStats.playerCharacters[currentQuad].sensorRadius.ToString();
			statHP.text     = Globals.myPlayerStats.playerCharacters[currentQuad].MaxHitPoints.ToString();
			
			characterName.key = Globals.myPlayerStats.playerCharacters[currentQuad].unitName;
			characterName.Localize();
		
		// unitWeapons holds weapon model values used as indices into Globals.weaponModels; slot 0
		// goes to the first button and slot 1 to the second.
		WeaponSlot1Button.UpdateIcon(Globals.weaponModels[Globals.myPlayerStats.playerCharacters[currentQuad].unitWeapons[0]].GetComponent<WeaponStats>());
		WeaponSlot2Button.UpdateIcon(Globals.weaponModels[Globals.myPlayerStats.playerCharacters[currentQuad].unitWeapons[1]].GetComponent<WeaponStats>());
			
		//PullWeapons in weapon editor
		WeaponButtonController[] weaponButtons = weaponEditWindow.GetComponentsInChildren<WeaponButtonController>(true);
		foreach(WeaponButtonController button in weaponButtons)
		{
			// Because of the else-if, a button that matches slot 0 is never also linked to slot 1.
			if(button.myStats.weaponModel == Globals.myPlayerStats.playerCharacters[currentQuad].unitWeapons[0])
			{
				WeaponSlot1Button.UpdateAssociatedItem(button);
			}
			else if(button.myStats.weaponModel == Globals.myPlayerStats.playerCharacters[currentQuad].unitWeapons[1])
			{
				WeaponSlot2Button.UpdateAssociatedItem(button);
			}
				
		}
		
		//Pull Items
		ItemStats item1Stats = null;
		// A locked slot gets a null icon; an unlocked slot holding Empty or Locked also gets null,
		// since those values have no entry to look up in Globals.itemModels.
		if(Globals.myPlayerStats.playerCharacters[currentQuad].unitItemSlotsLocked[0])
		    Item1Button.optionLocked = true;
		else
		{
			Item1Button.optionLocked = false;
			if(Globals.myPlayerStats.playerCharacters[currentQuad].unitItems[0] != ItemModels.Empty && Globals.myPlayerStats.playerCharacters[currentQuad].unitItems[0] != ItemModels.Locked)
				item1Stats = Globals.itemModels[Globals.myPlayerStats.playerCharacters[currentQuad].unitItems[0]].GetComponent<ItemStats>();
			
		}
		Item1Button.updateIcon(item1Stats);
		
		ItemStats item2Stats = null;
		if(Globals.myPlayerStats.playerCharacters[currentQuad].unitItemSlotsLocked[1])
		    Item2Button.optionLocked = true;
		else
		{
			Item2Button.optionLocked = false;
			if(Globals.myPlayerStats.playerCharacters[currentQuad].unitItems[1] != ItemModels.Empty && Globals.myPlayerStats.playerCharacters[currentQuad].unitItems[1] != ItemModels.Locked)
				item2Stats = Globals.itemModels[Globals.myPlayerStats.playerCharacters[currentQuad].unitItems[1]].GetComponent<ItemStats>();
		}
		Item2Button.updateIcon(item2Stats);
		
	}
	
	/// <summary>
	/// Writes the slot buttons back into the character at currentQuad and then asks for a save;
	/// closeCharacterEdit calls it before leaving edit view.
	/// </summary>
	void UpdateCharacterStats()
	{
		// Weapons - Make sure to follow Rank Order lowest to highest
		Globals.myPlayerStats.playerCharacters[currentQuad].unitWeapons[0] = WeaponSlot1Button.myStats.weaponModel;
		Globals.myPlayerStats.playerCharacters[currentQuad].unitWeapons[1] = WeaponSlot2Button.myStats.weaponModel;
		
		// Item 1
		Globals.myPlayerStats.playerCharacters[currentQuad].unitItemSlotsLocked[0] = Item1Button.optionLocked;
			// When the slot is locked, unitItems[0] is left as it was; an unlocked slot with no
			// item is stored as Empty.
			if(!Item1Button.optionLocked && Item1Button.itemStats != null) 
				Globals.myPlayerStats.playerCharacters[currentQuad].unitItems[0]= Item1Button.itemStats.itemModel;
			else if(!Item1Button.optionLocked)
				Globals.myPlayerStats.playerCharacters[currentQuad].unitItems[0]= ItemModels.Empty;
			

		// Item 2
		Globals.myPlayerStats.playerCharacters[currentQuad].unitItemSlotsLocked[1] = Item2Button.optionLocked;
		// Same rule as item 1, written as a nested if.
		if(!Item2Button.optionLocked)
		{
			if(Item2Button.itemStats != null)
				Globals.myPlayerStats.playerCharacters[currentQuad].unitItems[1] = Item2Button.itemStats.itemModel;
			else
				Globals.myPlayerStats.playerCharacters[currentQuad].unitItems[1] = ItemModels.Empty;
		}

		// The save is requested by message rather than a direct call, so whatever listens for
		// "globals_save_player" does the writing.
		Messenger.Broadcast("globals_save_player");
	}
	
	public void openCharacterSelect()
	{
		UIPrimeScript.setCurrentUI("Character-Select");
		titleScript.updateText(TitleCharSelect);
		PlayAnimation(true, "cSelect_headerRefresh", UITitles.animation);
		PlayAnimation(true, "cSelect_turntableIntro", UI3DScene.animation);
		PlayAnimation(true, "cSelect_controlBar", ControlBar.animation);
		
		UIEnabled(UIListCharacterSelectControls, true);

		PlayAnimation(true, "cSelect_navLeft", AnchorLeft.animation);
		PlayAnimation(true, "cSelect_navRight", AnchorRight.animation);
		
		// StartGame is shown only when a mission is set.
		if(Globals.currentMission != null)
		{
			ControlBar.transform.Find("StartGame").gameObject.SetActive(true);
		}
		else
		{
			ControlBar.transform.Find("StartGame").gameObject.SetActive(false);
		}
		
		//GeneralDialogtCharacterSelect
		if(PlayerPrefs.GetInt("characterSelectSeen", 0) == 0)
		{
			UIPrimeController.SendMessage("ShowGeneralDialog", "tCharacterSelect");
			PlayerPrefs.SetInt("characterSelectSeen", 1);
			PlayerPrefs.Save();
		}
	}
	
	public void closeCharacterSelect()
	{
		// Stops the spin and clears allowTurn before the exit animations start.
		closeTurnTable();
		
		PlayAnimation(false, "cSelect_turntableIntro", UI3DScene.animation);
		PlayAnimation(false, "cSelect_controlBar", ControlBar.animation);
		
		// UI Elements
		UIEnabled(UIListCharacterSelectControls, false);


		PlayAnimation(false, "cSelect_navLeft", AnchorLeft.animation);
		PlayAnimation(false, "cSelect_navRight", AnchorRight.animation);
		
		// Notifies the prime controller after all close animations have been started.
		UIPrimeScript.characterSelectClosed();
	}
	
	void initData()
	{
		// The four entries here and in characterAboutKeys share one order, so index 2 gives both
		// the name key and the tip key for the same character.
		dataCharacter = new string[]	{"characterCrater", "characterMash", "characterRoach", "characterThumper" };
		TitleCharEdit = new string[]	{"titleCharacter", "titleEdit"};
		TitleCharSelect = new string[]	{"titleCharacter", "titleSelect"};
		
		characterAboutKeys = new string[] {"tipCrater", "tipMash", "tipRoach", "tipThumper"};
	}
	
	/// <summary>
	/// Only relabels; the turntable model is swapped in enableTurn.
	/// </summary>
	void refreshDisplay()
	{
		labelCharacterNameLocalize.key = dataCharacter[currentQuad];
		labelCharacterNameLocalize.Localize();
	}
	
	void ShowCharacterAbout()
	{
		aboutWindow.SetActive(true);
		// The title reuses the name key, and the body text comes from the tip key at the same
		// index.
		aboutTitleLocalize.key = dataCharacter[currentQuad];
		aboutLocalize.key = characterAboutKeys[currentQuad];
		aboutTitleLocalize.Localize();
		aboutLocalize.Localize();
	}

	void AboutClose()
	{
		aboutWindow.SetActive(false);
	}
	
	/// <summary>
	/// A null controller passes the checks and clears the selected slot, since its icon is then
	/// updated with null.
	/// </summary>
	public void itemSelected(ItemButtonController controller)
	{
		bool showDialog = false;
		ItemStats itemStats = null;
		
		if(controller != null)
		{
			itemStats = controller.itemStats;
		
			// Armor may be in only one slot: picking armor for slot 1 while slot 2 already holds
			// armor shows "noArmorTwice" and nothing is assigned, but replacing armor in the same
			// slot is allowed.
			if(itemStats.itemType == ItemTypes.Armor)
			{
				if(SelectedItemSlot == Item1Button)
				{
					if(Item2Button.itemStats != null && Item2Button.itemStats.itemType == ItemTypes.Armor)
						showDialog = true;
				}
				else if(SelectedItemSlot == Item2Button)
				{
					if(Item1Button.itemStats != null && Item1Button.itemStats.itemType == ItemTypes.Armor)
						showDialog = true;
				}
				if(showDialog)
				{
					UIPrimeController.SendMessage("ShowGeneralDialog", "noArmorTwice");
				}
			}
			else if(Item1Button.itemStats != null && Item1Button.itemStats.itemModel == itemStats.itemModel)
				showDialog = true;
			else if(Item2Button.itemStats != null && Item2Button.itemStats.itemModel == itemStats.itemModel)
				showDialog = true;
		}
		
		// Only when no rule was hit does the slot take the item's icon and controller.
		if(!showDialog)
		{
			SelectedItemSlot.updateIcon(itemStats);
			SelectedItemSlot.updateAssociatedItem(controller);
		}
	}
	
	public void WeaponSelected(WeaponButtonController controller)
	{
		if(controller != null && SelectedWeaponSlot != null)
		{
			SelectedWeaponSlot.UpdateIcon(controller.myStats);
			SelectedWeaponSlot.UpdateAssociatedItem(controller);
		}
		
	}
	
	// Character Edit Scene -> Item Editing 
	public void popItemData(ItemStats[] itemStats)
	{
		// Loops over itemStats.Length, so ItemToggles needs at least that many entries; extra
		// toggles keep their old data.
		for(int i=0; i<itemStats.Length; i++)
		{
			ItemToggles[i].GetComponent<ItemButtonController>().popData(itemStats[i], i);
		}
	}
	
	// New Character Edit -> Weapon Editing 
	public void populateWeaponData(BetterList<WeaponStats> stats)
	{
		WindowManager myWindow = weaponEditWindow.GetComponent<WindowManager>();
		// CheckList is resized to the new count, so WindowManager only tracks the toggles built in
		// this call.
		myWindow.CheckList = new UICheckbox[stats.size];
			weaponToggleList = new BetterList<GameObject>();
		for(int i=0; i<stats.size; i++)
		{	
			// Get the grid and build the weapons as children.
			GameObject clone = NGUITools.AddChild(weaponToggleGrid, weaponTogglePrefab);
			clone.GetComponent<WeaponButtonController>().popData(stats[i], i);
			weaponToggleList.Add(clone);
			myWindow.CheckList[i] = clone.GetComponent<UICheckbox>();
			// Names are zero-padded to two digits, so 3 becomes "03" and 12 becomes "12", which
			// keeps alphabetical order equal to build order up to 99.
			clone.name = "0";
			
			if(i > 9) clone.name = i.ToString();
			else clone.name += i.ToString();
			
		}
		// Laid out once after all children are added rather than after each one.
		weaponToggleGrid.GetComponent<UIGrid>().Reposition();
	}
	public void ClearWeaponToggleList()
	{
		foreach(GameObject weaponButton in weaponToggleList)
		{
			// Unity destroys these at the end of the frame, while the list is cleared at once.
			Destroy(weaponButton);
		}
		weaponToggleList.Clear();
	}
	
	public void PopulateCTCData()
	{
		ctcList = new BetterList<GameObject>();
		// Keys are copied into a list first; the order of the buttons follows the dictionary's key
		// enumeration.
		List<CTCModels> ctcKeys = Globals.ctcCostList.Keys.ToList();
		
		foreach(CTCModels ctcm in ctcKeys)
		{
			// None is a key in the cost table but gets no button.
			if(ctcm != CTCModels.None)
			{
				GameObject clone = NGUITools.AddChild(ctcListGrid, ctcPrefab);
				CTCController	CTCscrpt = clone.GetComponent<CTCController>();
				CTCscrpt.ctcModel = ctcm;
				CTCscrpt.ctcCost = Globals.ctcCostList[ctcm];
				ctcList.Add(clone);
			}
		}
	}

	
	// ***************** IAP Controller Data ***************** //
	public void PopulateIAPData()
	{
		// An empty store is logged to GA and reported to the player, but the method still goes on
		// and builds an empty list.
		if(IAPManager.AllPurchasableItems().Length == 0)
		{
			GA.API.Quality.NewErrorEvent("IAP Error", IAPManager.errorDesc, 0f, 0f, 0f);
			UIPrimeController.SendMessage("ShowErrorMessage", IAPManager.errorCode);
			UIPrimeController.SendMessage("ShowGeneralDialog", "noIAPAvailable");
		}
		iapList = new BetterList<GameObject>();
		int internalNumber = 0;
		foreach(PurchasableItem item in IAPManager.AllPurchasableItems())
		{
			// Non-consumable items already bought are skipped, so only items still for sale get a
			// button.
			if(item.PurchaseType == PurchaseType.NonConsumable && IAPManager.GetPurchaseCountByPurchase(item) > 0)
				continue;

			GameObject clone = NGUITools.AddChild(iapListGrid, iapPrefab) as GameObject;
			IAPItemController iapController = clone.GetComponent<IAPItemController>();
			iapController.product = item;
			// internalNumber counts only buttons actually added, so names run "00", "01", ... with
			// no gaps even when items are skipped.
			clone.name = internalNumber.ToString("00");
			iapList.Add(clone);
			internalNumber++;
		}
		iapListGrid.GetComponent<UIGrid>().Reposition();
		// Scrolls the panel that holds the grid back to its start.
		iapListGrid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
	}
	
	void ClearIAPData()
	{
		if(iapList != null)
		{
			foreach(GameObject iapItem in iapList)
			{
				Destroy(iapItem);
			}
			iapList.Clear();
		}
	}

	/// <summary>
	/// true hides every character mesh and then shows currentModel again; false shows all of them.
	/// </summary>
	void hideUnselected(bool _hide)
	{
		CharController model;
		
		if(_hide == false)
		{
			for(int i=0; i<charList.Length; i++)
			{
				model = charList[i].GetComponent<CharController>();
				model.CharacterMesh.renderer.enabled = true;				
			}
		}
		else if(_hide == true)
		{
			for(int i=0; i<charList.Length; i++)
			{
				model = charList[i].GetComponent<CharController>();
				model.CharacterMesh.renderer.enabled = false;				
			}
			
			// Show Selected
			model = currentModel.GetComponent<CharController>();
			model.CharacterMesh.renderer.enabled = true;
		}
	}
	
	/// <summary>
	/// Sets isEnabled on every button in the list; an empty array does nothing.
	/// </summary>
	public void UIEnabled(UIButton[] _list, bool _enabled)
	{
		for(int i=0; i<_list.Length; i++)
		{
			_list[i].isEnabled = _enabled;
		}
	}

	
	/// <summary>
	/// Example: from currentQuad 0 the index wraps to 3, so the turntable turns to 270 degrees.
	/// </summary>
	public void previousCharacterSelected()	
	{ 
		if (allowTurn == true)
		{
			// All controls and the arrow are disabled here; updateCharLabel re-enables the list
			// after the label fade, and enableTurn re-enables this arrow after the turn.
			UIEnabled(UIListCharacterSelectControls, false);

			lastDirection = "previous";
			buttCharPrev.isEnabled = false;
			allowTurn = false;
			
			if (currentQuad > 0)
			{
				currentQuad--;
			}
			else
			{
				currentQuad = dataCharacter.Length - 1;
			}
			
			PlayAnimation(true, "cSelect_nudge", UITargetCamera.animation);
			PlayAnimation(true, "cSelect_infoBarRefresh", infoBar.animation);

			// Each character sits 90 degrees apart, so the target angle is currentQuad * 90.
			turnQCCW = Quaternion.Euler(0, (currentQuad * 90), 0);
		
			// enableTurn runs when this rotation tween ends and hands the spin and collider to the
			// new model.
			TweenRotation tr = TweenRotation.Begin(turnTable, turnTime, turnQCCW);
				tr.eventReceiver = gameObject;
				tr.callWhenFinished = "enableTurn";

			// The name label fades out while the turntable turns; updateCharLabel swaps the text
			// and fades it back in.
			TweenAlpha ta = TweenAlpha.Begin(objCharLabel, 0.5f, 0);
				ta.eventReceiver = gameObject;
				ta.callWhenFinished = "updateCharLabel";
		}
		
	}
	
	/// <summary>
	/// Mirrors previousCharacterSelected: from index 3 it wraps to 0, which turns the table back to
	/// 0 degrees.
	/// </summary>
	public void nextCharacterSelected()
	{
		if (allowTurn == true)
		{
			UIEnabled(UIListCharacterSelectControls, false);

			lastDirection = "next";	
			buttCharNext.isEnabled = false;
			allowTurn = false;
			
			if (currentQuad < dataCharacter.Length - 1)
			{
				currentQuad++;
			}
			else
			{
				currentQuad = 0;
			}
			
			PlayAnimation(true, "cSelect_nudge", UITargetCamera.animation);
			PlayAnimation(true, "cSelect_infoBarRefresh", infoBar.animation);

			turnQCW = Quaternion.Euler(0, (currentQuad * 90), 0);
			
			TweenRotation tr = TweenRotation.Begin(turnTable, turnTime, turnQCW);
				tr.eventReceiver = gameObject;
				tr.callWhenFinished = "enableTurn";

			TweenAlpha ta = TweenAlpha.Begin(objCharLabel, 0.5f, 0);
				ta.eventReceiver = gameObject;
				ta.callWhenFinished = "updateCharLabel";
		}
		
	}
	
	/// <summary>
	/// Ignored while a turn is running or before initTurnTable, since currentModel may not match
	/// currentQuad until enableTurn has run.
	/// </summary>
	public void characterEditSelected()
	{
		if(allowTurn == false) return;
		
		// Fills the edit panel from saved data before the panel animates in.
		UpdateCharacterStatsDisplay();
		CEPTotalLabels.SetActive(true);

		PlayAnimation(false, "cSelect_controlBar", ControlBar.animation);
		PlayAnimation(true, "charTable_shift", turnTable.animation);
		
		targetRotation = Quaternion.Euler(0, 60, 0);
		SnapSelectedCharacter(targetRotation);

		PlayAnimation(true, "cSelect_headerRefresh", UITitles.animation);

		PlayAnimation(false, "cSelect_navLeft", AnchorLeft.animation);
		PlayAnimation(false, "cSelect_navRight", AnchorRight.animation);
		
		Transform parentObj;
		// The selected-model animation plays on the model's grandparent transform, so charList
		// entries need at least two levels of parents.
		parentObj = currentModel.transform.parent.parent;
		
		PlayAnimation(true, "cSelect_modelSelected", parentObj.animation);
		PlayAnimation(true, "cSelect_lightEdit", CharacterSpotlight.animation);
		
		// Element 1 of the edit title is swapped for the character's name key on every entry.
		TitleCharEdit[1] = dataCharacter[currentQuad];
		titleScript.updateText(TitleCharEdit);
		
		UIEnabled(UIListCharacterSelectControls, false);
		
		hideUnselected(true);
		
		PlayAnimation(true, "cEdit_window", UICharacterEdit.animation);
		UIPrimeController.GetComponent<TCTUIController>().toggleBackButton(Vector3.zero);
		UIPrimeController.SendMessage("setCurrentUI", "Character-Edit", SendMessageOptions.DontRequireReceiver);
		if(PlayerPrefs.GetInt("characterEditSeen", 0) == 0)
		{
			UIPrimeController.SendMessage("ShowGeneralDialog", "tCharacterEdit");
			PlayerPrefs.SetInt("characterEditSeen", 1);
			PlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Saves the edited slots first, then reverses each animation that characterEditSelected played
	/// forward.
	/// </summary>
	public void closeCharacterEdit()
	{
		UpdateCharacterStats();
		CEPTotalLabels.SetActive(false);

		PlayAnimation(true, "cSelect_controlBar", ControlBar.animation);
		PlayAnimation(false, "charTable_shift", turnTable.animation);
		PlayAnimation(true, "cSelect_headerRefresh", UITitles.animation);

		// Nav Buttons
		PlayAnimation(true, "cSelect_navLeft", AnchorLeft.animation);
		PlayAnimation(true, "cSelect_navRight", AnchorRight.animation);
		
		Transform parentObj;
		parentObj = currentModel.transform.parent.parent;
		
		PlayAnimation(false, "cSelect_modelSelected", parentObj.animation);
		
		PlayAnimation(false, "cSelect_lightEdit", CharacterSpotlight.animation);
		
		// Turns the model back to face 0 degrees, undoing the 60-degree snap.
		targetRotation = Quaternion.Euler(0, 0, 0);
		SnapSelectedCharacter(targetRotation);
		
		titleScript.updateText(TitleCharSelect);
		
		UIEnabled(UIListCharacterSelectControls, true);
		hideUnselected(false);
		
		PlayAnimation(false, "cEdit_window", UICharacterEdit.animation);
	}
	
	
	void titlesRefreshed()
	{
		PlayAnimation(false, "cSelect_headerRefresh", UITitles.animation);
	}
	
	/// <summary>
	/// Makes charList[currentQuad] the spinning model with its collider on, then allows turning.
	/// </summary>
	public void initTurnTable()
	{
		currentModel = charList[currentQuad];
		
		spinScript = currentModel.GetComponent<Spin>();
		spinScript.rotationsPerSecond = new Vector3(0, 0.01f, 0);
		
		PlayAnimation(true, "Take 001", currentModel.animation);
		PlayAnimation(false, "cSelect_infoBarRefresh", infoBar.animation);
		PlayAnimation(true, "cSelect_lightFlash", CharacterSpotlight.animation);
		
		ModelSpinCollider = currentModel.transform.parent.GetComponent<CapsuleCollider>();
		ModelSpinCollider.enabled = true;
		
		// Allow turning
		allowTurn = true;
	}
	
	/// <summary>
	/// Leaves the collider of currentModel as it is; only the spin and allowTurn are reset.
	/// </summary>
	public void closeTurnTable()
	{
		allowTurn = false;
		
		spinScript = currentModel.GetComponent<Spin>();
		spinScript.rotationsPerSecond = new Vector3(0, 0, 0);
		
		targetRotation = Quaternion.Euler(0, 0, 0);
		SnapSelectedCharacter(targetRotation);
	}
	
	public void SnapSelectedCharacter(Quaternion _snapValue)
	{
		// Half-second ease-in-out tween on currentModel toward the given rotation.
		TweenRotation tr = TweenRotation.Begin(currentModel, 0.5f, _snapValue);
		tr.method = UITweener.Method.EaseInOut;
	}
	
	/// <summary>
	/// Runs as the turntable tween's finish callback; currentModel is still the old model on entry
	/// and is replaced by charList[currentQuad] partway through.
	/// </summary>
	public void enableTurn()
	{
		spinScript = currentModel.GetComponent<Spin>();
		spinScript.rotationsPerSecond = new Vector3(0, 0, 0);
		
		// The old model is stopped, turned back to 0 degrees and loses its collider before the new
		// one takes over.
		previousModel = currentModel;
		targetRotation = Quaternion.Euler(0, 0, 0);
		
		
		TweenRotation tr = TweenRotation.Begin(previousModel, 0.5f, targetRotation);
		tr.method = UITweener.Method.EaseInOut;
		
		ModelSpinCollider = previousModel.transform.parent.GetComponent<CapsuleCollider>();
		ModelSpinCollider.enabled = false;
		
		currentModel = charList[currentQuad];
		
		spinScript = currentModel.GetComponent<Spin>();
		spinScript.rotationsPerSecond = new Vector3(0, 0.01f, 0);
		
		PlayAnimation(true, "Take 001", currentModel.animation);
		PlayAnimation(false, "cSelect_infoBarRefresh", infoBar.animation);
		PlayAnimation(true, "cSelect_lightFlash", CharacterSpotlight.animation);
		
		ModelSpinCollider = currentModel.transform.parent.GetComponent<CapsuleCollider>();
		ModelSpinCollider.enabled = true;
		
		// Allow turning
		allowTurn = true;
		
		switch(lastDirection)
		{
			case "next":
				buttCharNext.isEnabled = true;
				break;
			
			case "previous":
				buttCharPrev.isEnabled = true;
				break;
		}
	}
	
	/// <summary>
	/// Runs as the label fade-out callback, so the new name appears only once the label is
	/// invisible.
	/// </summary>
	public void updateCharLabel()
	{
		UIEnabled(UIListCharacterSelectControls, true);

		refreshDisplay();
		TweenAlpha.Begin(objCharLabel, 0.5f, 1);
	}
	
	// Shoppe - Item Editor
	public void itemButtonSelected()
	{
		// Each toggle drops its highlight, and the lock icon and cost show only for items missing
		// from unlockedItems.
		for(int i=0; i<ItemToggles.Length; i++)
		{
			ItemButtonController ibController = ItemToggles[i].GetComponent<ItemButtonController>();
			ibController.selectedToggleStateBackground.enabled = false;
			ItemStats quickStat = ibController.itemStats;
			
			bool isUnlocked = Globals.myPlayerStats.unlockedItems.Contains(quickStat.itemModel);
			
			ItemToggles[i].transform.Find("LockIcon").gameObject.SetActive(!isUnlocked);
			ItemToggles[i].transform.Find("ItemCEPCost").gameObject.SetActive(!isUnlocked);
			
			ibController.UpdateCTC();
		}
        // Resets the list's scroll position to its start before the window opens.
        itemListPanel.ResetPosition();
		UIPrimeScript.setCurrentUI("Character-ItemSelect");
		
		UIControlManager cemController = UICharacterEdit.GetComponentInChildren<UIControlManager>();
		cemController.disableControls();
		UIPrimeController.GetComponent<TCTUIController>().toggleBackButton(Vector3.zero);
		
		PlayAnimation(true, "cEdit_windowNudge", UICharacterEdit.animation);
		PlayAnimation(true, "cItemEdit_window", ItemEditWindow.animation);
		
		// The edit window is faded to alpha 0.2 behind the sub-window; CloseWindowSelected fades
		// it back to 1.
		TweenAlpha CEditTA = TweenAlpha.Begin(UICharacterEdit, 0.7f, 0.2f);
			CEditTA.method = UITweener.Method.EaseOut;
	}
	
	public void weaponButtonSelected()
	{
		bool primary = false;
		// Slot 1 lists primary weapons only; any other slot, including null, lists secondary ones.
		if(SelectedWeaponSlot == WeaponSlot1Button) primary = true;
		
		// Set up custom stuff
		for(int i=0; i<weaponToggleList.size; i++)
		{
			WeaponButtonController wbController = weaponToggleList[i].GetComponent<WeaponButtonController>();
			wbController.selectedToggleStateBackground.enabled = false;
			WeaponStats quickStat = wbController.myStats;
			// Toggles whose primaryWeapon flag does not match the slot are deactivated rather than
			// destroyed.
			if(quickStat.primaryWeapon == primary)
			{
				NGUITools.SetActive(weaponToggleList[i], true);
			}
			else
			{
				NGUITools.SetActive(weaponToggleList[i], false);
			}
			bool isUnlocked = Globals.myPlayerStats.unlockedWeapons.Contains(quickStat.weaponModel);
			
			weaponToggleList[i].transform.Find("LockIcon").gameObject.SetActive(!isUnlocked);
			weaponToggleList[i].transform.Find("WeaponCEPCost").gameObject.SetActive(!isUnlocked);
			
			wbController.UpdateCTC();
		}
		
   		// Relaid out after the active set changes, then scrolled back to the start.
   		weaponToggleGrid.GetComponent<UIGrid>().Reposition();
        weaponToggleGrid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
		UIPrimeScript.setCurrentUI("Character-WeaponSelect");
		
		UIControlManager cemController = UICharacterEdit.GetComponentInChildren<UIControlManager>();
		cemController.disableControls();
		UIPrimeController.GetComponent<TCTUIController>().toggleBackButton(Vector3.zero);
		
		PlayAnimation(true, "cEdit_windowNudge", UICharacterEdit.animation);
		PlayAnimation(true, "cItemEdit_window", weaponEditWindow.animation);
		
		TweenAlpha CEditTA = TweenAlpha.Begin(UICharacterEdit, 0.7f, 0.2f);
			CEditTA.method = UITweener.Method.EaseOut;
	
	}
	
	/// <summary>
	/// If IAPManager is not initialized, the error is logged and shown, and no window opens.
	/// </summary>
	void IAPButtonSelected()
	{
		if(!IAPManager.isInitialized)
		{
			GA.API.Quality.NewErrorEvent("IAP Error", IAPManager.errorDesc, 0f, 0f, 0f);
			UIPrimeController.SendMessage("ShowErrorMessage", IAPManager.errorCode);
			UIPrimeController.SendMessage("ShowGeneralDialog", "noIAPAvailable");
			return;
		}
		
		// Closes whichever sub-window is open so the IAP window replaces it; from the edit view it
		// dims the edit window the way the other sub-windows do.
		switch(UIPrimeScript.currentUI)
		{
		case "Character-WeaponSelect":
			PlayAnimation(false, "cItemEdit_window", weaponEditWindow.animation);
			SelectedWeaponSlot = null;
			break;
		case "Character-ItemSelect":
			PlayAnimation(false, "cItemEdit_window", ItemEditWindow.animation);
			break;
		case "Character-CTCSelect":
			PlayAnimation(false, "CTCWindowTransition", UICTCWindow.animation);
			break;
		case "Character-IAPSelect":
			// Pressing the button while the IAP window is open closes it instead of rebuilding it.
			CloseWindowSelected();
			return;
		case "Character-Edit":
			UIControlManager cemController = UICharacterEdit.GetComponentInChildren<UIControlManager>();
			cemController.disableControls();
			UIPrimeController.GetComponent<TCTUIController>().toggleBackButton(Vector3.zero);
			PlayAnimation(true, "cEdit_windowNudge", UICharacterEdit.animation);
			TweenAlpha CEditTA = TweenAlpha.Begin(UICharacterEdit, 0.7f, 0.2f);
				CEditTA.method = UITweener.Method.EaseOut;
			break;
		}
		
		// Builds the buttons every time the window opens; the IAP case of CloseWindowSelected
		// destroys them again.
		PopulateIAPData();
	
		UIPrimeScript.setCurrentUI("Character-IAPSelect");
		PlayAnimation(true, "cItemEdit_window", iapEditWindow.animation);
		
	}
	
	public void LockedItemSelected(int cost)
	{
		// Only shows the cost; buying is handled elsewhere.
		purchaseDialogCostLabel.text = cost.ToString();
		NGUITools.SetActive(purchaseDialogWindow, true);	
	}
	
	public void ClosedPurchaseDialog()
	{
		DeactivatePurchaseDialogueWindow();
	}
	
	void DeactivatePurchaseDialogueWindow()
	{
		// Both purchase dialogs are closed, whichever one is open.
		NGUITools.SetActive(purchaseDialogWindow, false);	
		NGUITools.SetActive(purchaseItemSlotDialogWindow, false);
	}
	
	public void LockedItemSlotSelected()
	{
		NGUITools.SetActive(purchaseItemSlotDialogWindow, true);
	}
	
	
	
	// ************************** CTC **************************
	
	public void OpenCertList()
	{
		// Without the includeInactive flag, only active CTC buttons are found and refreshed.
		CTCController[] ctcArray = UICTCWindow.GetComponentsInChildren<CTCController>();
		
		for(int i=0; i<ctcArray.Length; i++)
		{
			bool isActive = false;
			// A certification shows as active when the character at currentQuad already has it in
			// unitCTCs.
			if(Globals.myPlayerStats.playerCharacters[currentQuad].unitCTCs.Contains(ctcArray[i].ctcModel))
			{
				isActive = true;
			}
			
			if(isActive)
			{
				ctcArray[i].CTCActive = true;
			}
			else
			{
				ctcArray[i].CTCActive = false;
			}
				
			ctcArray[i].RefreshCTC();
		}

		UIPrimeScript.setCurrentUI("Character-CTCSelect");
		UICharacterEdit.GetComponentInChildren<UIControlManager>().disableControls();
		// Unlike the other sub-windows, the back button is toggled by message, so a missing
		// receiver does not raise an error.
		UIPrimeController.SendMessage("toggleBackButton", Vector3.zero, SendMessageOptions.DontRequireReceiver);
	
		PlayAnimation(true, "CTCWindowTransition", UICTCWindow.animation);
		PlayAnimation(true, "cEdit_windowNudge", UICharacterEdit.animation);
			TweenAlpha CEditTA = TweenAlpha.Begin(UICharacterEdit, 0.7f, 0.2f);
			CEditTA.method = UITweener.Method.EaseOut;
	}
	
	
	public void CloseWindowSelected()
	{
		// Each case returns to Character-Edit, re-enables the edit controls, rechecks both weapon
		// steppers, closes its window and fades the edit window back to full alpha.
		switch(UIPrimeScript.currentUI)
		{
			case "Character-CTCSelect":
				UIPrimeScript.setCurrentUI("Character-Edit");
				UICharacterEdit.GetComponentInChildren<UIControlManager>().enableControls();
				PrimaryWeaponStepper.GetComponent<OptionStepper>().checkSteppers();
				SecondaryWeaponStepper.GetComponent<OptionStepper>().checkSteppers();
				UIPrimeController.GetComponent<TCTUIController>().toggleBackButton(Vector3.zero);
				PlayAnimation(false, "CTCWindowTransition", UICTCWindow.animation);
				PlayAnimation(false, "cEdit_windowNudge", UICharacterEdit.animation);
					TweenAlpha CEditCtcTA = TweenAlpha.Begin(UICharacterEdit, 0.7f, 1f);
					CEditCtcTA.method = UITweener.Method.EaseOut;
				break;
			case "Character-ItemSelect":
				UIPrimeScript.setCurrentUI("Character-Edit");
				UICharacterEdit.GetComponentInChildren<UIControlManager>().enableControls();
				PrimaryWeaponStepper.GetComponent<OptionStepper>().checkSteppers();
				SecondaryWeaponStepper.GetComponent<OptionStepper>().checkSteppers();
				UIPrimeController.GetComponent<TCTUIController>().toggleBackButton(Vector3.zero);
				PlayAnimation(false, "cItemEdit_window", ItemEditWindow.animation);
				PlayAnimation(false, "cEdit_windowNudge", UICharacterEdit.animation);
					TweenAlpha CEditItemTA = TweenAlpha.Begin(UICharacterEdit, 0.7f, 1f);
					CEditItemTA.method = UITweener.Method.EaseOut;
				break;
			case "Character-WeaponSelect":
				UIPrimeScript.setCurrentUI("Character-Edit");
				UICharacterEdit.GetComponentInChildren<UIControlManager>().enableControls();
				PrimaryWeaponStepper.GetComponent<OptionStepper>().checkSteppers();
				SecondaryWeaponStepper.GetComponent<OptionStepper>().checkSteppers();
				UIPrimeController.GetComponent<TCTUIController>().toggleBackButton(Vector3.zero);
				PlayAnimation(false, "cItemEdit_window", weaponEditWindow.animation);
				PlayAnimation(false, "cEdit_windowNudge", UICharacterEdit.animation);
				TweenAlpha CEditTA = TweenAlpha.Begin(UICharacterEdit, 0.7f, 1f);
					CEditTA.method = UITweener.Method.EaseOut;
				// Cleared so that a late WeaponSelected call does not change a slot after the
				// window has closed.
				SelectedWeaponSlot = null;
				break;
			case "Character-IAPSelect":
				// The IAP buttons are destroyed on close, so PopulateIAPData starts from an empty
				// grid next time.
				ClearIAPData();
			
				UIPrimeScript.setCurrentUI("Character-Edit");
				UICharacterEdit.GetComponentInChildren<UIControlManager>().enableControls();
				PrimaryWeaponStepper.GetComponent<OptionStepper>().checkSteppers();
				SecondaryWeaponStepper.GetComponent<OptionStepper>().checkSteppers();
				UIPrimeController.GetComponent<TCTUIController>().toggleBackButton(Vector3.zero);
				PlayAnimation(false, "cItemEdit_window", iapEditWindow.animation);
				PlayAnimation(false, "cEdit_windowNudge", UICharacterEdit.animation);
				TweenAlpha IAPTa = TweenAlpha.Begin(UICharacterEdit, 0.7f, 1f);
					IAPTa.method = UITweener.Method.EaseOut;
		
				break;
			default:
				Debug.Log("UI Warning: No Current Action has been set on CloseWindowSelected for the currentUI");
				break;
		}
		
	}
	
	
	
	
	/// <summary>
	/// Forward plays the clip from its start at speed 1; backward sets speed -1 and starts at the
	/// clip's length so it plays from its end back to the start. The clip must exist on the given
	/// Animation.
	/// </summary>
	void PlayAnimation(bool isForward, string animationName, Animation animationController)
	{
		if (isForward == true)
		{
			animationController[animationName].speed = 1;
			animationController.Rewind(animationName);
		}
		else
		{
			animationController[animationName].speed = -1;
			animationController[animationName].time = animationController[animationName].length;
		}
		
		animationController.Play(animationName);
	}
	
}
