using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Handles updating and management of level HUD info
/// </summary>
public class HUDManager : MonoBehaviour 
{
	// the single player control manager
	public UnitControlManager unitControlManager;
	
	// prefabs
	public GameObject levelHUDPrefab;
	public GameObject objectiveMarkerPrefab;
	public GameObject hudSelectionInfoPanelPrefab;
	public GameObject newContactIndicatorPrefab;
	public GameObject coverIconPrefab;
	public GameObject eventIndicatorPrefab;
	public GameObject missionObjectiveItemPrefab;
	public GameObject missionObjectiveItemPrefabBig;
	public GameObject missionSkirmishStatPrefab;
	public GameObject unitLevelUpStatusItemPrefab;
	public GameObject cooldownIconPrefab;
	public GameObject damageIndicatorPrefab;
	public GameObject characterSelectorPrefab;
	public GameObject IAPItemPrefab;
	
	// static
	public static bool optionsMenuShowing;
	
	// the labels
	private UILabel infoMessageTitleLabel;
	private UILocalize infoMessageTitleLocalize;
	private UILabel infoMessageLabel;
	private GameObject infoMessageLabelFrame;
	private UILocalize infoMessageLocalize;
	
	private GameObject tutorialMessageBox;
	private GameObject tutorialMessageOkButton;
	private UILabel tutorialMessageLabel;
	private UILocalize tutorialMessageLocalize;
	
	private UILabel pointsVarLabel;
	
	private GameObject bioHumanPanel;
	private GameObject bioHumanIcon;
	private UILabel bioHumanVarLabel;
	
	private GameObject supportPanel;
	private UILabel lightAirVarLabel;
	private UILabel heavyAirVarLabel;
	private UILabel bloodhoundDropVarLabel;
	
	private GameObject fireBlasterButton;
	private GameObject fireMissileButton;
	private UISprite fireMissileButtonBackground;
	private GameObject activateShieldsButton;
	private GameObject swapMissileButton;
	
	private UILabel missileQuantityLabel;
	private UILabel timerLabel;
	private GameObject timerFrame;
	private bool showTimer;
	private float timer;
	
	private Vector3 blasterEmptyScale = new Vector3(34f, 14f, 1f);
	
	// the default action icon
	private UISprite defaultActionSprite;
	
	// the options panel
	private GameObject optionsPanel;
	private UICheckbox pauseOrdersModeCheckbox;
	
	// the mission objectives panel
	private GameObject missionObjectivesPanel;
	private UIGrid missionObjecivesGrid;
	private BetterList<GameObject> objectiveItemsList;
	
	// player info grid
	private UIGrid characterSelectionGrid;
	
	// the help panel
	private GameObject helpPanel;
	
	// the selection dialog panel
	private GameObject selectionDialogPanel;
	private UILocalize selectionDialogTitleLabel;
	private UILabel selectionDialogDescriptionLabel;
	private SelectionDialogPanelMode currentSelectionDialogPanelMode;
	private GameObject selectionDialogOkButton;
	private GameObject selectionDialogNoButton;
	
	// the music volume slider
	private UISlider musicVolumeSlider;
	
	// the end mission share buttons
	private GameObject shareButton;
	private GameObject multipleShareButtons;
	private GameObject shareFBButton;
	private GameObject shareTwitterButton;
	private bool canShareOnFB;
	private bool canShareonTwitter;
	
	// the restrictor hex
	private GameObject hudRestrictorHex;
	private GameObject hudRestrictorGlow;
	
	// the blaster recharge bar
	private GameObject blasterFill;
	
	// the shields
	private UISlider shieldsBar;
	private UILabel shieldQuantityLabel;
	
	// the missile type label
	private UILocalize currentMissileTypeLabel;
	
	// the missile icon sprites
	private UISprite[] missileIconSprites;
	
	// the end mission panel
	private GameObject endMissionPanel;
	private UILocalize endMissionOutcomeLabel;
	private UIGrid endMissionObjectivesGrid;
	private BetterList<GameObject> endMissionStatItemsList;
	private UILocalize endMissionDescriptionLabel;
	private EndMissionPanelMode currentEndMissionPanelMode;
	
	// the IAP Panel
	private GameObject IAPPanel;
	private UIGrid IAPPanelItemGrid;
	
	// the ui camera
	private UICamera uiCamera;
	
	// the game camera
	private Camera gameCamera;
	
	// the ui anchor
	private Transform uiAnchor;
	
	// new contact indicator recycler
	private ObjectRecycler newContactIndicatorRecycler;
	
	// event indicator recycler
	private ObjectRecycler eventIndicatorRecycler;
	
	// damage indicator recycler
	private ObjectRecycler damageIndicatorRecycler;
	
