/*
 * Runs the front-end menus: main menu, options, mission select, mission briefing, character
 * select, database, credits, login, and the confirm, unlock and general dialogs. It moves between
 * them by playing legacy Animation clips forward or reversed and by tweening dialog position and
 * alpha with NGUI. The string currentUI records which screen is active, and both the Escape
 * handling in Update and BackButtonSelected branch on it, so every screen change has to set it for
 * back navigation to land correctly. IAPManager is handed this GameObject for purchases and
 * restores, and the PurchaseCompleted and IAP* handlers are not called from inside this class.
 * Player progress is read from and written to Globals.myPlayerStats, and saving is requested by
 * broadcasting "globals_save_player".
 */
using System;
using UnityEngine;
using Dest.Math;

// ReSharper disable ArrangeTypeMemberModifiers
// ReSharper disable ArrangeRedundantParentheses
// ReSharper disable ArrangeObjectCreationWhenTypeEvident

public class TCTUIController : MonoBehaviour {

    // Interface GUI objects
    // ==========

    public string currentUI;

    /// <summary>
    /// Header group that holds the back button; toggleBackButton moves it and plays
    /// "header_backToggle" on its Animation.
    /// </summary>
    public GameObject HeaderControlsTopRight;

    public HeaderController TitleControls;
    public GameObject MissionSelectUI;
    public GameObject CharacterUI;

    public GameObject UI3DScene;

    public GameObject UITitles;
    public GameObject MenuMain;
    public GameObject MenuOptions;
    public GameObject MenuOptionsLeft;
	public GameObject MissionBriefObjectivesWindow;
	public GameObject MissionBriefDetailsWindow;
    public GameObject loginDialogWindow;
    public GameObject databaseScreen;
    public GameObject databaseCatPanel;
    public GameObject databaseItemPanel;
    public GameObject creditsDialogWindow;
    public GameObject resetDialogWindow;
    public GameObject generalDialogWindow;
    public Color frameOrange;
    public Color frameBlue;
    /// <summary>
    /// Shared message dialog text; ShowGeneralDialog sets its localization key, so any caller only
    /// needs to pass a key.
    /// </summary>
    public UILocalize generalDialogMessage;
    public UILabel generalDialogErrorText;

    public MainMenuManager mainMenuManager;
    public UIInput usernameInput;
    public UIInput passwordInput;

    /// <summary>
    /// Tracks whether the back button header is shown. toggleBackButton flips it on every call, so
    /// calls have to come in pairs (one on entering a screen, one on leaving), or the header ends
    /// up in the opposite state. Start copies it onto backButton.isEnabled.
    /// </summary>
    public bool BackButtonEnabled = false;
    public UILabel cepValueLabel;

    public UIRoot UI2DRoot;

	public UILabel tacticalAdvantageCreditsLabel;
	public UILabel primeEditingCreditsLabel;

	public UIDraggablePanel missionMenuPanel;
	public UIGrid missionMenuGrid;
	public GameObject missionMenuItemPrefab;
	public UICheckbox campaignMissionCheckbox;
	public UICheckbox skirmishMissionCheckbox;
    public GameObject debugMenu;

    public GameObject difficultySelectPanel;

	// Objective Dialog

	public UIDraggablePanel missionBriefingBodyTextPanel;
	public UILocalize missionBriefingBodyText;
	public UILocalize missionBriefingTitleText;
	public GameObject primaryObjectivePrefab;
	public UIDraggablePanel primaryObjectivesPanel;
	public UIGrid primaryObjectivesGrid;
	public UIDraggablePanel secondaryObjectivesPanel;
	public UIGrid secondaryObjectivesGrid;
	/// <summary>
	/// Objective rows created by openMissionBriefing; each open destroys the previous rows before
	/// building new ones.
	/// </summary>
	private BetterList<GameObject> objectiveItemsList;
	/// <summary>
	/// Stays null until SetupMissions first runs, which is why ClearMissions checks for null.
	/// </summary>
	private BetterList<GameObject> missionMenuGridItemsList;
    
	// Character Selection Controls
	
    private CharSelectController charSelectController;
    public GameObject missionLoadingWindow;
    public GameObject unlockMissionDialogWindow;
    public UILocalize unlockMissionDialogTitle;
    public UILocalize unlockMissionDialogDescription;
    public UILabel unlockMissionCostValue;
    /// <summary>
    /// MissionList index of the content the unlock dialog is currently about; it is reset to 0
    /// after an unlock is granted or the dialog closes.
    /// </summary>
    public int missionToUnlock = 0;

    // ======
	// OPTIONS MENU
	//
    public GameObject QualityWindow;
    /// <summary>
    /// Parallel to QualityButtonCheckmarks: a button's array index is the quality level it selects,
    /// except that the Beautiful slot stands for BestLooking.
    /// </summary>
    public GameObject[] QualityButtons;
    public UISprite[] QualityButtonCheckmarks;
    public GameObject qualityNoteLabel;
    public Transform qualityWindowFrame;

    public GameObject controlsWindow;
    public GameObject controlsButton;
    public UILocalize controlsNoteLabel;
    public GameObject statsButton;
    public GameObject restoreTransactionsButton;
    public UILocalize optionsButton01Label;
    public UIButton backButton;

	// INVENTORY TEMPLATES
	// ========
    private string[] primaryWeaponNames;				// Array holding the Primary Weapons Names
    private int[] primaryWeaponEnumIDs;				// Array holding the Primary Weapon's Enum ID
    public WeaponStats[] primaryWeaponStats;		// Primary Weapons Stats
    private string[] secondaryWeaponNames;			// Array holding the Secondary Weapons Name
    private int[] secondaryWeaponEnumIDs;			// Array holding the Secondary Weapon's Enum ID
    public WeaponStats[] secondaryWeaponStats;		// Secondary Weapon Stats
    private string[] itemNames;						// Array holding the Items Names
    private ItemStats[] itemStats;
    /// <summary>
    /// Values cast to ItemModels in initData to look up each item's model in Globals.itemModels;
    /// every listed value must have an entry there.
    /// </summary>
    private int[] itemEnumIDs;
    private string[] itemDescriptions;				// Array holding the Items Descriptions
	// =========

    // mission
    public string selectedMission;
    // players selections
    public string[] playerData;

    // -=TITLE CONTENT=-
    private string[] titleMissionSelect;
    /// <summary>
    /// Each title is a pair of localization keys passed to HeaderController.updateText.
    /// </summary>
    private string[] titleMissionBriefing;
    private string[] titleLoading;
    private HeaderController titleScript;

    /// <summary>
    /// Chooses both the text ShowSelectionPanel shows and the action ConfirmSelectionYesButton
    /// takes, so it must be set before the panel opens.
    /// </summary>
    private SelectionPanelModeTypes currentSelectionPanelMode;

    // Options Menu - left screen flag
    private bool leftOptionsMenuShowing = false;

    // bool to set the first time checked to false
    private bool firstCheckCampaign = true;
    /// <summary>
    /// While true, the tab handler's first call only clears the flag and does not rebuild the
    /// mission grid.
    /// </summary>
    private bool firstCheckSkirmish = true;

    /// <summary>
    /// Order matters: charSelectController must be fetched before initControls uses it, and
    /// initData must run before initControls because popItemData reads itemStats.
    /// </summary>
    void Start() {
        SpecifyMainMenu();
        titleScript = UITitles.GetComponent<HeaderController>();
        charSelectController = CharacterUI.GetComponent<CharSelectController>();
        backButton.isEnabled = BackButtonEnabled;

        initData();
        initControls();
        openUIIntro();

        //if we have a mission but the Mission Start screen has reset us, lets go back to mission start
        if (Globals.currentMission != null) {
            SelectMission();
        } else {
            openMainMenu();
        }

        // Created after the screen choice above; only openMissionBriefing reads it, and that is
        // not reached from SelectMission.
        objectiveItemsList = new BetterList<GameObject>();

        for (int i = 0; i < QualityButtons.Length; i++) {
            // Every quality button shares one handler, which tells them apart by comparing the
            // sender to each array entry.
            UIEventListener.Get(QualityButtons[i]).onClick += QualityButtonSelected;
        }

        tacticalAdvantageCreditsLabel.enabled = Globals.tacticalAdvantage;
        // The prime-editing label is switched only when tacticalAdvantage is off; otherwise it
        // keeps its scene state.
        if (!Globals.tacticalAdvantage) {
            primeEditingCreditsLabel.enabled = Globals.primeVersion;
        }

        controlsButton.SetActive(false);
        statsButton.SetActive(true);
        restoreTransactionsButton.SetActive(true);

        optionsButton01Label.Localize();

    }

    /// <summary>
    /// Refreshes the CEP label every frame once player stats exist.
    /// </summary>
    void Update() {
        if (Globals.myPlayerStats != null) {
            cepValueLabel.text = Globals.myPlayerStats.playerCEP.ToString();
        }

        if (Input.GetKeyUp(KeyCode.Escape)) {
            // Escape is handled in priority order: back out of the options menu when neither
            // sub-window is open, then close the quality window, then the controls window, then
            // the difficulty panel (returning to the main menu), and otherwise use the
            // currentUI-based back navigation.
            if (currentUI == "Options-Menu" && !QualityWindow.activeSelf && !controlsWindow.activeSelf) {
                OMBack();
            }
            else if (QualityWindow.activeSelf) {
                QualityWindow.SetActive(false);
            }
            else if (controlsWindow.activeSelf) {
                controlsWindow.SetActive(false);
            }
            else if (difficultySelectPanel.activeSelf) {
                difficultySelectPanel.SetActive(false);
                openMainMenu();
            }
            else {
                BackButtonSelected();
            }
        }
    }

    void OnEnable() {
        // While enabled, any code can open the general dialog by broadcasting
        // "tctui_general_message" with a localization key.
        Messenger<string>.AddListener("tctui_general_message", ShowGeneralDialog);
    }

    void OnDisable() {
        // Removing the listener on disable keeps the messenger from calling into a disabled or
        // destroyed controller.
        Messenger<string>.RemoveListener("tctui_general_message", ShowGeneralDialog);
    }

    /// <summary>
    /// Debug Functions
    /// </summary>
    void DebugMenu() {
        debugMenu.SetActive(!debugMenu.activeInHierarchy);
    }

    void DebugMode(bool isChecked) {
        Globals.gameDebugMode = isChecked;
    }

    /// <summary>
    /// Unlocks missions 0 to 3 and marks 0 to 2 completed, which leaves mission 3 playable but
    /// unfinished.
    /// </summary>
    void DebugMissionUnlock() {
        Globals.myPlayerStats.playerMissionsUnlocked[0] = true;
        Globals.myPlayerStats.playerMissionsUnlocked[1] = true;
        Globals.myPlayerStats.playerMissionsUnlocked[2] = true;
        Globals.myPlayerStats.playerMissionsUnlocked[3] = true;

        Globals.myPlayerStats.playerMissionsCompleted[0] = true;
        Globals.myPlayerStats.playerMissionsCompleted[1] = true;
        Globals.myPlayerStats.playerMissionsCompleted[2] = true;
    }

    void DebugAllMissionUnlock() 
    {
        // Marks missions 0 to 15 unlocked and completed, then unlocks 16 without completing it;
        // the stats arrays need at least 17 entries.
        for (var x = 0; x < 16; ++x) {
            Globals.myPlayerStats.playerMissionsUnlocked[x] = true;
            Globals.myPlayerStats.playerMissionsCompleted[x] = true;
        }

        Globals.myPlayerStats.playerMissionsUnlocked[16] = true;
        Globals.myPlayerStats.completedCampaigns[0] = true;
        Globals.myPlayerStats.campaignsUnlocked[0] = true;
    }

    void ResetTransactions() {
        IAPManager.ClearPurchaseHistory();
    }

    void ResetAchievements() {
        StatsManager.Instance.ResetAchievements();
    }