	#region monobehaviour methods
	void Awake () 
	{
		// continue set up
		if (levelHUDPrefab != null) 
		{
			// get the game camera
			gameCamera = Camera.mainCamera;
			
			// get the control manager
			unitControlManager = GameObject.Find ("ControlManager").GetComponent<UnitControlManager> ();
			
			// instantiate the HUD
			GameObject hud = (GameObject)Instantiate (levelHUDPrefab);		
			
			// get the ui anchor
			uiAnchor = GameObject.Find ("AnchorCenter").transform;
			
			// scale the hud based on the device
			if (Globals.smallScreenDevice)
			{
				hud.GetComponent<UIRoot> ().manualHeight = 1320;
			}		

			// get all the labels
			// event receivers
			GameObject.Find ("PauseButton").GetComponent<UIButtonMessage> ().target = gameObject;
			GameObject.Find ("TutorialMessageOkButton").GetComponent<UIButtonMessage> ().target = gameObject;
			GameObject.Find ("ContinueButton").GetComponent<UIButtonMessage> ().target = gameObject;
			GameObject.Find ("EndMissionButton").GetComponent<UIButtonMessage> ().target = gameObject;
			GameObject.Find ("ObjectivesButton").GetComponent<UIButtonMessage> ().target = gameObject;
			GameObject.Find ("HelpButton").GetComponent<UIButtonMessage> ().target = gameObject;
	
			// the slider event receivers
			musicVolumeSlider = GameObject.Find ("MusicVolumeSlider").GetComponent<UISlider> ();
			musicVolumeSlider.eventReceiver = gameObject;
	
			// the options panel
			optionsPanel = GameObject.Find ("OptionsPanel");
			pauseOrdersModeCheckbox = optionsPanel.transform.Find ("PauseOrdersModeCheckbox").GetComponent<UICheckbox> ();
			pauseOrdersModeCheckbox.eventReceiver = gameObject;
			pauseOrdersModeCheckbox.isChecked = Globals.pauseOrdersMode;
			optionsPanel.SetActive (false);
			
			// header
			pointsVarLabel = GameObject.Find ("PointsVarLabel").GetComponent<UILabel> ();
			
			// bio-human panel
			bioHumanPanel = GameObject.Find ("BioHumanPanel");
			bioHumanIcon = GameObject.Find ("BioHumanIcon");
			bioHumanVarLabel = GameObject.Find ("BioHumanVarLabel").GetComponent<UILabel> ();
	
			infoMessageLabelFrame = GameObject.Find ("InfoMessageFrame");
			infoMessageTitleLabel = GameObject.Find ("InfoMessageTitleLabel").GetComponent<UILabel> ();
			infoMessageTitleLocalize = infoMessageTitleLabel.GetComponent<UILocalize> ();
			infoMessageLabel =  GameObject.Find ("InfoMessageLabel").GetComponent<UILabel> ();
			infoMessageLocalize = infoMessageLabel.GetComponent<UILocalize> ();
			
			// support panel
			supportPanel = GameObject.Find ("SupportPanel");
			lightAirVarLabel = GameObject.Find ("LightAirVarLabel").GetComponent<UILabel> ();
			heavyAirVarLabel = GameObject.Find ("HeavyAirVarLabel").GetComponent<UILabel> ();
			bloodhoundDropVarLabel = GameObject.Find ("BloodhoundDropVarLabel").GetComponent<UILabel> ();
			
			timerLabel = GameObject.Find ("TimerLabel").GetComponent<UILabel> ();
			timerFrame = GameObject.Find ("TimerFrame");
			timerLabel.enabled = false;
									
			// buttons
			fireBlasterButton = GameObject.Find ("FireBlasterButton");
			fireMissileButton = GameObject.Find ("FireMissileButton");
			fireMissileButtonBackground = fireMissileButton.transform.Find ("Background").GetComponent<UISprite> ();
			activateShieldsButton = GameObject.Find ("ActivateShieldsButton");
			swapMissileButton = GameObject.Find ("SwapMissileButton");
			
			missileIconSprites = new UISprite[]
			{
				swapMissileButton.transform.Find ("Missile1Icon").GetComponent<UISprite> (),
				swapMissileButton.transform.Find ("Missile2Icon").GetComponent<UISprite> (),
				swapMissileButton.transform.Find ("Missile3Icon").GetComponent<UISprite> ()
			};
			
			missileQuantityLabel = fireMissileButton.transform.Find ("MissileQuantity").GetComponent<UILabel> ();
			
			// actions
			defaultActionSprite = GameObject.Find ("DefaultActionSprite").GetComponent<UISprite> ();			
			
			// tutorial message box
			tutorialMessageBox = GameObject.Find ("TutorialMessageBox");
			tutorialMessageLabel = GameObject.Find ("TutorialMessageLabel").GetComponent<UILabel> ();
			tutorialMessageLocalize = GameObject.Find ("TutorialMessageLabel").GetComponent<UILocalize> ();			
			tutorialMessageBox.SetActive (false);
			
			// mission objectives box
			missionObjectivesPanel = GameObject.Find ("MissionObjectivesBox");
			missionObjecivesGrid = GameObject.Find ("ObjectivesGrid").GetComponent<UIGrid> ();
			GameObject.Find ("MissionObjectivesOkButton").GetComponent<UIButtonMessage> ().target = gameObject;
			
			// end mission buttons
			shareButton = GameObject.Find ("EndMissionShareButton");
			shareButton.GetComponent<UIButtonMessage> ().target = gameObject;
			multipleShareButtons = GameObject.Find ("MultipleShareButtons");
			shareFBButton = GameObject.Find ("EndMissionShareFBButton");
			shareFBButton.GetComponent<UIButtonMessage> ().target = gameObject;
			shareTwitterButton = GameObject.Find ("EndMissionShareTwitterButton");
			shareTwitterButton.GetComponent<UIButtonMessage> ().target = gameObject;
			
			shareButton.SetActive (true);
			multipleShareButtons.SetActive (false);

			missionObjectivesPanel.SetActive (false);
			
			// the player info grid
			characterSelectionGrid = GameObject.Find ("CharacterSelection").GetComponentInChildren<UIGrid> ();
			
			// help box
			helpPanel = GameObject.Find ("HelpBox");
			GameObject.Find ("HelpBoxOkButton").GetComponent<UIButtonMessage> ().target = gameObject;
			helpPanel.SetActive (false);
			
			// the selection dialog panel
			selectionDialogPanel = GameObject.Find ("SelectionDialogPanel");
			selectionDialogTitleLabel = selectionDialogPanel.transform.Find ("Menu/TitleLabel").GetComponent<UILocalize> ();
			selectionDialogDescriptionLabel = selectionDialogPanel.transform.Find ("Menu/DescriptionLabel").GetComponent<UILabel> ();
			selectionDialogOkButton = selectionDialogPanel.transform.Find ("Menu/OkButton").gameObject;
			selectionDialogOkButton.GetComponent<UIButtonMessage> ().target = gameObject;
			selectionDialogNoButton = selectionDialogPanel.transform.Find ("Menu/NoButton").gameObject;
			selectionDialogNoButton.GetComponent<UIButtonMessage> ().target = gameObject;
			selectionDialogPanel.SetActive (false);
						
			// the IAP panel
			IAPPanel = GameObject.Find ("IAPPanel");
			IAPPanelItemGrid = IAPPanel.transform.Find ("Menu/ItemList/ItemGrid").GetComponent<UIGrid> ();
			IAPPanel.transform.Find ("Menu/CancelButton").GetComponent<UIButtonMessage> ().target = gameObject;
			IAPPanel.SetActive (false);
			
			// bioHuman Counter
			GameObject.Find ("BioHumanPanel").GetComponent <UIButtonMessage> ().target = gameObject;
			
			// the hud restrictor hex
			hudRestrictorHex = GameObject.Find ("RestrictorHex");
			hudRestrictorGlow = GameObject.Find ("RestrictorGlow");
			NGUITools.SetActive (hudRestrictorGlow, false);
			NGUITools.SetActive (hudRestrictorHex, false);
		
			// blaster bar
			blasterFill = GameObject.Find ("RechargeFill");
				
			// shield bar
			shieldsBar = activateShieldsButton.transform.Find ("ShieldBar").GetComponent <UISlider> ();
			shieldQuantityLabel = activateShieldsButton.transform.Find ("ShieldQuantity").GetComponent <UILabel> ();
			
			// the missile type label
			currentMissileTypeLabel = swapMissileButton.transform.Find ("CurrentMissileType").GetComponent <UILocalize> ();
	
			// end mission panel
			endMissionPanel = GameObject.Find ("EndMissionBox");
			GameObject.Find ("EndMissionOkButton").GetComponent<UIButtonMessage> ().target = gameObject;
			endMissionOutcomeLabel = GameObject.Find ("MissionOutcomeLabel").GetComponent<UILocalize> ();
			endMissionObjectivesGrid = GameObject.Find ("EndMissionObjectivesGrid").GetComponent<UIGrid> ();
			endMissionDescriptionLabel = GameObject.Find ("EndMissionDescriptionLabel").GetComponent<UILocalize> ();
			endMissionDescriptionLabel.gameObject.SetActive (false);
			endMissionPanel.SetActive (false);
			
			// create object recycler for indicators
			newContactIndicatorRecycler = new ObjectRecycler (newContactIndicatorPrefab, 6, false, uiAnchor.gameObject);
			eventIndicatorRecycler = new ObjectRecycler (eventIndicatorPrefab, 1, false, null);
			damageIndicatorRecycler = new ObjectRecycler (damageIndicatorPrefab, 6, false, uiAnchor.gameObject);		
		
			// reset the options menu showing indicator
			optionsMenuShowing = false;
		}
	}
	
	void Start ()
	{
		// get the ui camera
		uiCamera = UICamera.FindCameraForLayer (Globals.layerUI);
		
		// create the mission objectives list
		objectiveItemsList = new BetterList<GameObject> ();
		
		// create the end mission objectives list
		endMissionStatItemsList = new BetterList<GameObject> ();
		
		// set the music volume
		musicVolumeSlider.sliderValue = GameMusicManager.musicVolume;
		
		// find and setup all covers
		GameObject[] covers = GameObject.FindGameObjectsWithTag ("cover");
		foreach (GameObject cover in covers)
		{
			CreateCoverIcon (cover);
		}
		
		// special case for different mission types
		if (LevelManager.currentMissionType == MissionTypes.Infantry)
		{
			Invoke ("ChangeBioHumanQuantity", 0.5f);
			Invoke ("ChangeAirSupport", 0.5f);
			fireBlasterButton.SetActive (false);
			fireMissileButton.SetActive (false);
			activateShieldsButton.SetActive (false);
			swapMissileButton.SetActive (false);
			if (LevelManager.isIndoorLevel) 
			{
				supportPanel.SetActive (false);
			}
		}
		
		else if (LevelManager.currentMissionType == MissionTypes.SpaceShip)
		{
			bioHumanPanel.SetActive (false);
			supportPanel.SetActive (false);
			GameObject ControlManager = GameObject.Find ("ControlManager");
			if (ControlManager != null)
			{
				fireBlasterButton.GetComponent <UIButtonMessage> ().target = ControlManager;
				fireMissileButton.GetComponent <UIButtonMessage> ().target = ControlManager;
				activateShieldsButton.GetComponent <UIButtonMessage> ().target = ControlManager;
				swapMissileButton.GetComponent <UIButtonMessage> ().target = ControlManager;
			}
		}
		
		// set the mission title label
		if (Globals.currentMission != null)
		{
			UILocalize missionNameLabel = optionsPanel.transform.Find ("MissionNameLabel").GetComponent <UILocalize> ();
			missionNameLabel.key = "missionTitle" + Globals.currentMission.missionNumber.ToString ();
			missionNameLabel.Localize ();
		}
		
		// create the store
		if (IAPManager.isInitialized)
		{
			SetupIAPPanel ();
		}
		
		Invoke ("ChangePoints", 0.5f);
	}
	
	void Update ()
	{
		if (showTimer)
		{
			timer -= Time.deltaTime;
			TimeSpan time = new TimeSpan (0, 0, (int)timer);
			if (timer > 0)
			{
				timerLabel.text = "00:" + time.Minutes.ToString ("00") + ":" + time.Seconds.ToString ("00");
			}
			
			else
			{
				timerLabel.text = "00:00:00";
			}
		}
	}
	
	void OnEnable ()
	{
		Messenger.AddListener ("hud_points", ChangePoints);
		Messenger.AddListener ("hud_air_support", ChangeAirSupport);
		Messenger<Transform>.AddListener ("hud_new_contact", ShowNewContactIndicator);
		Messenger<string, string>.AddListener ("hud_message", ShowInfoMessage);
		Messenger<string>.AddListener ("hud_tutorial", ShowTutorialMessage);
		Messenger.AddListener ("hud_bio_human", ChangeBioHumanQuantity);
		Messenger<UnitOrderTypes, Vector3>.AddListener ("hud_default_action", ShowDefaultActionIcon);
		Messenger.AddListener ("hud_default_action_hide", HideDefaultActionIcon);
		Messenger<Vector3>.AddListener ("hud_event_indicator", ShowEventIndicator);
		Messenger<GameObject>.AddListener ("hud_event_indicator_hide", HideEventIndicator);
		Messenger<float, bool>.AddListener ("hud_timer", ShowTimer);
		Messenger<GameObject, string>.AddListener ("hud_objective_marker", CreateObjectiveMarker);
		Messenger<GameObject>.AddListener ("hud_cooldown_icon", CreateCooldownIcon);
		Messenger.AddListener ("hud_end_mission", ShowEndMissionPanel);
		Messenger<Transform, string>.AddListener ("hud_damage_indicator", ShowDamageIndicator);
		Messenger<Transform, BaseManager>.AddListener ("hud_character_selector_add", CreateCharacterSelector);
		Messenger<SelectionDialogPanelPackage>.AddListener ("hud_selection_dialog_show", ShowSelectionDialogPanel);
		
		Messenger<int>.AddListener ("hud_missile_quantity", UpdateMissileQuantity);
		Messenger<string, int>.AddListener ("hud_missile_type", UpdateMissileTypeLabel);
		
		Messenger.AddListener ("hud_options", ToggleOptionsMenu);
	}
	
	void OnDisable ()
	{
		Messenger.RemoveListener ("hud_points", ChangePoints);
		Messenger.RemoveListener ("hud_air_support", ChangeAirSupport);
		Messenger<Transform>.RemoveListener ("hud_new_contact", ShowNewContactIndicator);
		Messenger<string, string>.RemoveListener ("hud_message", ShowInfoMessage);
		Messenger<string>.RemoveListener ("hud_tutorial", ShowTutorialMessage);
		Messenger.RemoveListener ("hud_bio_human", ChangeBioHumanQuantity);
		Messenger<UnitOrderTypes, Vector3>.RemoveListener ("hud_default_action", ShowDefaultActionIcon);
		Messenger.RemoveListener ("hud_default_action_hide", HideDefaultActionIcon);
		Messenger<Vector3>.RemoveListener ("hud_event_indicator", ShowEventIndicator);
		Messenger<GameObject>.RemoveListener ("hud_event_indicator_hide",HideEventIndicator);
		Messenger<float, bool>.RemoveListener ("hud_timer", ShowTimer);
		Messenger<GameObject, string>.RemoveListener ("hud_objective_marker", CreateObjectiveMarker);
		Messenger<GameObject>.RemoveListener ("hud_cooldown_icon", CreateCooldownIcon);
		Messenger.RemoveListener ("hud_end_mission", ShowEndMissionPanel);
		Messenger<Transform,string>.RemoveListener ("hud_damage_indicator", ShowDamageIndicator);
		Messenger<Transform, BaseManager>.RemoveListener ("hud_character_selector_add", CreateCharacterSelector);
		Messenger<SelectionDialogPanelPackage>.RemoveListener ("hud_selection_dialog_show", ShowSelectionDialogPanel);
		
		Messenger<int>.RemoveListener ("hud_missile_quantity", UpdateMissileQuantity);
		Messenger<string, int>.RemoveListener ("hud_missile_type", UpdateMissileTypeLabel);
		
		Messenger.RemoveListener ("hud_options", ToggleOptionsMenu);
	}
	
	void OnApplicationFocus (bool isFocused)
	{
		// make sure we are not animating the camera
		if (CameraControlManager.cameraAnimationActive)
		{
			return;
		}
		
		if (!isFocused)
		{
			// if options menu is not currently showing, show it
			if (!optionsMenuShowing)
			{
				ToggleOptionsMenu ();
			}
		}
	}
	#endregion

	#region store methods
	private void SetupIAPPanel ()
	{
		PurchasableItem[] products = IAPManager.AllPurchasableItems ();
		for (int i = 0; i < products.Length; i++)
		{
			// only want the consumables
			if (products [i].PurchaseType != PurchaseType.Consumable)
			{
				continue;
			}
			
			// get a new game object for the item
			GameObject newItem = NGUITools.AddChild (IAPPanelItemGrid.gameObject, IAPItemPrefab);
			
			// we want to set the item's description to the Localized Description from the store, then set the item num as the gameobject name
			UILabel itemDesc = newItem.transform.Find ("DescriptionLabel").GetComponent <UILabel> ();
			if (products[i].localizedTitle != null && products[i].localizedTitle != string.Empty)
			{
				itemDesc.text = products [i].localizedTitle;
			}
			
			else
			{
				itemDesc.text = products [i].name;
			}
			
			// hook up this button with this product
			HUDIAPButton iappb = newItem.GetComponent <HUDIAPButton> ();
			iappb.hudManager = gameObject;
			iappb.product = products [i];
			
			// set the label with localize price
			if (products [i].localizedPriceString != null && products [i].localizedPriceString != string.Empty)
			{
				newItem.transform.Find ("IAPButton/Label").GetComponent <UILabel> ().text = Localization.Localize ("buttonBuy") + " - " + products [i].localizedPriceString;
			}
			
			newItem.name = i.ToString ("00");
		}
		
		IAPPanelItemGrid.Reposition ();
	}
	#endregion
	
	#region buttons
	private void BioHumanCounterPressed ()
	{
		if (!HUDContextMenu.contextMenuShowing)
		{
			ShowTutorialMessage ("tImplantCounter");	
		}
	}
	
	private void ShareScore ()
	{
		string[] scoreMessage = GetShareScoreMessage ();
		string email = scoreMessage [0] + " " + scoreMessage [1];
		Globals.androidShareHelper.ShareText (email, "LOD Tactics", email);
	}
	
	private string[] GetShareScoreMessage ()
	{
		string message = "I just earned " + LevelManager.currentMissionCEP .ToString () + " CEP in Line Of Defense Tactics.";
		if (!LevelManager.levelCompleted)
		{
			message = "I just played the awesome tactical strategy game Line Of Defense Tactics.";
		}
		
		string updatesLink = "http://www.studio.example/tactics";
		return new string[] {message, updatesLink};
	}
	
	private void ShareScoreFB ()
	{
	}
	
	private void ShareScoreTwitter ()
	{
	}
	#endregion
	
	#region sliders
	private void OnMusicVolumeChange (float sliderValue)
	{
		Messenger<float>.Broadcast ("music_volume", sliderValue);
	}
	#endregion
	
	#region blaster
	public void RechargeBlaster ()
	{
		// get the current emtpy transform scale
		Vector3 emptyScale = blasterFill.transform.localScale;
		
		// change the scale
		blasterFill.transform.localScale = blasterEmptyScale;
		
		// tween the scale and sprite alpha at the same time
		blasterFill.GetComponent <UISprite> ().alpha = 0f;
		TweenScale ts = TweenScale.Begin (blasterFill, unitControlManager.BlasterCoolDownTimerLimit, emptyScale);
		ts.method = UITweener.Method.EaseOut;
		TweenAlpha ta = TweenAlpha.Begin (blasterFill, unitControlManager.BlasterCoolDownTimerLimit, 1f);
		ta.method = UITweener.Method.BounceIn;
		
		// disable the button so we don't get a button sound
		fireBlasterButton.GetComponent <UIButtonSound> ().enabled = false;
		
		// set up a delayed function to move the recharge bar emptyscale to scale
		Invoke ("CompleteBlasterRecharge", unitControlManager.BlasterCoolDownTimerLimit);
	}
	