    /// <summary>
    /// Needs missionToUnlock set first. If the store is not initialized, only a notice is shown.
    /// </summary>
    public void ShowUnlockMissionDialog() {

        if (!IAPManager.isInitialized) {
            ShowGeneralDialog("noIAPUnlockMissions");
            return;
        }

        string unlockMissionId = string.Empty;
        // Chooses the dialog text, the fallback price text and the store product id for each of
        // the two unlockable targets.
        if (missionToUnlock == (int) MissionList.campaignLyrius) {
            unlockMissionDialogTitle.key = "titleUnlockCampaign";
            unlockMissionDialogDescription.key = "unlockCampaignLyrius";
            unlockMissionCostValue.text = "$4.99 USD";
            unlockMissionId = "com.inc3000ad.lodtactics.lyriuscampaign";
        }
        else if (missionToUnlock == (int) MissionList.skirmish01) {
            unlockMissionDialogTitle.key = "titleUnlockMission";
            unlockMissionDialogDescription.key = "unlockSkirmish01";
            unlockMissionCostValue.text = "$1.99 USD";
            unlockMissionId = "com.inc3000ad.lodtactics.skirmish01";
        }

        // Looks for the matching product. If it has not been bought, the dialog opens, using the
        // store's localized price when one is present. If it has been bought, the content is
        // unlocked right away, missionToUnlock is reset and a save is broadcast, and no dialog
        // appears.
        foreach (PurchasableItem item in IAPManager.AllPurchasableItems())
        {
            if (item.Id == unlockMissionId) {
                if (IAPManager.GetPurchaseCountByPurchase(item) <= 0) {
                    if (item.localizedPriceString != null && item.localizedPriceString != string.Empty) {
                        unlockMissionCostValue.text = item.localizedPriceString;
                    }
                    unlockMissionDialogTitle.Localize();
                    unlockMissionDialogDescription.Localize();
                    unlockMissionDialogWindow.SetActive(true);
                }
                else {
                    if (missionToUnlock == (int) MissionList.campaignLyrius) {
                        Globals.myPlayerStats.campaignsUnlocked[0] = true;
                    }
                    else if (missionToUnlock == (int) MissionList.skirmish01) {
                        Globals.myPlayerStats.skirmishModesUnlocked[0] = true;
                    }
                    missionToUnlock = 0;
                    Messenger.Broadcast("globals_save_player");
                }
                break;
            }
        }
    }

    /// <summary>
    /// Maps missionToUnlock to the same product ids as ShowUnlockMissionDialog, shows an
    /// in-progress message and starts the purchase. CloseUnlockMissionDialog then resets
    /// missionToUnlock, so nothing after this point can read which target was bought.
    /// </summary>
    void UnlockMissionPurchase() {
        string unlockMissionId = string.Empty;
        if (missionToUnlock == (int) MissionList.campaignLyrius) {
            unlockMissionId = "com.inc3000ad.lodtactics.lyriuscampaign";
        }
        else if (missionToUnlock == (int) MissionList.skirmish01) {
            unlockMissionId = "com.inc3000ad.lodtactics.skirmish01";
        }

        foreach (PurchasableItem item in IAPManager.AllPurchasableItems()) {
            if (item.Id == unlockMissionId) {
                ShowGeneralDialog("iapInProgress");
                IAPManager.InitiatePurchase(item, gameObject);
                CloseUnlockMissionDialog();
                break;
            }
        }
    }

    /// <summary>
    /// Only reports success; unlock flags are set when ShowUnlockMissionDialog or IAPRestoreSuccess
    /// finds a purchase count above zero.
    /// </summary>
    void PurchaseCompleted(PurchasableItem item) {
        ShowGeneralDialog("iapComplete");
    }

    void IAPPurchaseCancelled(PurchasableItem item) {
        CloseGeneralDialog();
    }

    void IAPPurchaseFailed(PurchasableItem item) {
        ShowGeneralDialog("iapFailed");
    }

    /// <summary>
    /// Walks every non-consumable product with a purchase count above zero and sets the matching
    /// campaign or skirmish unlock, then saves once at the end.
    /// </summary>
    void IAPRestoreSuccess() {
        ShowGeneralDialog("iapRestoreSuccess");
        foreach (PurchasableItem item in IAPManager.AllPurchasableItems()) {
            if (item.PurchaseType == PurchaseType.NonConsumable) {
                if (IAPManager.GetPurchaseCountByPurchase(item) > 0) {
                    if (item.Id == "com.inc3000ad.lodtactics.lyriuscampaign") {
                        Globals.myPlayerStats.campaignsUnlocked[0] = true;
                    }
                    else if (item.Id == "com.inc3000ad.lodtactics.skirmish01") {
                        Globals.myPlayerStats.skirmishModesUnlocked[0] = true;
                    }
                }
            }
        }
        Messenger.Broadcast("globals_save_player");
    }

    void IAPRestoreFailed() {
        ShowGeneralDialog("iapRestoreFailed");
    }

    void CloseUnlockMissionDialog() {
        missionToUnlock = 0;
        unlockMissionDialogWindow.SetActive(false);
    }

    /// <summary>
    /// On small-screen devices the UIRoot maps screen height to 660 virtual pixels, which draws the
    /// NGUI widgets larger.
    /// </summary>
    void SpecifyMainMenu() {
        GameObject quitGame = MenuMain.transform.FindChild("6-QuitGame").gameObject;
        if (Globals.smallScreenDevice) {
            UI2DRoot.manualHeight = 660;
        }
    }

    //  Screen Changes and opening and closing of UI functions
    // ========

    public void openUIIntro()	// what state needs to called first
    {
        // Plays the header intro clip from its start.
        PlayAnimation(true, "cSelect_header", UITitles.animation);
    }

    // this functions will open the different Login/UI windows
    
	// ============================
	// Main Menu

    public void openMainMenu() {
        // Clearing the current mission means that later back navigation from character select goes
        // to the main menu, and a reload of this scene will not jump to mission select.
        Globals.currentMission = null;
        setCurrentUI("Main-Menu");

        UITitles.GetComponent<HeaderController>().fadeLogo(true);

        PlayAnimation(true, "mainMenu_intro", MenuMain.animation);
    }

    public void openOptionsMenu() {
        setCurrentUI("Options-Menu");
        UITitles.GetComponent<HeaderController>().fadeLogo(true);

        PlayAnimation(true, "optionsMenu_intro", MenuOptions.animation);
    }