	private void CompleteBlasterRecharge ()
	{
		// reenable the button
		fireBlasterButton.GetComponent <UIButtonSound> ().enabled = true;
	}
	#endregion

	#region shields
	public void UpdateShieldLevel (float shieldValue)
	{
		shieldsBar.sliderValue = shieldValue;
		
		if (shieldValue > 0f)
		{
			fireMissileButtonBackground.color = Color.red;
		}
		
		else
		{
			fireMissileButtonBackground.color = Color.white;
		}
	}
	#endregion
	
	#region missiles
	private void UpdateMissileTypeLabel (string missileTypeKey, int missileIndex)
	{	
		// set the missile type icon
		currentMissileTypeLabel.key = missileTypeKey;
		currentMissileTypeLabel.Localize ();
		
		// fade in active missile, fade out inactive missiles
		for (int i = 0; i < missileIconSprites.Length; i++)
		{
			if (i == missileIndex)
			{
				missileIconSprites [i].color = new Color (missileIconSprites [i].color.r, missileIconSprites [i].color.g, missileIconSprites [i].color.b, 1f);
			}
			
			else
			{
				missileIconSprites [i].color = new Color (missileIconSprites [i].color.r, missileIconSprites [i].color.g, missileIconSprites [i].color.b, 0.25f);
			}
		}
	}
	#endregion

	#region cooldowns
	private void CreateCooldownIcon (GameObject target)
	{
		if (cooldownIconPrefab != null)
		{
			GameObject cooldownIcon = (GameObject)Instantiate (cooldownIconPrefab); 
			Transform cooldownIconTransform = cooldownIcon.transform;
			cooldownIconTransform.parent = uiAnchor;
			cooldownIconTransform.localPosition = Vector3.zero;
			cooldownIconTransform.localRotation = Quaternion.identity;
			cooldownIconTransform.localScale = Vector3.one;
			
			HUDCooldownIcon icon = cooldownIcon.GetComponent<HUDCooldownIcon> ();
			if (icon != null)
			{
				icon.target = target.transform;
				icon.cooldownController = target.GetComponent<CooldownIconController> ();
			}
		}
	}
	#endregion
	
	#region mission objectivess
	// shows the mission objectives panel
	private void ShowObjectivesPanel ()
	{
		// hide the options panel
		optionsPanel.SetActive (false);
		
		// show
		missionObjectivesPanel.SetActive (true);
		
		// for each objective in the mission, create a objective item and add it to the grid
		for (int i = 0; i < Globals.currentMission.missionObjectives.Length; i++)
		{
			GameObject newObjective;
			if (Globals.smallScreenDevice)
			{
				newObjective = NGUITools.AddChild (missionObjecivesGrid.gameObject, missionObjectiveItemPrefabBig);
			}
			
			else
			{
				newObjective = NGUITools.AddChild (missionObjecivesGrid.gameObject, missionObjectiveItemPrefab);
			}
			
			// setup the objective
			SetupObjectiveItem (newObjective, i, Color.white);
			objectiveItemsList.Add (newObjective);
		}
		
		// update the grid cell height
		if (Globals.smallScreenDevice)
		{
			missionObjecivesGrid.cellHeight = 330f;
		}
		
		else
		{
			missionObjecivesGrid.cellHeight = 270f;
		}
		
		// reposition the grid
		missionObjecivesGrid.Reposition ();
		
		System.GC.Collect ();
	}
	
	private void SetupObjectiveItem (GameObject newObjective, int index, Color incompleteColor)
	{
		// get a reference to the objective name and set it to the parent's name - we will use this later to destroy on close
		newObjective.name = index.ToString ("00");
			
			// get the objective title and description
		string objectiveText = string.Empty;
			
		// set the title
		string objectiveTitle = "primaryObjective";
			
		// if the objective is secondary, make sure to display this in the objective title
		if (Globals.currentMission.missionObjectives [index].objectiveOptional)
		{
			objectiveText += "OPTIONAL - ";
			objectiveTitle = "secondaryObjective";
		}
			
		// set the description
		objectiveText += Localization.Localize ("mission" + Globals.currentMission.missionNumber.ToString () + "Objective" + (index + 1).ToString ());
			
		// set the objective description
		UILabel descriptionObj = newObjective.transform.Find ("ObjectiveDescription").GetComponent<UILabel> ();
		descriptionObj.text = objectiveText;
			
		// set the objective title
		UILocalize titleObj = newObjective.transform.Find ("ObjectiveTitle").GetComponent<UILocalize> ();
		titleObj.key = objectiveTitle;
		titleObj.Localize ();

		// set the objective text to red/green depending on completed status
		if (Globals.currentMission.missionObjectives [index].objectiveCompleted)
		{
			descriptionObj.color = Color.green;
		}
			
		else
		{
			descriptionObj.color = incompleteColor;
		}
	}
	
	// hides the mission objectives panel
	private void HideObjectivesPanel ()
	{
		// hide the objectives panel
		missionObjectivesPanel.SetActive (false);
		
		// destroy the objective items
		foreach (GameObject objectiveItem in objectiveItemsList)
		{
			Destroy (objectiveItem);
		}
		
		// clear the list
		objectiveItemsList.Clear ();

		// hide the restrictor
		HideRestrictor ();
		
		// if portraits not selected and no other huds showing, unpause game
		if (!UnitControlManager.portraitsSelected && !HUDContextMenu.contextMenuShowing && !HUDSubContextMenu.subContextMenuShowing)
		{
			Time.timeScale = 1f;
		}	
	}
	#endregion
	
	#region help panel
	// shows the help panel
	private void ShowHelpPanel ()
	{
		// hide the options panel
		optionsPanel.SetActive (false);
		
		// show help panel
		helpPanel.SetActive (true);
	}
	
	// hides the help panel
	private void HideHelpPanel ()
	{
		// hide help panel
		helpPanel.SetActive (false);

		// hide the restrictor
		HideRestrictor ();
		
		// if portraits not selected and no other huds showing, unpause game
		if (!UnitControlManager.portraitsSelected && !HUDContextMenu.contextMenuShowing && !HUDSubContextMenu.subContextMenuShowing)
		{
			Time.timeScale = 1f;
		}	
	}
	#endregion
	
	#region end mission panel	
	// shows the end mission panel with the mission objectives or the kill stats
	private void ShowEndMissionPanel ()
	{
		// hide options panel and mission objectives panel
		optionsPanel.SetActive (false);
		missionObjectivesPanel.SetActive (false);
		
		// show
		endMissionPanel.SetActive (true);
		
		// show the restrictor
		ShowRestrictor ();
				
		// pause
		Time.timeScale = 0f;
		
		// check skirmish
		if (LevelManager.currentMissionIsSkirmish)
		{
			// set the end mission message
			endMissionOutcomeLabel.key = "killStats";
			
			// fill in the kill stats
			string[] killTypeKeys = new string[LevelManager.unitTypesKilled.Keys.Count];
			LevelManager.unitTypesKilled.Keys.CopyTo (killTypeKeys, 0);
			for (int i = 0; i < LevelManager.unitTypesKilled.Count; i++)
			{
				// create the new stat
				GameObject newStat = NGUITools.AddChild (endMissionObjectivesGrid.gameObject, missionSkirmishStatPrefab);
				
				// get the stat title and update the key from the enemy type
				UILocalize statTitle = newStat.transform.Find ("StatTitle").GetComponent <UILocalize> ();
				statTitle.key = killTypeKeys [i];
				
				// get the stat value and update with kill count
				UILabel statValue = newStat.transform.Find ("StatValue").GetComponent <UILabel> ();
				statValue.text = LevelManager.unitTypesKilled [killTypeKeys [i]].ToString ();
				
				// add the item to the list
				endMissionStatItemsList.Add (newStat);
			}
			
			endMissionObjectivesGrid.cellHeight = 50f;
		}
		
		else
		{
			// create the mission objectives list wihch displays the success and failure objectives
			// for the current mission description	
			endMissionDescriptionLabel.key = "objectivesDescription";
			endMissionDescriptionLabel.Localize ();
			endMissionDescriptionLabel.gameObject.SetActive (true);
			
			if (LevelManager.levelCompleted)
			{
				endMissionOutcomeLabel.key = "missionCompleted";	
			}
			
			else
			{
				endMissionOutcomeLabel.key = "missionFailed";
			}
			
			for (int i = 0; i < Globals.currentMission.missionObjectives.Length; i++)
			{
				GameObject newObjective;
				if (Globals.smallScreenDevice)
				{
					newObjective = NGUITools.AddChild (endMissionObjectivesGrid.gameObject, missionObjectiveItemPrefabBig);
				}
			
				else
				{
					newObjective = NGUITools.AddChild (endMissionObjectivesGrid.gameObject, missionObjectiveItemPrefab);
				}
				
				// setup the objective
				SetupObjectiveItem (newObjective, i, Color.red);
				endMissionStatItemsList.Add (newObjective);
			}
			
			// update the grid cell height
			if (Globals.smallScreenDevice)
			{
				endMissionObjectivesGrid.cellHeight = 330f;
			}
			
			else
			{
				endMissionObjectivesGrid.cellHeight = 270f;
			}
		}
		
		endMissionOutcomeLabel.Localize ();
		
		// reposition grid
		endMissionObjectivesGrid.Reposition ();
		
		// set the end mission mode
		currentEndMissionPanelMode = EndMissionPanelMode.ShowingObjectives;
		
		// save the player
		Messenger.Broadcast ("globals_save_player");
	}
	
	private void ShowEndMissionLeveUpStatusPanel ()
	{
		// destroy the items
		foreach (GameObject item in endMissionStatItemsList)
		{
			DestroyImmediate (item);
		}
		
		endMissionStatItemsList.Clear ();
		
		// set the end mission message
		endMissionDescriptionLabel.key = "levelUpDescription";
		endMissionDescriptionLabel.Localize ();
		endMissionDescriptionLabel.gameObject.SetActive (true);
		
		// ResetPosition to make sure we see EVERYTHING
		endMissionPanel.transform.Find ("EndMissionPanel").GetComponent <UIDraggablePanel> ().ResetPosition ();
		
		for (int i = 0; i < LevelManager.currentPlayerUnits.size; i++)
		{
			BaseManager bm = LevelManager.currentPlayerUnits [i].GetComponent <BaseManager> ();
			
			// make sure we have a base manager and the unit "lives"
			if (bm == null || !bm.useSavedStats)
			{
				continue;
			}
			
			GameObject newItem = NGUITools.AddChild (endMissionObjectivesGrid.gameObject, unitLevelUpStatusItemPrefab);
			
			// save the index
			newItem.name = bm.savedStatsIndex.ToString ("00");
			
			// set the portrait
			UISprite portraitSprite = newItem.transform.Find ("Portrait").GetComponent <UISprite> ();
			portraitSprite.spriteName = bm.portraitSprite;
			
			// set the unit name
			UILocalize unitName = newItem.transform.Find ("UnitName").GetComponent <UILocalize> ();
			unitName.key = bm.thisUnitStats.unitName;
			unitName.Localize ();
			
			// calculate the progress bar values
			int meleeparts = bm.thisUnitStats.damageCausedMelee;
			int rangedparts = bm.thisUnitStats.damageCausedRanged;
			if (LevelManager.currentMissionIsSkirmish)
			{
				// adjust to only be 25%
				meleeparts = (int)(meleeparts * 0.25f);
				rangedparts = (int)(rangedparts * 0.25f);
			}
			
			// apply to total
			bm.thisUnitStats.pointsMelee += meleeparts;
			bm.thisUnitStats.pointsRanged += rangedparts;
			
			int meleemod = bm.thisUnitStats.attackMelee - bm.thisUnitStats.attackMeleeBase + 1; // plus 1, remember attack is stat of next level
			float meleeProgress = (float) bm.thisUnitStats.pointsMelee / (float)(Globals.basePointsRequiredToLevelUpMelee  * meleemod);
			
			// check to see if we have enough points to level up
			if (bm.thisUnitStats.pointsMelee >= Globals.basePointsRequiredToLevelUpMelee  * meleemod)
			{
				bm.thisUnitStats.pointsMelee -= Globals.basePointsRequiredToLevelUpMelee  * meleemod;
				bm.thisUnitStats.attackMelee ++;
				bm.thisUnitStats.levelsGainedMelee ++;
			}
			
			int rangedmod = bm.thisUnitStats.attackRanged - bm.thisUnitStats.attackRangedBase + 1;
			float rangedProgress = (float) bm.thisUnitStats.pointsRanged / (float)(Globals.basePointsRequiredToLevelUpRanged  * rangedmod);
			
			// check to see if we have enough points to level up
			if (bm.thisUnitStats.pointsRanged >= Globals.basePointsRequiredToLevelUpRanged  * rangedmod)
			{
				bm.thisUnitStats.pointsRanged -= Globals.basePointsRequiredToLevelUpRanged  * rangedmod;
				bm.thisUnitStats.attackRanged ++;
				bm.thisUnitStats.levelsGainedRanged ++;
			}
			
			// update the progress bars
			UISlider rangedSlider = newItem.transform.Find ("RangedSection/RangedProgressBar").GetComponent <UISlider> ();
			UISlider meleeSlider = newItem.transform.Find ("MeleeSection/MeleeProgressBar").GetComponent <UISlider> ();
			rangedSlider.sliderValue = rangedProgress;
			meleeSlider.sliderValue = meleeProgress;
			
			// update the stat values
			UILabel meleeValueLabel = newItem.transform.Find ("MeleeSection/MeleeValueLabel").GetComponent <UILabel> ();
			UILabel rangedValueLabel = newItem.transform.Find ("RangedSection/RangedValueLabel").GetComponent <UILabel> ();
			meleeValueLabel.text = bm.thisUnitStats.attackMelee.ToString ();
			rangedValueLabel.text = bm.thisUnitStats.attackRanged.ToString ();
			
			if (bm.thisUnitStats.levelsGainedRanged > 0)
			{
				newItem.transform.Find ("RangedSection/RangedLevelUpLabel").GetComponent <UILabel> ().enabled = true;
			}
			
			else
			{
				newItem.transform.Find ("RangedSection/RangedLevelUpLabel").GetComponent <UILabel> ().enabled = false;
			}
			
			if (bm.thisUnitStats.levelsGainedMelee > 0)
			{
				newItem.transform.Find ("MeleeSection/MeleeLevelUpLabel").GetComponent <UILabel> ().enabled = true;
			}
			
			else
			{
				newItem.transform.Find ("MeleeSection/MeleeLevelUpLabel").GetComponent <UILabel> ().enabled = false;
			}
		}

		// set the grid cell height
		endMissionObjectivesGrid.cellHeight = 420f;
		
		// reposition grid
		endMissionObjectivesGrid.Reposition ();
		
		// set the end mission mode
		currentEndMissionPanelMode = EndMissionPanelMode.ShowingLevelUpStats;
	}
	#endregion
	
	#region selection dialog panel
	private void ShowSelectionDialogPanel (SelectionDialogPanelPackage package)
	{
		// pause
		Time.timeScale = 0f;
		
		// show restrictor
		ShowRestrictor ();
		
		// save the selection mode
		currentSelectionDialogPanelMode = package.panelMode;
		
		// update the panel
		selectionDialogTitleLabel.key = package.title;
		selectionDialogTitleLabel.Localize ();
		selectionDialogDescriptionLabel.text = Localization.Localize (package.description);
		UILocalize okButtonText = selectionDialogOkButton.transform.Find ("Label").GetComponent <UILocalize> ();
		
		// show
		selectionDialogPanel.SetActive (true);

		// count the completed secondary objectives towards the available CEP
		int earnedSecondaryObjectivesValue = 0;
		for (int i = 0; i < Globals.currentMission.missionObjectives.Length; i++)
		{
			if (Globals.currentMission.missionObjectives [i].objectiveCompleted && Globals.currentMission.missionObjectives [i].objectiveOptional)
			{
				earnedSecondaryObjectivesValue ++;
			}
		}
		
		int totalPlayerCEP = Globals.myPlayerStats.playerCEP + LevelManager.currentMissionCEP + (earnedSecondaryObjectivesValue * Globals.secondaryObjectiveCEPBonus);
		if (package.panelMode == SelectionDialogPanelMode.Normal)
		{
			selectionDialogOkButton.SetActive (true);
			selectionDialogNoButton.SetActive (false);
			okButtonText.key = "buttonOK";
		}
		
		else if (package.panelMode == SelectionDialogPanelMode.ReviveWithCEP)
		{
			string actualDescription = string.Format (selectionDialogDescriptionLabel.text, LevelManager.reviveCEPCostTotal.ToString ());
			selectionDialogDescriptionLabel.text = actualDescription;
			selectionDialogNoButton.SetActive (true);
			selectionDialogOkButton.SetActive (true);
			
			if (totalPlayerCEP < LevelManager.reviveCEPCostTotal)
			{
				okButtonText.key = "buttonBuyMoreCEP";
			}
			
			else
			{
				okButtonText.key = "buttonOK";
			}
		}
		
		else if (package.panelMode == SelectionDialogPanelMode.BuyResupply)
		{
			// and no button for prime, else ok button
			selectionDialogNoButton.SetActive (true);
			selectionDialogOkButton.SetActive (true);
			
			if (totalPlayerCEP < Globals.resupplyCEPCost)
			{
				if (Globals.primeVersion)
				{
					// the user has no more cep, IAP is not availble, show the prime message and don't show the ok button
					selectionDialogDescriptionLabel.text = Localization.Localize ("resupplyNoCEP");
					selectionDialogOkButton.SetActive (false);
				}
				
				else
				{
					okButtonText.key = "buttonBuyMoreCEP";
				}
			}
			
			else
			{
				okButtonText.key = "buttonOK";
			}
		}
		
		okButtonText.Localize ();
	}
	