    /// <summary>
    /// Requires Globals.currentMission. Text keys are built from the mission number; for mission 3
    /// they are "missionBriefing3" and "missionTitle3".
    /// </summary>
    public void openMissionBriefing() {
		NGUITools.SetActive(MissionBriefObjectivesWindow, true);

        TitleControls.updateText(titleMissionBriefing);

        PlayAnimation(true, "cSelect_headerRefresh", UITitles.animation);
		PlayAnimation(true, "missionBrief_objWin", MissionBriefObjectivesWindow.animation);
		PlayAnimation(true, "missionBrief_detailWin", MissionBriefDetailsWindow.animation);

        missionBriefingBodyText.key = "missionBriefing" + Globals.currentMission.missionNumber.ToString();
        missionBriefingBodyText.Localize();

        missionBriefingTitleText.key = "missionTitle" + Globals.currentMission.missionNumber.ToString();
        missionBriefingTitleText.Localize();

        missionBriefingBodyTextPanel.ResetPosition();

        // DestroyImmediate removes the old rows at once, so the grid Reposition further down does
        // not still count them this frame.
        foreach (GameObject objective in objectiveItemsList) {
            DestroyImmediate(objective);
        }

        objectiveItemsList.Clear();

        var secondaryItems = false;

        // Non-optional objectives go to the primary grid and optional ones to the secondary grid,
        // both from the same prefab. Label keys count from 1: mission 3's first objective is
        // "mission3Objective1", and that key also names its image under Resources/ObjectiveImages.
        for (var i = 0; i < Globals.currentMission.missionObjectives.Length; ++i) {
            GameObject objectiveItem = null;

            if (!Globals.currentMission.missionObjectives[i].objectiveOptional) {
                objectiveItem = NGUITools.AddChild(primaryObjectivesGrid.gameObject, primaryObjectivePrefab);
            }
            else {
                secondaryItems = true;
                objectiveItem = NGUITools.AddChild(secondaryObjectivesGrid.gameObject, primaryObjectivePrefab);
            }

            UILocalize label = objectiveItem.transform.Find("ObjectiveLabel").GetComponent<UILocalize>();
            label.key = "mission" + Globals.currentMission.missionNumber.ToString() + "Objective" + (i+1).ToString();
            label.Localize();

            UITexture image = objectiveItem.transform.Find("ObjectiveImage").GetComponent<UITexture>();
            image.mainTexture = Resources.Load(@"ObjectiveImages/" + label.key) as Texture;

            objectiveItemsList.Add(objectiveItem);

        }

        primaryObjectivesGrid.Reposition();
        primaryObjectivesPanel.ResetPosition();

        // With no optional objectives the briefing switches to a single-column layout; otherwise
        // the secondary grid is laid out and its panel redrawn.
        if (!secondaryItems) {
            MissionBriefObjectivesWindow.GetComponent<MissionBriefingController>().SetLayoutSingle(true);
        }
        else {
            MissionBriefObjectivesWindow.GetComponent<MissionBriefingController>().SetLayoutSingle(false);
            secondaryObjectivesGrid.Reposition();
            secondaryObjectivesPanel.GetComponent<UIPanel>().UpdateDrawcalls();
            secondaryObjectivesPanel.GetComponent<UIPanel>().Refresh();
        }

    }

    // This function is called after the Mission Status UI's Start button is clicked
    // to launch the game
    public void missionAccepted() {

        closeMissionBriefing();

        if ((Globals.myPlayerStats.firstGame && Globals.currentMission.missionNumber == 1) || Globals.currentMission.missionType != MissionTypes.Infantry) {
            StartGameSelected();
        }
        else {
            charSelectController.openCharacterSelect();
            toggleBackButton();
        }
    }

    /// <summary>
    /// Only reverses the window clips; the objectives window stays active until
    /// DeactivateObjectivesUI turns it off.
    /// </summary>
    public void closeMissionBriefing() {

        PlayAnimation(false, "missionBrief_objWin", MissionBriefObjectivesWindow.animation);
        PlayAnimation(false, "missionBrief_detailWin", MissionBriefDetailsWindow.animation);

    }

    private void DeactivateObjectivesUI() {
		NGUITools.SetActive(MissionBriefObjectivesWindow, false);
    }

    /// <summary>
    /// Only the Mission-Briefing state reacts; it reopens the briefing for the mission that was
    /// picked.
    /// </summary>
    public void missionSelectClosed() {
        switch (currentUI) {
            case "Mission-Briefing":
                openMissionBriefing();
                break;
        }
    }

    public void DeactivateMissionSelect() {
		NGUITools.SetActive(MissionSelectUI, false);
    }

    public void characterSelectClosed() {
    }

    /// <summary>
    /// On a first game this asks for difficulty first; otherwise it goes straight to mission
    /// select.
    /// </summary>
    public void MMStartGame() {
        PlayAnimation(false, "mainMenu_intro", MenuMain.animation);
        SelectDifficulty();
    }

    public void MMOptions() {
        PlayAnimation(false, "mainMenu_intro", MenuMain.animation);
        openOptionsMenu();
    }

    /// <summary>
    /// Hides the title header, shows the back button and fades and slides the database screen to
    /// its local origin; the category and item panels fade in over one second.
    /// </summary>
    public void MMDatabase() {
        TitleControls.HideHeader();
        setCurrentUI("Database");
        PlayAnimation(false, "mainMenu_intro", MenuMain.animation);
        Vector3 forwardHeader = new Vector3(0f, 30f, 0f);
        toggleBackButton();
        mainMenuManager.ShowDatabaseMenu();

        TweenAlpha alpha = TweenAlpha.Begin(databaseScreen, 0.7f, 1f);
        TweenPosition pos = TweenPosition.Begin(databaseScreen, 0.5f, Vector3.zero);
        pos.method = UITweener.Method.EaseOut;

        TweenAlpha catAlpha = TweenAlpha.Begin(databaseCatPanel, 1f, 1f);
        TweenAlpha itemAlpha = TweenAlpha.Begin(databaseItemPanel, 1f, 1f);
    }

    public void MMGetLOD() {
        Application.OpenURL(@"http://www.game-site.example/");
    }
	
	/// <summary>
	/// Quits and disables every main-menu button under MenuMain.
	/// </summary>
	void MMQuitGame() {
		Application.Quit();

        UIButton[] menuButtons = MenuMain.GetComponentsInChildren<UIButton>();
        foreach (UIButton button in menuButtons) {
            button.isEnabled = false;
        }
	}

    void MMTrainingVideos() {
        Application.OpenURL(@"http://www.youtube.com/user/ExampleGamesChannel");
    }

    /// <summary>
    /// Activates the login window, slides its dialogue to y -50 while fading it in, and enables its
    /// controls right away rather than after the tween.
    /// </summary>
    void MMLogin() {
        NGUITools.SetActive(loginDialogWindow, true);

        GameObject dialogueWindow = loginDialogWindow.transform.Find("Dialogue").gameObject;
        Vector3 endPosition = new Vector3(0f, -50f, 0f);
        TweenPosition pos = TweenPosition.Begin(dialogueWindow, 1f, endPosition);
        pos.method = UITweener.Method.EaseOut;

        TweenAlpha alpha = TweenAlpha.Begin(dialogueWindow, 1f, 1f);
        alpha.method = UITweener.Method.EaseInOut;

        loginDialogWindow.GetComponent<UIControlManager>().enableControls();
    }
	