	private void SelectionDialogPanelOkButtonPressed ()
	{
		// hide the dialog panel
		HideSelectionDialogPanel ();
		
		// count the completed secondary objectives towards the available CEP
		int earnedSecondaryObjectivesValue = 0;
		for (int i = 0; i < Globals.currentMission.missionObjectives.Length; i++)
		{
			if (Globals.currentMission.missionObjectives [i].objectiveCompleted && Globals.currentMission.missionObjectives [i].objectiveOptional)
			{
				earnedSecondaryObjectivesValue ++;
			}
		}
		
		int totalPlayerCEP = Globals.myPlayerStats.playerCEP + LevelManager.currentMissionCEP + (earnedSecondaryObjectivesValue * Globals.secondaryObjectiveCEPBonus);
		
		// see what mode we are in
		if (currentSelectionDialogPanelMode == SelectionDialogPanelMode.ReviveWithCEP)
		{
			if (totalPlayerCEP >= LevelManager.reviveCEPCostTotal)
			{
				Messenger<bool>.Broadcast ("level_revive_with_cep", true);
			}
			
			else if (IAPManager.isInitialized)
			{
				ShowIAPPanel ();
			}
			
			else
			{
				ShowTutorialMessage ("noIAPAvailable");
				SelectionDialogPanelPackage package = new SelectionDialogPanelPackage ();
				package.title = "reviveSquad";
				package.description = "reviveSquadUseCEP";
				package.panelMode = SelectionDialogPanelMode.ReviveWithCEP;
				ShowSelectionDialogPanel (package);
			}
		}
		
		else if (currentSelectionDialogPanelMode == SelectionDialogPanelMode.Normal)
		{
			Messenger<bool>.Broadcast ("level_revive_with_cep", false);
		}
		
		else if (currentSelectionDialogPanelMode == SelectionDialogPanelMode.BuyResupply)
		{
			// reduce the points (by what is available then bring in current mission earned as the second half)
			if (totalPlayerCEP >= Globals.resupplyCEPCost)
			{
				// reduce and revive
				LevelManager.currentMissionCEP -= Globals.resupplyCEPCost;
							
				// if we went to far, take from player current
				if (LevelManager.currentMissionCEP < 0)
				{
					Globals.myPlayerStats.playerCEP += LevelManager.currentMissionCEP;
					LevelManager.currentMissionCEP = 0;
					ChangePoints ();
				}
							
				// increase the ship resupplies stat
				Globals.myPlayerStats.shipResupplies ++;
							
				// bring in the resupply
				Messenger.Broadcast ("level_resupply_shuttle");
			}
			
			else if (IAPManager.isInitialized)
			{
				ShowIAPPanel ();
			}
			
			else
			{
				ShowTutorialMessage ("noIAPAvailable");
			}
		}
	}
	
	private void HideSelectionDialogPanel ()
	{
		selectionDialogPanel.SetActive (false);
		
		// hide the restrictor
		HideRestrictor ();

		// reactivate
		Time.timeScale = 1f;	
	}
	#endregion
	
	#region IAPPanel
	private void ShowIAPPanel ()
	{
		IAPPanel.SetActive (true);
		
		// pause some stuff and show the restrictor
		ShowRestrictor ();
		Time.timeScale = 0f;
	}
	
	private void PurchaseIAPButtonPressed (PurchasableItem product)
	{
		IAPManager.InitiatePurchase (product, gameObject);
	}
	
	private void IAPPanelCancelButtonPressed ()
	{
		// aok
		HideRestrictor ();
		IAPPanel.SetActive (false);
		Time.timeScale = 1f;	
	}
	
	private void PurchaseCompleted (PurchasableItem product)
	{
		IAPPanel.SetActive (false);
		Time.timeScale = 1f;
		
		// update the points
		ChangePoints ();
		
		// show the dialog again - specify the last mode
		SelectionDialogPanelPackage package = new SelectionDialogPanelPackage ();
		
		if (currentSelectionDialogPanelMode == SelectionDialogPanelMode.BuyResupply)
		{
			package.title = "titleResupply";
			package.description = "resupply";
			package.panelMode = SelectionDialogPanelMode.BuyResupply;
			ShowSelectionDialogPanel (package);
		}
		
		else if (currentSelectionDialogPanelMode == SelectionDialogPanelMode.ReviveWithCEP)
		{
			package.title = "reviveSquad";
			package.description = "reviveSquadUseCEP";
			package.panelMode = SelectionDialogPanelMode.ReviveWithCEP;
			ShowSelectionDialogPanel (package);
		}
	}

	private void IAPPurchaseCancelled (PurchasableItem product)
	{
	}

	private void IAPPurchaseFailed (PurchasableItem product)
	{
		ShowTutorialMessage ("iapFailed");
	}

	private void SelectionDialogPanelNoButtonPressed ()
	{
		HideSelectionDialogPanel ();
		if (currentSelectionDialogPanelMode == SelectionDialogPanelMode.ReviveWithCEP)
		{
			Messenger<bool>.Broadcast ("level_revive_with_cep", false);
		}
	}
	
	private void TogglePauseOrdersMode ()
	{
		Globals.pauseOrdersMode = pauseOrdersModeCheckbox.isChecked;
	}
	
	private void ToggleOptionsMenu ()
	{
		if (Time.timeScale == 1f)
		{	
			// show the restrictor hex to restrict control to everything else
			ShowRestrictor ();
			
			// show
			optionsPanel.SetActive (true);
			
			// fade in options panel menu
			TweenAlpha ta = TweenAlpha.Begin (optionsPanel, 0.5f, 1f);
			ta.method = UITweener.Method.EaseInOut;

			// pause
			Time.timeScale = 0f;
		}
		
		else if (Time.timeScale == 0f && optionsPanel.activeSelf)
		{	
			// hide the restrictor hex so player can again control units
			HideRestrictor ();
			
			// fade out options panel menu
			TweenAlpha ta = TweenAlpha.Begin (optionsPanel, 0.5f, 0f);
			ta.method = UITweener.Method.EaseInOut;
			ta.eventReceiver = gameObject;
			ta.callWhenFinished = "DeactivateOptionsPanel";
			
			// if portraits not selected: ensure tutorial messages not showing, resume time
			// hide the options menu and resume if portraits not showing, and tutorial message not showing
			if (!UnitControlManager.portraitsSelected && !tutorialMessageBox.activeSelf)
			{
				// resume
				Time.timeScale = 1f;
			}
		}
		
		else if (Time.timeScale == 0f && !optionsPanel.activeSelf)
		{
			// if portraits showing or tutorial message showing, show the options menu
			// resume if tutorial message not showing
			if (HUDContextMenu.contextMenuShowing || UnitControlManager.portraitsSelected || tutorialMessageBox.activeSelf)
			{
				// show the restrictor hex to restrict control to everything else
				ShowRestrictor ();
				
				// show
				optionsPanel.SetActive (true);
				
				// fade in options panel menu
				TweenAlpha ta = TweenAlpha.Begin (optionsPanel, 0.5f, 1f);
				ta.method = UITweener.Method.EaseInOut;
			}
		}
		
		optionsMenuShowing = optionsPanel.activeInHierarchy;
	}
	
	// resumes from pause after fading our options panel
	private void DeactivateOptionsPanel ()
	{
		optionsPanel.SetActive (false);
		
		// reset the optionsMenu indicator
		optionsMenuShowing = false;
	}
	