    void MMEditSquad() {
        PlayAnimation(false, "mainMenu_intro", MenuMain.animation);
        charSelectController.openCharacterSelect();
    }

    /// <summary>
    /// The saved level BestLooking has no button of its own, so its checkmark appears on the
    /// Beautiful button. The note label is shown only when voice chatter is disabled.
    /// </summary>
    public void OMQuality() {
        QualityWindow.SetActive(true);

        var qualityLevel = Globals.qualityLevel;
        if (qualityLevel == (int) SettingsManager.QualityLevel.BestLooking) {
            qualityLevel = (int) SettingsManager.QualityLevel.Beautiful;
        }

        for (int i = 0; i < QualityButtons.Length; i++) {
            if (i == qualityLevel) {
                QualityButtonCheckmarks[i].enabled = true;
            }
            else {
                QualityButtonCheckmarks[i].enabled = false;
            }
        }

        if (!Globals.voiceChatterEnabled) {
            qualityNoteLabel.SetActive(true);
        }
        else {
            qualityNoteLabel.SetActive(false);
        }
    }

    /// <summary>
    /// Only the clicked button keeps a checkmark. Clicking the Beautiful slot applies BestLooking.
    /// A level above Globals.deviceQualityLevel only triggers a warning and is still applied.
    /// </summary>
    void QualityButtonSelected(GameObject sender) {
        for (int i = 0; i < QualityButtons.Length; i++) {
            if (sender == QualityButtons[i]) {
                QualityButtonCheckmarks[i].enabled = true;
                var qualityLevel = i;

                if (i == (int) SettingsManager.QualityLevel.Beautiful) {
                    qualityLevel = (int) SettingsManager.QualityLevel.BestLooking;
                }

                if (qualityLevel > Globals.deviceQualityLevel) {
                    ShowGeneralDialog("qualityWarning");
                }

                Messenger<int, bool>.Broadcast("globals_set_quality", qualityLevel, true);
                // Records that the player chose the quality level, as opposed to leaving the
                // automatic setting.
                Globals.qualitySettingsChangedManually = true;
            }
            else {
                QualityButtonCheckmarks[i].enabled = false;
            }
        }
    }

    void OMControls() {
        controlsWindow.SetActive(true);
    }

    void QualityClose() {
        QualityWindow.SetActive(false);
    }
	
    /// <summary>
    /// Reverses the options intro clip and returns to the main menu.
    /// </summary>
    public void OMBack() {
        PlayAnimation(false, "optionsMenu_intro", MenuOptions.animation);
        openMainMenu();
    }

    public void OMRestore() {
        // Passes this GameObject as the receiver for the restore request.
        IAPManager.RestoreTransactions(gameObject);

    }

    /// <summary>
    /// Activates the credits, slides the window to the origin and fades in the dialog over 0.5 s
    /// and its content over 1 s. DeactivateCredits parks the window at y 100, so each open slides
    /// in from there.
    /// </summary>
    public void OMCredits() {
        NGUITools.SetActive(creditsDialogWindow, true);
        GameObject creditsDialog = creditsDialogWindow.transform.FindChild("CreditsDialogue").gameObject;
        GameObject creditsContentPanel = creditsDialog.transform.FindChild("CreditsContentPanel").gameObject;

        Vector3 endPosition = new Vector3(0f, 0f, 0f);
        TweenPosition pos = TweenPosition.Begin(creditsDialogWindow, 0.5f, endPosition);
        pos.method = UITweener.Method.EaseOut;

        TweenAlpha alpha = TweenAlpha.Begin(creditsDialog, 0.5f, 1f);
        alpha.method = UITweener.Method.EaseOut;

        TweenAlpha alpha2 = TweenAlpha.Begin(creditsContentPanel, 1f, 1f);
        alpha2.method = UITweener.Method.EaseOut;
    }

    /// <summary>
    /// Opens the shared confirm panel in reset mode; the reset itself happens only in
    /// ConfirmSelectionYesButton.
    /// </summary>
    public void OMResetGame() {
        currentSelectionPanelMode = SelectionPanelModeTypes.ResetGame;
        ShowSelectionPanel();
    }
	
    public void OMStats() {
        StatsManager.Instance.ShowLeaderboardUI();
    }
	
    /// <summary>
    /// Cloud save needs network reachability and ParseStatus reporting availability. With no save
    /// object yet it offers the login panel; otherwise it reports that a cloud save already exists.
    /// </summary>
    public void OMCloudSave() {
        if (Application.internetReachability != NetworkReachability.NotReachable && ParseStatus.Instance.parseAvailable) {
            if (ParseStatus.Instance.playerSaveParseObject == null) {
                currentSelectionPanelMode = SelectionPanelModeTypes.LoginCloudSave;
                ShowSelectionPanel();
            }
            else {
                ShowGeneralDialog("cloudSaveAlready");
            }
        }
        else {
            ShowGeneralDialog("cloudSaveCannotConnect");
        }

        
    }
    
    /// <summary>
    /// Shared confirm panel for the reset, overwrite and cloud-login modes. Its controls are
    /// enabled only from the slide tween's finish callback, so the buttons cannot be pressed
    /// mid-animation. A mode not listed in the switch keeps whatever text the panel last had.
    /// </summary>
    void ShowSelectionPanel() {
        NGUITools.SetActive(resetDialogWindow, true);
        GameObject dialogue = resetDialogWindow.transform.FindChild("Dialogue").gameObject;

        Vector3 endPosition = new Vector3(0f, 0f, 0f);
        TweenPosition pos = TweenPosition.Begin(resetDialogWindow, 0.8f, endPosition);
        pos.method = UITweener.Method.EaseOut;
        pos.eventReceiver = gameObject;
        pos.callWhenFinished = "EnableResetGameControls";

        TweenAlpha alpha = TweenAlpha.Begin(dialogue, 0.5f, 1f);
        alpha.method = UITweener.Method.EaseOut;

        UILocalize titleText = dialogue.transform.Find("TitleBar/Label").GetComponent<UILocalize>();
        UILocalize descText = dialogue.transform.Find("Description").GetComponent<UILocalize>();

        switch (currentSelectionPanelMode) {
            case SelectionPanelModeTypes.ResetGame:
                titleText.key = "titleReset";
                descText.key = "resetGameDescription";
                break;
            case SelectionPanelModeTypes.OverwriteLocalSave:
                titleText.key = "titleLoadCloudSave";
                descText.key = "loadCloudSaveDescription";
                break;
            case SelectionPanelModeTypes.LoginCloudSave:
                titleText.key = "titleLoginCloudSave";
                descText.key = "loginCloudSave";
                break;
        }

        titleText.Localize();
        descText.Localize();
    }

    /// <summary>
    /// Opens the confirm panel asking whether the local save should be replaced by the cloud save.
    /// </summary>
    void OverwriteLocalGame() {
        currentSelectionPanelMode = SelectionPanelModeTypes.OverwriteLocalSave;
        ShowSelectionPanel();
    }

    /// <summary>
    /// Only a first game asks for difficulty; the difficulty handlers then continue to mission
    /// select.
    /// </summary>
    void SelectDifficulty() {
        if (Globals.myPlayerStats.firstGame) {
            difficultySelectPanel.SetActive(true);
        }
        else {
            SelectMission();
        }
    }

    /// <summary>
    /// Difficulty 0 is normal and 1 is hardcore.
    /// </summary>
    void DifficultyNormalSelected() {
        Globals.myPlayerStats.difficultyLevel = 0;
        difficultySelectPanel.SetActive(false);
        SelectMission();
    }

    void DifficultyHardcoreSelected() {
        Globals.myPlayerStats.difficultyLevel = 1;
        difficultySelectPanel.SetActive(false);
        SelectMission();
    }

    void ControlTouchSelected() {
        SetControlType(ControlTypes.Touchscreen);
    }

    void ControlKeyboardSelected() {
        SetControlType(ControlTypes.KeyboardMouse);
    }

    /// <summary>
    /// Stores the choice under the PlayerPrefs key "controls" as the enum's integer value and saves
    /// at once, so it persists across sessions.
    /// </summary>
    void SetControlType(ControlTypes control) {
        Globals.currentControlType = control;
        PlayerPrefs.SetInt("controls", (int) Globals.currentControlType);
        PlayerPrefs.Save();
        controlsWindow.SetActive(false);
    }

	// Choose Mission
	// ===========
    void SelectMission() {
		// Activates mission select, shows the back button and rebuilds the grid for whichever tab
		// is checked.
		NGUITools.SetActive(MissionSelectUI, true);

		MissionSelectUI.GetComponent<MissionController>().openUI();

        toggleBackButton();

		if (campaignMissionCheckbox.isChecked) {
			CampaignMissionsTab(true);
		} else if (skirmishMissionCheckbox.isChecked) {
			SkirmishMissionsTab(true);
		}

        // After the UI opens it may prompt. If the Lyrius campaign is not unlocked while the
        // trials mission is unlocked but not completed, it opens the unlock dialog. Otherwise, if
        // mission 1 is unlocked, mission 0 completed and mission 1 not completed, the device is
        // online, the service is available and the player is not signed in, it offers the
        // cloud-save login.
        if (!Globals.myPlayerStats.campaignsUnlocked[(int) CampaignTypes.Lyrius] && Globals.myPlayerStats.playerMissionsUnlocked[(int) MissionList.campaignTrials] && !Globals.myPlayerStats.playerMissionsCompleted[(int) MissionList.campaignTrials]) {
            missionToUnlock = (int) MissionList.campaignLyrius;
            ShowUnlockMissionDialog();
        }
        else if (Globals.myPlayerStats.playerMissionsUnlocked[1] && Globals.myPlayerStats.playerMissionsCompleted[0] && !Globals.myPlayerStats.playerMissionsCompleted[1] && Application.internetReachability != NetworkReachability.NotReachable && ParseStatus.Instance.parseAvailable && !StatsManager.Instance.IsUserAuthenticated()) {
            currentSelectionPanelMode = SelectionPanelModeTypes.LoginCloudSave;
            ShowSelectionPanel();
        }
    }

	/// <summary>
	/// The first call, checked or not, only clears firstCheckCampaign; the grid is rebuilt for the
	/// campaign only on later checked calls.
	/// </summary>
	void CampaignMissionsTab(bool isChecked) {
		if (!firstCheckCampaign && isChecked) {
			// we've already checked it once and its switching tabs
			SetupMissions(false);
        } else if (firstCheckCampaign) {
			// toggle first time check to false
			firstCheckCampaign = false;
		}
	}

	/// <summary>
	/// Same first-call rule as the campaign tab, rebuilding with skirmish missions.
	/// </summary>
	void SkirmishMissionsTab(bool isChecked) {
		if (!firstCheckSkirmish && isChecked) {
			// we've already checked it once and its switching tabs
			SetupMissions(true);
		} else if (firstCheckSkirmish) {
			// toggle first time check to false
			firstCheckSkirmish = false;
		}
	}

	/// <summary>
	/// Rebuilds the grid with only campaign or only skirmish missions. Unlock and completion flags
	/// are read by the mission's index in Globals.missions, so the stats arrays must line up with
	/// it. Index 7 gives the object name "07" and the sprite "mission_07".
	/// </summary>
	void SetupMissions(bool skirmishSelected) {
		ClearMissions();
		missionMenuPanel.ResetPosition();
		missionMenuGridItemsList = new BetterList<GameObject>();

		for (int ctr = 0; ctr < Globals.missions.Length; ++ctr) {
			if ((skirmishSelected && Globals.missions[ctr].isSkirmish) || (!skirmishSelected && !Globals.missions[ctr].isSkirmish)) {
				GameObject missionObject = NGUITools.AddChild(missionMenuGrid.gameObject, missionMenuItemPrefab);
				missionObject.name = ctr.ToString("00");
				MissionItem mi = missionObject.GetComponent<MissionItem>();
				mi.myMission = Globals.missions[ctr];
				mi.missionUnlocked = Globals.myPlayerStats.playerMissionsUnlocked[ctr];
				mi.missionCompleted = Globals.myPlayerStats.playerMissionsCompleted[ctr];
				mi.MissionSprite.spriteName = "mission_" + ctr.ToString("00");
				mi.setStatus();
				mi.MissionControl = MissionSelectUI;

				missionMenuGridItemsList.Add(missionObject);
			}
		}

		// The grid is repositioned and the scroll panel reset after all items are added, so the
		// list starts at its top.
		missionMenuGrid.Reposition();
		missionMenuPanel.ResetPosition();
	}