	private void UpdateMissileQuantity (int newAmount)
	{
		missileQuantityLabel.text = newAmount.ToString ();
	}
	#endregion
	
	#region shields
	public void UpdateShieldQuantity (int newAmount)
	{
		shieldQuantityLabel.text = newAmount.ToString ();
	}
	#endregion
	
	#region timer and mission time
	// update the mission timer
	private void ShowTimer (float startTimeInSeconds, bool show)
	{
		timerFrame.GetComponent <UISprite> ().enabled = true;
		timerLabel.enabled = show;
		showTimer = show;
		timer = startTimeInSeconds;
	}
	#endregion
	
	#region indicators
	// shows an event indicator
	private void ShowEventIndicator (Vector3 position)
	{
		// get an event indicator
		GameObject nextEventIndicator = eventIndicatorRecycler.nextFree;
		
		// get the position of the target
		nextEventIndicator.transform.position = position;
	}
	
	private void HideEventIndicator (GameObject indicator)
	{
		// return the indicator to the recycler
		eventIndicatorRecycler.freeObject (indicator);
	}
	#endregion
	
	#region default action icon
	private void ShowDefaultActionIcon (UnitOrderTypes order, Vector3 position)
	{
		// set the sprite of the icon
		defaultActionSprite.spriteName = order.ToString ();
		
		// Get the position of a point in the viewport onto the ui camera
		Vector3 viewport = gameCamera.WorldToViewportPoint (position);
		Vector3 wp = uiCamera.camera.ViewportToWorldPoint (viewport);
		wp.z = 0f;
		wp.y += 0.1f;
		defaultActionSprite.transform.position = wp;
	
		defaultActionSprite.enabled = true;
	}
	
	private void HideDefaultActionIcon ()
	{
		defaultActionSprite.enabled = false;
	}
	#endregion

	#region cover icons
	private void CreateCoverIcon (GameObject coverNode)
	{
		if (coverIconPrefab != null)
		{
			GameObject newCoverIcon = UnityEngine.Object.Instantiate (coverIconPrefab) as GameObject;
			Transform coverIconTransform = newCoverIcon.transform;
			coverIconTransform.parent = uiAnchor;
			coverIconTransform.localPosition = Vector3.zero;
			coverIconTransform.localRotation = Quaternion.identity;
			coverIconTransform.localScale = Vector3.one;
			
			HUDCover cover = newCoverIcon.GetComponent<HUDCover> ();
			if (cover != null)
			{
				cover.target = coverNode.transform;
				cover.myCover = coverNode.GetComponent<Cover> ();
			}
		}
	}
	#endregion

	#region Mission Event Object Markers
	private void CreateObjectiveMarker (GameObject objective, string eventTrigger)
	{
		if (objectiveMarkerPrefab != null)
		{
			GameObject newObjectiveMarker = UnityEngine.Object.Instantiate (objectiveMarkerPrefab) as GameObject;
			Transform objectiveMarkerTransform = newObjectiveMarker.transform;
			objectiveMarkerTransform.parent = uiAnchor;
			objectiveMarkerTransform.localPosition = Vector3.zero;
			objectiveMarkerTransform.localRotation = Quaternion.identity;
			objectiveMarkerTransform.localScale = Vector3.one;
			
			HUDObjectiveMarker marker = newObjectiveMarker.GetComponent<HUDObjectiveMarker> ();
			if (marker != null)
			{
				// find the mission event that this belongs to & get the key
				for (int i = 0; i < Globals.missions.Length; i++)
				{
					for (int j = 0; j < Globals.missions[i].missionObjectives.Length; j++)
					{
						if (Globals.missions[i].missionObjectives[j].objectiveEventTrigger == eventTrigger)
						{
							marker.objectiveLabel.key = "mission" + Globals.missions[i].missionNumber.ToString () + "Objective" + (j+1).ToString ();
							marker.objectiveLabel.Localize ();
							break;
						}
					}
				}	
				
				// assign the objective marker
				marker.target = objective.transform;
				marker.myObjective = objective.GetComponent<MissionEvent> ();
			}
		}
	}
	#endregion
	
	#region score update methods, tutorial methods
	private void ChangePoints ()
	{
		pointsVarLabel.text = Globals.myPlayerStats.playerCEP.ToString () + " + " + LevelManager.currentMissionCEP.ToString ();
	}
	
	private void ChangeAirSupport ()
	{
		lightAirVarLabel.text = LevelManager.supportTypeQuantities [0].ToString ();
		heavyAirVarLabel.text = LevelManager.supportTypeQuantities [1].ToString ();
		bloodhoundDropVarLabel.text = LevelManager.supportTypeQuantities [2].ToString ();
	}
	
	#region Damage CE stuff
	// shows a damage color event
	private void ShowDamageIndicator (Transform target, string damage)
	{
		// get an event indicator
		GameObject nextDamageIndicator = damageIndicatorRecycler.nextFree;

		// setup unit selection info panel
		Transform damageTransform = nextDamageIndicator.transform;
		damageTransform.parent = uiAnchor;
		damageTransform.localPosition = Vector3.zero;
		damageTransform.localRotation = Quaternion.identity;
		damageTransform.localScale = Vector3.one;
										
		HUDDamageIndicator damageIndicator = nextDamageIndicator.GetComponent<HUDDamageIndicator> ();
		damageIndicator.damageLabel.text = damage;
		damageIndicator.target = target;
		damageIndicator.xOffset = UnityEngine.Random.Range (-0.05f, 0.05f);
		StartCoroutine (HideDamageIndicator (nextDamageIndicator, 1.5f));
	}
	
	private IEnumerator HideDamageIndicator (GameObject indicator, float timeDelay)
	{
		// trigger the animation and fade
		TweenAlpha indicatorAlpha = indicator.GetComponent <TweenAlpha> ();
		indicatorAlpha.enabled = true;
		TweenPosition indicatorPosition = indicator.GetComponentInChildren <TweenPosition> ();
		indicatorPosition.enabled = true;

		// fade into indicator over time
		yield return new WaitForSeconds (timeDelay);
		
		// reset indicator alpha
		indicatorAlpha.Reset ();
		indicatorAlpha.Sample (indicatorAlpha.tweenFactor, false);
		
		// reset indicator position
		indicatorPosition.Reset ();
		indicatorPosition.Sample (indicatorPosition.tweenFactor, false);
	
		// return the indicator to the recycler
		damageIndicatorRecycler.freeObject (indicator);
	}
	#endregion

	#region New Contact Indicator
	private void ShowNewContactIndicator (Transform targetTransform)
	{
		// get an event indicator
		GameObject nextNewContactIndicator = newContactIndicatorRecycler.nextFree;

		// setup unit selection info panel
		Transform newContactTransform = nextNewContactIndicator.transform;
		newContactTransform.parent = uiAnchor;
		newContactTransform.localPosition = Vector3.zero;
		newContactTransform.localRotation = Quaternion.identity;
		newContactTransform.localScale = Vector3.one;
		
		HUDNewContactIndicator newContact = nextNewContactIndicator.GetComponent<HUDNewContactIndicator> ();
		if (newContact != null)
		{
			newContact.target = targetTransform;
		}
		
		// fade out the new contact indicator after a set amount of time
		StartCoroutine (HideNewContactIndicator (nextNewContactIndicator, 2.5f));
	}

	private IEnumerator HideNewContactIndicator (GameObject indicator, float timeDelay)
	{
		// trigger the animation and fade
		TweenAlpha indicatorAlpha = indicator.GetComponent <TweenAlpha> ();
		indicatorAlpha.enabled = true;
		TweenScale indicatorScale = indicator.GetComponent <TweenScale> ();
		indicatorScale.enabled = true;

		// fade into indicator over time
		yield return new WaitForSeconds (timeDelay);
		
		// reset indicator alpha
		indicatorAlpha.Reset ();
		indicatorAlpha.Sample (indicatorAlpha.tweenFactor, false);
		
		// reset indicator scale
		indicatorScale.Reset ();
		indicatorScale.Sample (indicatorScale.tweenFactor, false);
	
		// return the indicator to the recycler
		newContactIndicatorRecycler.freeObject (indicator);
	}
	#endregion