	/// <summary>
	/// DestroyImmediate frees the old items before SetupMissions adds new ones in the same frame.
	/// </summary>
	void ClearMissions() {
		if (missionMenuGridItemsList == null) return;
	    
	    for (int i = 0; i < missionMenuGridItemsList.size; ++i) {
			DestroyImmediate(missionMenuGridItemsList[i]);
		}
		missionMenuGridItemsList.Clear();
	}


	void EnableResetGameControls() {
        resetDialogWindow.GetComponent<UIControlManager>().enableControls();
    }

    /// <summary>
    /// Reset and overwrite broadcast their request and re-enable the required missions. Cloud login
    /// first runs back navigation for the current screen and then shows the login UI. The panel is
    /// closed in every mode.
    /// </summary>
    public void ConfirmSelectionYesButton() {
        switch (currentSelectionPanelMode) {
            case SelectionPanelModeTypes.ResetGame:
                //yes reset the game
                Messenger.Broadcast("globals_create_new_player");
                MissionSelectUI.GetComponent<MissionController>().enableReqMissions();
            break;
            case SelectionPanelModeTypes.OverwriteLocalSave:
                //overwrite the game
                Messenger.Broadcast("globals_overwrite_local_stats");
                MissionSelectUI.GetComponent<MissionController>().enableReqMissions();
            break;
            case SelectionPanelModeTypes.LoginCloudSave:
                //Backs out of the panel then logs you in.
                BackButtonSelected(); 
                //Shows the login UI after the Backbutton goes back to Mission Select UI
                StatsManager.Instance.ShowLoginUI(); 
            break;
        }
        CloseSelectionPanel();
    }

    public void CloseSelectionPanel() {
        // Controls are disabled before the fade so the panel cannot be confirmed twice;
        // DeactivateReset runs when the alpha tween finishes.
        resetDialogWindow.GetComponent<UIControlManager>().disableControls();
        GameObject dialogue = resetDialogWindow.transform.FindChild("Dialogue").gameObject;
        TweenAlpha alpha = TweenAlpha.Begin(dialogue, 0.5f, 0f);
        alpha.method = UITweener.Method.EaseOut;
        alpha.eventReceiver = gameObject;
        alpha.callWhenFinished = "DeactivateReset";
    }

    void DeactivateReset() {
        // Parks the window at y 50 so the next ShowSelectionPanel slides it down to the origin.
        Vector3 movedOffset = new Vector3(0f, 50f, 0f);
        resetDialogWindow.transform.localPosition = movedOffset;
        NGUITools.SetActive(resetDialogWindow, false);
    }

    /// <summary>
    /// The dialog fade (0.6 s) outlasts the content fade (0.5 s), so DeactivateCredits runs after
    /// both are invisible.
    /// </summary>
    public void CloseCredits() {
        GameObject creditsDialog = creditsDialogWindow.transform.FindChild("CreditsDialogue").gameObject;
        GameObject creditsContentPanel = creditsDialog.transform.FindChild("CreditsContentPanel").gameObject;

        Vector3 endPosition = new Vector3(0f, -100f, 0f);
        TweenPosition pos = TweenPosition.Begin(creditsDialogWindow, 0.5f, endPosition);
        pos.method = UITweener.Method.EaseIn;

        TweenAlpha alpha = TweenAlpha.Begin(creditsContentPanel, 0.5f, 0f);
        alpha.method = UITweener.Method.EaseInOut;

        TweenAlpha alpha2 = TweenAlpha.Begin(creditsDialog, 0.6f, 0f);
        alpha2.method = UITweener.Method.EaseInOut;
        alpha2.eventReceiver = gameObject;
        alpha2.callWhenFinished = "DeactivateCredits";
    }

    void DeactivateCredits() {
        Vector3 movedOffset = new Vector3(0f, 100f, 0f);
        creditsDialogWindow.transform.localPosition = movedOffset;
        NGUITools.SetActive(creditsDialogWindow, false);
    }

    /// <summary>
    /// Slides the dialogue back to the origin while fading it out; DeactivateLogin runs when the
    /// fade ends.
    /// </summary>
    void CloseLogin() {
        GameObject dialogueWindow = loginDialogWindow.transform.Find("Dialogue").gameObject;
        Vector3 endPosition = new Vector3(0f, 0f, 0f);
        TweenPosition pos = TweenPosition.Begin(dialogueWindow, 0.5f, endPosition);
        pos.method = UITweener.Method.EaseIn;

        TweenAlpha alpha = TweenAlpha.Begin(dialogueWindow, 0.5f, 0f);
        alpha.method = UITweener.Method.EaseInOut;
        alpha.eventReceiver = gameObject;
        alpha.callWhenFinished = "DeactivateLogin";
	}

    void DeactivateLogin() {
        NGUITools.SetActive(loginDialogWindow, false);
    }

    /// <summary>
    /// Reads the credentials from the input fields and hands them to mainMenuManager before closing
    /// the dialog.
    /// </summary>
    void ConfirmLogin() {
        mainMenuManager.LoginToServer(usernameInput.text, passwordInput.text);
        CloseLogin();
    }

    void ShowErrorMessage(string error) {
        // This text stays until CloseGeneralDialog clears it, so it can show alongside a later
        // message.
        generalDialogErrorText.text = error;
    }

    /// <summary>
    /// Relocalizes the message before activating the window, so the new text is in place when it
    /// appears.
    /// </summary>
    void ShowGeneralDialog(string messageKey) {
        generalDialogMessage.key = (messageKey);
        generalDialogMessage.Localize();

        NGUITools.SetActive(generalDialogWindow, true);
    }

    void CloseGeneralDialog() {
        generalDialogErrorText.text = string.Empty;
        NGUITools.SetActive(generalDialogWindow, false);
    }

    /// <summary>
    /// Clearing firstGame makes later starts skip the difficulty prompt and send infantry missions
    /// through character select.
    /// </summary>
    void StartGameSelected() {
        Globals.myPlayerStats.firstGame = false;

        //only close if its the chardisplay
        if (currentUI == "Character-Select") {
            charSelectController.closeCharacterSelect();
            
            PlayAnimation(true, "cSelect_headerRefresh", UITitles.animation);
            titleScript.updateText(titleLoading);
        }
        
        missionLoadingWindow.SetActive(true);

        // The transition prefab has to be set before LoadLevel.
        GameEnvironment.Instance.SceneManager.TransitionPrefab = @"Transitions/SMTransitionWithUserFeedback";
        GameEnvironment.Instance.SceneManager.LoadLevel(Globals.currentMission.missionSceneName);
    }