	private void ShowTutorialMessage (string messageKey)
	{
		// check to see if we are currently showing info messages - nullify
		if (infoMessageLabel.enabled)
		{
			CancelInvoke ("HideInfoMessage");
			HideInfoMessage ();
		}
		
		// check to make sure we are not showing a tutorial message - just in case
		if (tutorialMessageBox.activeInHierarchy)
		{
			CancelInvoke ("HideTutorialMessage");
		}
		
		// activate the message box
		tutorialMessageBox.SetActive (true);
		
		// set the key
		tutorialMessageLocalize.key = messageKey;
		tutorialMessageLocalize.Localize ();
		float viewTime = tutorialMessageLabel.text.Length * 0.11f;
	
		// pause
		Time.timeScale = 0f;
		
		// show the restrictor hex to restrict control to everything else
		ShowRestrictor ();
		
		// move the tutorial message box in
		Vector3 tweenPosition = new Vector3 (0f, 450f, 0f);
		TweenPosition tp = TweenPosition.Begin (tutorialMessageBox, 0.5f, tweenPosition);
		tp.method = UITweener.Method.EaseOut;
		
		// save that it has been shown
		Globals.tutorialMessagesShown.Add (messageKey);
	}
	
	private void ShowRestrictor ()
	{
		// turn on and tween alpha
		NGUITools.SetActive (hudRestrictorGlow, true);
		NGUITools.SetActive (hudRestrictorHex, true);
		hudRestrictorHex.GetComponent <BoxCollider> ().enabled = true;
		TweenAlpha ta = TweenAlpha.Begin (hudRestrictorHex, 0.5f, 0.5f);
		TweenAlpha taa = TweenAlpha.Begin (hudRestrictorGlow, 0.5f, 0.1f);
	}
	
	private void HideRestrictor ()
	{
		// turn off and tween alpha out
		hudRestrictorHex.GetComponent <BoxCollider> ().enabled = false;
		TweenAlpha ta = TweenAlpha.Begin (hudRestrictorHex, 0.5f, 0f);
		TweenAlpha taa = TweenAlpha.Begin (hudRestrictorGlow, 0.5f, 0.0f);
		taa.eventReceiver = gameObject;
		taa.callWhenFinished = "DisableRestrictor";
	}
	
	private void DisableRestrictor ()
	{
		NGUITools.SetActive (hudRestrictorGlow, false);
		NGUITools.SetActive (hudRestrictorHex, false);
	}
	
	private void HideTutorialMessage (GameObject sender)
	{
		// hide the restrictor hex
		HideRestrictor ();
			
		// move the tutorial message box out
		Vector3 tweenPosition = new Vector3 (0f, -50f, 0f);
		TweenPosition tp = TweenPosition.Begin (tutorialMessageBox, 0.2f, tweenPosition);
		tp.method = UITweener.Method.EaseIn;
		tp.eventReceiver = gameObject;
		tp.callWhenFinished = "DisableTutorialMessage";
		
		// only unpause if options panel is not active
		if (!optionsPanel.activeSelf)
		{
			Time.timeScale = 1f;
		}
	}
	
	private void DisableTutorialMessage ()
	{
		tutorialMessageBox.SetActive (false);
	}

	private void ShowInfoMessage (string titleKey, string messageKey)
	{
		// check to see if we are currently showing - nullify
		if (infoMessageLabel.enabled)
		{
			CancelInvoke ("HideInfoMessage");
		}
		
		// title label should always be on when extra text is provided but we're doing a check here to be
		if (titleKey != string.Empty)
		{
			infoMessageTitleLabel.enabled = true;
			infoMessageTitleLocalize.key = titleKey;
			infoMessageTitleLocalize.Localize ();
		}
		
		else
		{
			infoMessageTitleLabel.text = string.Empty;
			infoMessageTitleLabel.enabled = false;
		}
		
		
		// fade and move the information label and message frame in
		TweenAlpha.Begin (infoMessageLabel.gameObject, 1f, 0.8f);
		Vector3 tweenPosition = new Vector3 (0f, 44f, 0f);
		TweenPosition tp = TweenPosition.Begin (infoMessageLabel.gameObject, 0.3f, tweenPosition);
		tp.method = UITweener.Method.EaseOut;
		TweenPosition tp2 = TweenPosition.Begin (infoMessageLabelFrame, 0.3f, tweenPosition);
		tp2.method = UITweener.Method.EaseOut;		
		
		// activate the label and set the text
		infoMessageLabel.enabled = true;
		infoMessageLocalize.key = messageKey;
		infoMessageLocalize.Localize ();
		float viewTime = infoMessageLabel.text.Length * 0.11f;
		
		// set a delay to dismiss the info message in a reasonable time
		// 100 characters = 11 seconds, at least 4 seconds
		Invoke ("HideInfoMessage", Mathf.Max (4f, viewTime));
	}
	
	private void HideInfoMessage ()
	{		
		// fade and down move the information label and message frame in
		TweenAlpha ta = TweenAlpha.Begin (infoMessageLabel.gameObject, 0.3f, 0f);
		ta.eventReceiver = gameObject;
		ta.callWhenFinished = "NullifyInfoMessage";
		Vector3 tweenPosition = new Vector3 (0f, -44f, 0f);
		TweenPosition tp = TweenPosition.Begin (infoMessageLabel.gameObject, 0.8f, tweenPosition);
		tp.method = UITweener.Method.EaseOut;
		TweenPosition tp2 = TweenPosition.Begin (infoMessageLabelFrame, 0.8f, tweenPosition);
		tp2.method = UITweener.Method.EaseOut;				
	}
	
	private void NullifyInfoMessage ()
	{
		// nullify the message and deactivate
		infoMessageTitleLabel.text = string.Empty;
		infoMessageTitleLabel.enabled = false;
		infoMessageLabel.text = string.Empty;
		infoMessageLabel.enabled = false;
	}
	
	private void ChangeBioHumanQuantity ()
	{
		bioHumanVarLabel.text = LevelManager.bioHumans.ToString ();
	}
	#endregion
	
	#region restart/end mission and close end mission methods
	// ui restart mission
	private void OnRestartButton ()
	{
		Application.LoadLevel (Application.loadedLevel);
	}
	
	private void EndMission ()
	{
		DeactivateOptionsPanel ();
		Messenger<string>.Broadcast ("level_failed", "playerQuit");
	}
	
	private void CloseEndMissionPanel ()
	{
		if (currentEndMissionPanelMode == EndMissionPanelMode.ShowingObjectives)
		{
			// show level up status if we are in PVE					
			if (LevelManager.currentMissionType == MissionTypes.Infantry)
			{
				ShowEndMissionLeveUpStatusPanel ();
			}
			
			// else go to main menu
			else
			{
				LoadMainMenu ();
			}
		}
		
		else if (currentEndMissionPanelMode == EndMissionPanelMode.ShowingLevelUpStats)
		{
			// ready to continue, go back to the main menu
			LoadMainMenu ();
		}
	}
	
	private void CreateCharacterSelector (Transform unitTransform, BaseManager manager)
	{
		// get a new game object for selector
		GameObject newItem = NGUITools.AddChild (characterSelectionGrid.gameObject, characterSelectorPrefab);
		
		// set the portrait
		UISprite portraitSprite = newItem.transform.Find ("Portrait").GetComponent <UISprite> ();
		portraitSprite.spriteName = manager.portraitSprite;	
		
		// set the unit name
		UILabel unitName = newItem.transform.Find ("NameLabel").GetComponent <UILabel> ();
		unitName.text = Localization.Localize (manager.thisUnitStats.unitName);	
		
		// set up the selector
		HUDCharacterSelector hcs = newItem.GetComponent <HUDCharacterSelector> ();
		hcs.controlManager = unitControlManager;
		hcs.unitTransform = unitTransform;
		hcs.targetUnitStats = manager.thisUnitStats;
		hcs.unitManager = manager;
		hcs.RegisterWeaponChangeEvent (manager.thisUnitStats.unitName);
		hcs.RegisterSelectionEvent (manager.thisUnitStats.unitName);
		
		// set the weapon type icon
		hcs.ChangeWeaponIcon (manager.currentWeaponStats.weaponModel.ToString ());
		
		// save the index
		newItem.name = manager.savedStatsIndex.ToString ();	
		
		// reposition the grid
		characterSelectionGrid.Reposition ();
	}
	
	private void LoadMainMenu ()
	{
		// restore the quality level
		QualitySettings.SetQualityLevel (Globals.qualityLevel, true);

		Application.LoadLevel ("MainMenu");
	}
	#endregion
}