    /// <summary>
    /// playerData starts with placeholder labels in six fixed slots: name, character, two weapons
    /// and two items.
    /// </summary>
    void initData() {
        // make arrays of data
        playerData = new string[6];
        playerData[0] = "Player Name";
        playerData[1] = "Selected Character";
        playerData[2] = "Selected Primary Weapon";
        playerData[3] = "Selected Secondary Weapon";
        playerData[4] = "Selected Item 1";
        playerData[5] = "Selected Item 2";

        //title
        titleMissionSelect = new string[2];
        titleMissionSelect[0] = "titleMission";
        titleMissionSelect[1] = "titleSelect";
        titleMissionBriefing = new string[2];
        titleMissionBriefing[0] = "titleMission";
        titleMissionBriefing[1] = "titleBriefing";
        titleLoading = new string[2];
        titleLoading[0] = "titleLoading";
        titleLoading[1] = "titleMission";

        //items
        itemEnumIDs = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 14, 15, 16, 17, 21, 23, 24 };
        itemStats = new ItemStats[itemEnumIDs.Length];
        for (int i = 0; i < itemStats.Length; i++) {
            itemStats[i] = Globals.itemModels[(ItemModels) itemEnumIDs[i]].GetComponent<ItemStats>();
        }
    }

    /// <summary>
    /// Only weapons flagged as player-character weapons are passed to character select.
    /// </summary>
    void initControls() {
        BetterList<WeaponStats> WeaponStatsList = new BetterList<WeaponStats>();
        foreach (var value in Globals.weaponModels.Values) {
            WeaponStats weaponStatsDefinition = value.GetComponent<WeaponStats>();
            if (weaponStatsDefinition.playerCharacterWeapon) {
                WeaponStatsList.Add(weaponStatsDefinition);
            }
        }

        charSelectController.populateWeaponData(WeaponStatsList);

        charSelectController.PopulateCTCData();
        charSelectController.popItemData(itemStats);
    }

	

    #region UI common functions

    public void setCurrentUI(string _label) {
        currentUI = _label;
    }

    /// <summary>
    /// Moves the header to offset (the origin by default), flips BackButtonEnabled, and plays the
    /// toggle clip forward when the button becomes visible and reversed when it hides.
    /// </summary>
    public void toggleBackButton(Vector3 offset = default(Vector3)) {
        HeaderControlsTopRight.transform.localPosition = offset;
        BackButtonEnabled = !BackButtonEnabled;

        PlayAnimation(BackButtonEnabled, "header_backToggle", HeaderControlsTopRight.animation);
    }

	/// <summary>
	/// Each case undoes the forward navigation for that screen, including its back-button toggle;
	/// states with no case only log a message.
	/// </summary>
	public void BackButtonSelected() {
		switch (currentUI) {
			case "Mission-Select":
                toggleBackButton();
                setCurrentUI("Main-Menu");
                openMainMenu();

				// close UI
				MissionSelectUI.GetComponent<MissionController>().closeUI ();
				break;
			case "Mission-Briefing":
				// BACK BUTTON NEEDS TO GO BACK TO THE MISSIONS SELECTION SCREEN
				if (MissionBriefObjectivesWindow.GetComponent<MissionBriefingController>().uiOpen) {
                    setCurrentUI("Mission-Select");
					closeMissionBriefing();
					NGUITools.SetActive(MissionSelectUI, true);
	                MissionSelectUI.GetComponent<MissionController>().openUI();
				}
				break;
			case "Character-Select":
                // With a mission chosen, goes back to the briefing and toggles the back button.
                // Without one, goes to the main menu. Character select is closed either way.
                if (Globals.currentMission != null) {
                    setCurrentUI("Mission-Briefing");
                    PlayAnimation(true, "cSelect_headerRefresh", UITitles.animation);
                    titleScript.updateText(titleMissionBriefing);
                    openMissionBriefing();
                    toggleBackButton();
                }
                else {
                    setCurrentUI("Main-Menu");
                    openMainMenu();
                }

                charSelectController.closeCharacterSelect();
				
				break;
			case "Character-Edit":
                // Asks the character UI to close its edit view; DontRequireReceiver avoids an
                // error when no component handles the message.
                toggleBackButton();
                CharacterUI.SendMessage("closeCharacterEdit", SendMessageOptions.DontRequireReceiver);
                setCurrentUI("Character-Select");
                break;
			
			case "Database":
                // Returns to the main menu while the database screen slides to (0, -50, 100) after
                // a 0.1 s delay and fades out; DeactivateDatabase runs when the fade finishes.
                Vector3 forwardHeader = new Vector3(0f, 30f, 0f);
                toggleBackButton();
                setCurrentUI("Main-Menu");
                openMainMenu();
                TitleControls.ShowHeader();

                Vector3 endPosition = new Vector3(0f, -50f, 100);
                TweenPosition pos = TweenPosition.Begin(databaseScreen, 0.5f, endPosition);
                pos.method = UITweener.Method.EaseIn;
                pos.delay = 0.1f;

                TweenAlpha alpha = TweenAlpha.Begin(databaseScreen, 0.6f, 0f);
                alpha.eventReceiver = gameObject;
                alpha.callWhenFinished = "DeactivateDatabase";

                TweenAlpha catAlpha = TweenAlpha.Begin(databaseCatPanel, 0.5f, 0f);
                TweenAlpha itemAlpha = TweenAlpha.Begin(databaseItemPanel, 0.5f, 0f);
                break;
			
            default:
                Debug.Log("UI ERROR: No Back Button Navigation set for currentUI");
                break;
		}
	}

    void DeactivateDatabase() {
        mainMenuManager.HideDatabaseMenu();
    }

	public void toggleBackButtonState() {
		// Copies the tracked state onto the button's enabled flag; toggleBackButton does not do
		// this itself.
		backButton.isEnabled = BackButtonEnabled;
	}

	#endregion

    // Animation Wrapper function to make it easier to update later on
    private void PlayAnimation(bool isForward, string animationName, Animation animationController) {
        // Forward rewinds the clip and plays it at speed 1. Reverse sets speed to -1 and starts at
        // the clip's length, so a 0.5 s clip runs from 0.5 back to 0 and ends in its opening pose.
        if (isForward) {
            animationController[animationName].speed = 1.0f;
            animationController.Rewind(animationName);
        } else {
            animationController[animationName].speed = -1.0f;
            animationController[animationName].time = animationController[animationName].length;
        }

        animationController.Play(animationName);
    }
}
