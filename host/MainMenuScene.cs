// The MainMenu scene as the Unity project held it: the menu music, the MainMenuManager (with the
// Globals and IAPManager prefabs and the unit database), and "UI Root (3D)" with TCTUIController and
// every window, widget and named child that the menu code finds or that its inspector fields hold:
// header and back button, main and options menus, mission select, briefing, dialogs, settings,
// database, debug menu; the row prefabs it instantiates; the animation clips with the events they
// send. The squad editor (characterSelectUI) comes from SquadEditorScene.Build. Also the
// Transitions/SMTransitionWithUserFeedback prefab with its loading screen.
using UnityEngine;
using static Host.Build;

namespace Host
{
	public static class MainMenuScene
	{
		/// <summary>
		/// Layer index used for the UI: the root, the rows and the loading screen are put on it,
		/// and the UI camera's culling mask of 1 &lt;&lt; 9 (512) draws only objects on this layer.
		/// </summary>
		const int LayerUI = 9;
		/// <summary>
		/// The two frame colours handed to TCTUIController; components run from 0 to 1, so Orange
		/// is full red, 60% green and no blue.
		/// </summary>
		static readonly Color Orange = new Color(1f, 0.6f, 0f, 1f);
		static readonly Color Blue = new Color(0.3f, 0.6f, 1f, 1f);

		/// <summary>The prefabs the menu loads by path.</summary>
		public static void RegisterPrefabs()
		{
			// The path string is the key the menu later loads by; MissionTransition is what gets
			// built for it.
			Engine.RegisterPrefab("Transitions/SMTransitionWithUserFeedback", MissionTransition);
		}

		/// <summary>
		/// The order of steps matters: the manager gets its prefabs before the UI exists, the root
		/// and TCTUIController come before the Build* calls that write into them, and the squad
		/// editor must be built before characterSelectUI is looked up and before CharacterUI is
		/// copied into the header.
		/// </summary>
		public static void Build()
		{
			// The MainCamera tag is what Unity's Camera.main looks for.
			new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();

			// the manager wakes first: it brings the Globals and the IAP manager in
			MainMenuManager manager = new GameObject("MainMenuManager").AddComponent<MainMenuManager>();
			manager.globalsPrefab = Engine.BuildAsset(Prefabs.Globals);
			manager.iapManagerPrefab = Engine.BuildAsset(IAPManagerPrefab);
			// The "as" cast leaves LODUnitDatabase null if the resource is missing or is not a
			// TextAsset.
			manager.LODUnitDatabase = Resources.Load("LODUnitDatabase", typeof(TextAsset)) as TextAsset;

			// The music object's AudioSource is passed on to the briefing below, which turns the
			// menu music down under the narration.
			GameObject music = (GameObject)UnityEngine.Object.Instantiate(Engine.BuildAsset(Prefabs.MenuMusic));

			GameObject root = new GameObject("UI Root (3D)") { layer = LayerUI };
			UIRoot uiRoot = root.AddComponent<UIRoot>();
			TCTUIController ui = root.AddComponent<TCTUIController>();
			// UI2DRoot points at the UIRoot on this same root object.
			ui.UI2DRoot = uiRoot;
			ui.mainMenuManager = manager;
			ui.frameOrange = Orange;
			ui.frameBlue = Blue;
			// The manager and the UI controller hold references to each other, so each can reach
			// the other at run time.
			manager.uiController = ui;
			GameObject uiCamera = Child(root, "Camera");
			// The culling mask keeps the UI camera to layer 9 only, so it does not redraw what the
			// main camera shows.
			uiCamera.AddComponent<Camera>().cullingMask = 1 << LayerUI;
			uiCamera.AddComponent<UICamera>();

			// BuildHeader has to run before BuildMissionSelect, because the mission select reads
			// ui.UITitles, which BuildHeader sets.
			BuildHeader(root, ui);
			BuildMainMenu(root, ui);
			BuildOptionsMenu(root, ui);
			BuildMissionSelect(root, ui);
			BuildBriefing(root, ui, music.audio);
			BuildDialogs(root, ui);
			// BuildDatabase gets the manager rather than the UI; it fetches TCTUIController from
			// the root itself.
			BuildDatabase(root, manager);

			// the squad editor: characterSelectUI and the turntable (it points TCTUIController's CharacterUI and UI3DScene at them)
			SquadEditorScene.Build(root);
			// Find searches inactive objects too; it returns null if SquadEditorScene.Build made
			// no child with this name.
			manager.charSelectController = Find(root, "characterSelectUI").GetComponent<CharSelectController>();
			// ui.CharacterUI is set by SquadEditorScene.Build and ui.TitleControls by BuildHeader,
			// so this line has to stay after both.
			ui.TitleControls.UICharacterSelect = ui.CharacterUI;
		}

		// ---- header: logo and titles, back button and CEP ----
		static void BuildHeader(GameObject root, TCTUIController ui)
		{
			// The header controller sits on the Titles object, and its animation clips play on
			// that same object.
			GameObject titles = Child(root, "Titles");
			HeaderController header = titles.AddComponent<HeaderController>();
			// The refresh event fires at 0.4 s, which is the last moment of the 0.4 s clip, so the
			// titles change only once the header has slid out.
			Animated(titles,
				Clip("cSelect_header", 0.5f),
				// the header slides out, takes its new titles at the end, and the squad editor slides it back in
				Clip("cSelect_headerRefresh", 0.4f, At(0.4f, "refreshDisplay")),
				Clip("header_hideShow", 0.4f));
			header.LogoObject = Child(titles, "Logo");
			header.LogoText = header.LogoObject.AddComponent<UISprite>();
			header.LogoText.spriteName = "logo";
			header.TitleObject = Child(titles, "Title");
			header.TitleLabel = header.TitleObject.AddComponent<UILabel>();
			header.TitleLabelLocalize = header.TitleObject.AddComponent<UILocalize>();
			header.SubtitleObject = Child(titles, "Subtitle");
			header.SubtitleLabel = header.SubtitleObject.AddComponent<UILabel>();
			header.SubtitleLabelLocalize = header.SubtitleObject.AddComponent<UILocalize>();
			ui.UITitles = titles;
			ui.TitleControls = header;

			GameObject topRight = Child(root, "HeaderControlsTopRight");
			// the back button's slide tells the UI when it is in place (ControlTransmit passes it on)
			Animated(topRight, Clip("header_backToggle", 0.4f, At(0.4f, "toggleBackButtonAvailable"), At(0f, "toggleBackButtonAvailable")));
			// ControlTransmit gets the UI root as the object it passes the animation events to.
			topRight.AddComponent<ControlTransmit>().PrimeUIController = root;
			ui.HeaderControlsTopRight = topRight;
			// Clicks on this button are sent to the root as BackButtonSelected; only its UIButton
			// is kept.
			ui.backButton = Button(topRight, "BackButton", root, "BackButtonSelected", "Back").GetComponent<UIButton>();
			Label(topRight, "CEPTitle", "CEP");
			// The CEP value starts as "0" until the code fills it in.
			ui.cepValueLabel = Label(topRight, "CEPValue", "0");
		}

		// ---- main menu ----
		static void BuildMainMenu(GameObject root, TCTUIController ui)
		{
			GameObject menu = Child(root, "MainMenu");
			Animated(menu, Clip("mainMenu_intro", 0.5f));
			ui.MenuMain = menu;
			// Every main menu button sends its click to the root under its own function name; none
			// of them is stored in a field.
			Button(menu, "1-StartGame", root, "MMStartGame", "Start game");
			Button(menu, "2-EditSquad", root, "MMEditSquad", "Edit squad");
			Button(menu, "3-Database", root, "MMDatabase", "Database");
			Button(menu, "4-Options", root, "MMOptions", "Options");
			Button(menu, "5-Login", root, "MMLogin", "Login");
			Button(menu, "6-QuitGame", root, "MMQuitGame", "Quit");
			Button(menu, "GetGameButton", root, "MMGetLOD", "Get the full game");
			Button(menu, "TrainingVideosButton", root, "MMTrainingVideos", "Training videos");

			// Window builds the dialog switched off, so it stays hidden until the code activates
			// it.
			GameObject difficulty = Window(root, "DifficultySelect");
			Label(difficulty, "DifficultyTitle", "Choose your difficulty");
			Button(difficulty, "NormalButton", root, "DifficultyNormalSelected", "Normal");
			Button(difficulty, "HardcoreButton", root, "DifficultyHardcoreSelected", "Hardcore");
			ui.difficultySelectPanel = difficulty;

			// the login to the lobby: its controls come on when the dialog has opened
			GameObject login = Window(root, "LoginDialog");
			// This login window gets a UIControlManager of its own, as the yes/no selection dialog
			// does.
			login.AddComponent<UIControlManager>();
			GameObject loginDialogue = Child(login, "Dialogue");
			loginDialogue.AddComponent<UIPanel>();
			Label(loginDialogue, "LoginTitle", "Login");
			ui.usernameInput = TextField(loginDialogue, "UsernameInput");
			ui.passwordInput = TextField(loginDialogue, "PasswordInput");
			// With their colliders disabled the buttons take no clicks; they only become usable
			// once something enables the colliders.
			Button(loginDialogue, "LoginButton", root, "ConfirmLogin", "Login").collider.enabled = false;
			Button(loginDialogue, "LoginCancelButton", root, "CloseLogin", "Cancel").collider.enabled = false;
			ui.loginDialogWindow = login;
		}

		// ---- options: quality, controls, stats, restore, credits, reset, cloud save, debug ----
		static void BuildOptionsMenu(GameObject root, TCTUIController ui)
		{
			GameObject options = Child(root, "OptionsMenu");
			Animated(options, Clip("optionsMenu_intro", 0.5f));
			ui.MenuOptions = options;
			ui.MenuOptionsLeft = Child(options, "OptionsLeft");
			// The button is given empty text because the UILocalize added to its "Label" child
			// supplies it from the key "Quality". This relies on Button having made a child named
			// "Label"; Transform.Find returns null otherwise.
			GameObject quality = Button(options, "1-Quality", root, "OMQuality", "");
			UILocalize qualityLabel = quality.transform.Find("Label").gameObject.AddComponent<UILocalize>();
			qualityLabel.key = "Quality";
			ui.optionsButton01Label = qualityLabel;
			ui.controlsButton = Button(options, "2-Controls", root, "OMControls", "Controls");
			ui.statsButton = Button(options, "3-Stats", root, "OMStats", "Stats");
			ui.restoreTransactionsButton = Button(options, "4-Restore", root, "OMRestore", "Restore purchases");
			Button(options, "5-Credits", root, "OMCredits", "Credits");
			Button(options, "6-ResetGame", root, "OMResetGame", "Reset game");
			Button(options, "7-CloudSave", root, "OMCloudSave", "Cloud save");
			Button(options, "OptionsBackButton", root, "OMBack", "Back");
			Button(options, "DebugButton", root, "DebugMenu", "Debug");

			// quality: one button a level from Fastest to Beautiful (which sets the best looking level)
			GameObject qualityWindow = Window(root, "QualityWindow");
			ui.qualityWindowFrame = Child(qualityWindow, "Frame").transform;
			// The five names give the buttons' names and texts. Index i of QualityButtons and of
			// QualityButtonCheckmarks both stand for level i, so index 0 is Fastest and index 4 is
			// Beautiful.
			string[] levels = { "Fastest", "Fast", "Simple", "Good", "Beautiful" };
			ui.QualityButtons = new GameObject[levels.Length];
			ui.QualityButtonCheckmarks = new UISprite[levels.Length];
			for (int i = 0; i < levels.Length; i++)
			{
				// These buttons get no receiver or function name; TCTUIController reaches them
				// through the QualityButtons array instead.
				GameObject button = Button(qualityWindow, "Quality" + levels[i], null, null, levels[i]);
				ui.QualityButtons[i] = button;
				ui.QualityButtonCheckmarks[i] = Sprite(button, "Checkmark", "checkBox_01");
			}
			// The note is stored as a GameObject, not as a label, so it can be shown or hidden as
			// a whole.
			ui.qualityNoteLabel = Label(qualityWindow, "QualityNote", "Voice chatter is off on this device.").gameObject;
			Button(qualityWindow, "QualityCloseButton", root, "QualityClose", "Close");
			ui.QualityWindow = qualityWindow;

			GameObject controls = Window(root, "ControlsWindow");
			// ControlsNote is filled through localisation with the key "Controls".
			ui.controlsNoteLabel = Localized(controls, "ControlsNote", "Controls");
			Button(controls, "TouchButton", root, "ControlTouchSelected", "Touch");
			Button(controls, "KeyboardButton", root, "ControlKeyboardSelected", "Keyboard and mouse");
			ui.controlsWindow = controls;

			GameObject credits = Window(root, "CreditsDialog");
			GameObject creditsDialogue = Child(credits, "CreditsDialogue");
			creditsDialogue.AddComponent<UIPanel>();
			// The credits text gets its own UIPanel, nested inside the dialogue's panel.
			GameObject creditsContent = Child(creditsDialogue, "CreditsContentPanel");
			creditsContent.AddComponent<UIPanel>();
			Label(creditsContent, "CreditsText", "Credits");
			ui.tacticalAdvantageCreditsLabel = Label(creditsContent, "TacticalAdvantageCredits", "Tactical Advantage edition");
			ui.primeEditingCreditsLabel = Label(creditsContent, "PrimeEditionCredits", "Prime edition");
			Button(creditsDialogue, "CloseCreditsButton", root, "CloseCredits", "Close");
			ui.creditsDialogWindow = credits;

			// reset game, overwrite the local save, cloud save login: one yes/no panel, its controls on once it has opened
			GameObject selection = Window(root, "SelectionDialog");
			selection.AddComponent<UIControlManager>();
			GameObject selectionDialogue = Child(selection, "Dialogue");
			selectionDialogue.AddComponent<UIPanel>();
			// The title and description start with empty keys, because the same panel shows
			// different questions.
			Localized(Child(selectionDialogue, "TitleBar"), "Label", "");
			Localized(selectionDialogue, "Description", "");
			Button(selectionDialogue, "YesButton", root, "ConfirmSelectionYesButton", "Yes").collider.enabled = false;
			Button(selectionDialogue, "NoButton", root, "CloseSelectionPanel", "No").collider.enabled = false;
			// The single selection window is stored only as resetDialogWindow, even though several
			// confirmations use it.
			ui.resetDialogWindow = selection;

			GameObject debug = Window(root, "DebugMenu");
			// The checkbox sits on a button that has no receiver of its own. The UICheckbox sends
			// DebugMode to the root instead, and it starts unchecked.
			GameObject debugMode = Button(debug, "DebugModeCheckbox", null, null, "Debug mode");
			UICheckbox debugCheck = debugMode.AddComponent<UICheckbox>();
			debugCheck.startsChecked = false;
			debugCheck.eventReceiver = root;
			debugCheck.functionName = "DebugMode";
			Button(debug, "DebugMissionUnlockButton", root, "DebugMissionUnlock", "Unlock missions 1-4");
			Button(debug, "DebugAllMissionUnlockButton", root, "DebugAllMissionUnlock", "Unlock all missions");
			Button(debug, "ResetAchievementsButton", root, "ResetAchievements", "Reset achievements");
			Button(debug, "ResetTransactionsButton", root, "ResetTransactions", "Reset transactions");
			ui.debugMenu = debug;
		}

		// ---- mission select: campaign and skirmish tabs over a scrolled grid of mission rows ----
		static void BuildMissionSelect(GameObject root, TCTUIController ui)
		{
			GameObject select = Window(root, "MissionSelect");
			MissionController missions = select.AddComponent<MissionController>();
			// The events sit at both ends of the 0.5 s clip, so toggleOpen is called once as the
			// slide starts and once as it ends.
			Animated(select, Clip("missionSelect", 0.5f, At(0.5f, "toggleOpen"), At(0f, "toggleOpen")));
			missions.PrimeUI = root;
			missions.HeaderUI = ui.UITitles;
			missions.MissionFramePanel = Child(select, "MissionFrame");
			missions.MissionFramePanel.AddComponent<UIPanel>();
			missions.MissionContentPanel = Child(select, "MissionContent");
			missions.MissionContentPanel.AddComponent<UIPanel>();
			// An empty array rather than null means code that loops over MissionItems sees zero
			// rows before any are made.
			missions.MissionItems = new GameObject[0];
			ui.MissionSelectUI = select;

			GameObject tabs = Child(missions.MissionContentPanel, "Tabs");
			// Both tabs share the Tabs transform as their radio root, so checking one unchecks the
			// other; Campaign starts checked.
			ui.campaignMissionCheckbox = Tab(tabs, "CampaignTab", "Campaign", root, "CampaignMissionsTab", true);
			ui.skirmishMissionCheckbox = Tab(tabs, "SkirmishTab", "Skirmish", root, "SkirmishMissionsTab", false);

			GameObject list = Child(missions.MissionContentPanel, "MissionList");
			// The clipRange is centre (0, 0) with a size of 900 by 500. With 120-tall cells that
			// shows about four rows (500 / 120 ≈ 4.2), and the cell width of 900 matches the clip
			// width.
			list.AddComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 900f, 500f);
			ui.missionMenuPanel = list.AddComponent<UIDraggablePanel>();
			UIGrid grid = Child(list, "MissionGrid").AddComponent<UIGrid>();
			grid.arrangement = UIGrid.Arrangement.Vertical;
			grid.cellHeight = 120f;
			grid.cellWidth = 900f;
			// A sorted NGUI grid orders its rows by object name when it repositions them.
			grid.sorted = true;
			ui.missionMenuGrid = grid;
			// Each mission row is made from this prefab, which MissionRow builds.
			ui.missionMenuItemPrefab = Engine.BuildAsset(MissionRow);

			// buying a mission that is not unlocked yet
			GameObject unlock = Window(root, "UnlockMissionDialog");
			ui.unlockMissionDialogTitle = Localized(unlock, "UnlockTitle", "");
			ui.unlockMissionDialogDescription = Localized(unlock, "UnlockDescription", "");
			ui.unlockMissionCostValue = Label(unlock, "UnlockCost", "");
			Button(unlock, "UnlockBuyButton", root, "UnlockMissionPurchase", "Buy");
			Button(unlock, "UnlockCancelButton", root, "CloseUnlockMissionDialog", "Cancel");
			ui.unlockMissionDialogWindow = unlock;

			GameObject loading = Window(root, "MissionLoadingWindow");
			Localized(loading, "LoadingLabel", "titleLoading");
			ui.missionLoadingWindow = loading;
		}

		/// <summary>
		/// A tab is a button whose click is reported by its UICheckbox: the checkbox sends the
		/// function name to the receiver, while the button itself gets no receiver. Tabs sharing
		/// radioButtonRoot act as one radio group.
		/// </summary>
		static UICheckbox Tab(GameObject tabs, string name, string text, GameObject receiver, string function, bool checkedAtStart)
		{
			GameObject tab = Button(tabs, name, null, null, text);
			UICheckbox box = tab.AddComponent<UICheckbox>();
			box.startsChecked = checkedAtStart;
			box.radioButtonRoot = tabs.transform;
			box.eventReceiver = receiver;
			box.functionName = function;
			return box;
		}

		/// <summary>A row of the mission list: title, description, picture, status and its lock or check mark.</summary>
		static GameObject MissionRow()
		{
			GameObject row = new GameObject("MissionItem") { layer = LayerUI };
			// NGUI buttons take clicks only through a collider, so the row gets a BoxCollider
			// before its UIButton.
			row.AddComponent<BoxCollider>();
			UIButton button = row.AddComponent<UIButton>();
			MissionItem item = row.AddComponent<MissionItem>();
			item.MissionButton = button;
			// Completed rows are tinted green (0.4, 0.8, 0.4) and locked rows a mid grey (0.6 in
			// each channel).
			item.CompletedColor = new Color(0.4f, 0.8f, 0.4f, 1f);
			item.LockedColor = new Color(0.6f, 0.6f, 0.6f, 1f);
			item.MissionSprite = Sprite(row, "MissionSprite");
			item.MissionTitleLabel = Label(row, "MissionTitle", "");
			// Each of the row's text labels has a UILocalize on the same object, so MissionItem
			// can set keys rather than raw text.
			item.missionTitleLocalize = item.MissionTitleLabel.gameObject.AddComponent<UILocalize>();
			item.MissionDescriptionLabel = Label(row, "MissionDescription", "");
			item.missionDescriptionLocalize = item.MissionDescriptionLabel.gameObject.AddComponent<UILocalize>();
			item.StatusSprite = Sprite(row, "StatusSprite");
			item.statusLabel = Label(row, "Status", "");
			item.statusLocalize = item.statusLabel.gameObject.AddComponent<UILocalize>();
			return row;
		}

		// ---- briefing: objectives window (narration, music ducking) and the details window ----
		static void BuildBriefing(GameObject root, TCTUIController ui, AudioSource menuMusic)
		{
			GameObject objectives = Window(root, "MissionBriefing");
			MissionBriefingController briefing = objectives.AddComponent<MissionBriefingController>();
			// the window opens and closes with its slide: the narration starts when it is open and stops when it has closed
			Animated(objectives, Clip("missionBrief_objWin", 0.5f, At(0.5f, "toggleUIOpen"), At(0f, "toggleUIOpen")));
			// The menu music source is handed over so the briefing can lower it while the
			// narration plays.
			briefing.menuMusicAudio = menuMusic;
			GameObject narration = Child(objectives, "BriefingAudio");
			briefing.briefingAudio = narration.AddComponent<AudioSource>();
			// With playOnAwake off, the narration stays silent until the open event starts it.
			briefing.briefingAudio.playOnAwake = false;
			briefing.primaryFrame = Sprite(objectives, "PrimaryFrame");

			briefing.uiPrimaryObjectives = Child(objectives, "PrimaryObjectives");
			Label(briefing.uiPrimaryObjectives, "PrimaryTitle", "Primary objectives");
			GameObject primaryPanel = Child(briefing.uiPrimaryObjectives, "PrimaryObjectivesPanel");
			// The primary list clips to 440 by 450, which is about four 110-tall objective rows
			// (450 / 110 ≈ 4.1). The secondary list below clips to 200, so about 1.8 rows show.
			primaryPanel.AddComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 440f, 450f);
			briefing.primaryObjectivesPanel = primaryPanel;
			// The same panel object is stored twice: as a GameObject on the briefing controller
			// and as its UIDraggablePanel on the UI controller.
			ui.primaryObjectivesPanel = primaryPanel.AddComponent<UIDraggablePanel>();
			ui.primaryObjectivesGrid = ObjectiveGrid(primaryPanel, "PrimaryObjectivesGrid");

			briefing.uiSecondaryObjectives = Child(objectives, "SecondaryObjectives");
			Label(briefing.uiSecondaryObjectives, "SecondaryTitle", "Secondary objectives");
			GameObject secondaryPanel = Child(briefing.uiSecondaryObjectives, "SecondaryObjectivesPanel");
			secondaryPanel.AddComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 440f, 200f);
			briefing.secondaryObjectivesPanel = secondaryPanel;
			ui.secondaryObjectivesPanel = secondaryPanel.AddComponent<UIDraggablePanel>();
			ui.secondaryObjectivesGrid = ObjectiveGrid(secondaryPanel, "SecondaryObjectivesGrid");
			// One prefab, built by ObjectiveRow, is stored, and it is stored only in the primary
			// field.
			ui.primaryObjectivePrefab = Engine.BuildAsset(ObjectiveRow);

			Button(objectives, "AcceptMissionButton", root, "missionAccepted", "Accept");
			ui.MissionBriefObjectivesWindow = objectives;

			// Unlike the windows, the details panel is made with Child, so this code does not
			// switch it off.
			GameObject details = Child(root, "MissionDetails");
			Animated(details, Clip("missionBrief_detailWin", 0.5f));
			ui.missionBriefingTitleText = Localized(details, "BriefingTitle", "");
			GameObject body = Child(details, "BriefingBodyPanel");
			// The body text scrolls inside a 400 by 500 clip.
			body.AddComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 400f, 500f);
			ui.missionBriefingBodyTextPanel = body.AddComponent<UIDraggablePanel>();
			ui.missionBriefingBodyText = Localized(body, "BriefingBody", "");
			ui.MissionBriefDetailsWindow = details;
		}

		/// <summary>
		/// Objective grids stack rows vertically in 440 by 110 cells. Unlike the mission grid they
		/// are not sorted, so rows keep the order they were added in.
		/// </summary>
		static UIGrid ObjectiveGrid(GameObject panel, string name)
		{
			UIGrid grid = Child(panel, name).AddComponent<UIGrid>();
			grid.arrangement = UIGrid.Arrangement.Vertical;
			grid.cellWidth = 440f;
			grid.cellHeight = 110f;
			return grid;
		}

		/// <summary>A row of the briefing's objectives: its text and picture.</summary>
		static GameObject ObjectiveRow()
		{
			// An objective row has no collider, so it shows text and a picture but takes no
			// clicks.
			GameObject row = new GameObject("ObjectiveItem") { layer = LayerUI };
			Localized(row, "ObjectiveLabel", "");
			Child(row, "ObjectiveImage").AddComponent<UITexture>();
			return row;
		}

		// ---- the general message dialog ----
		static void BuildDialogs(GameObject root, TCTUIController ui)
		{
			GameObject general = Window(root, "GeneralDialog");
			// The message is set by localisation key, while the error text is set as a plain
			// label.
			ui.generalDialogMessage = Localized(general, "GeneralMessage", "");
			ui.generalDialogErrorText = Label(general, "GeneralErrorText", "");
			Button(general, "GeneralOkButton", root, "CloseGeneralDialog", "OK");
			ui.generalDialogWindow = general;
		}

		// ---- the unit database: categories, units, picture, stats and links ----
		static void BuildDatabase(GameObject root, MainMenuManager manager)
		{
			// The UI controller is taken from the root, where Build added it.
			TCTUIController ui = root.GetComponent<TCTUIController>();
			GameObject screen = Window(root, "DatabaseScreen");
			screen.AddComponent<UIPanel>();
			ui.databaseScreen = screen;
			// The one screen object is referenced from both the UI controller and the manager.
			manager.databaseMenuPanel = screen;

			GameObject categories = Child(screen, "CategoryPanel");
			categories.AddComponent<UIPanel>();
			ui.databaseCatPanel = categories;
			manager.databaseCategoryGrid = Child(categories, "CategoryGrid").AddComponent<UIGrid>();
			manager.databaseCategoryGrid.arrangement = UIGrid.Arrangement.Vertical;
			// Categories sit in 60-tall cells. Items use 80-tall cells inside a 500-tall clip, so
			// about six items show at once (500 / 80 = 6.25).
			manager.databaseCategoryGrid.cellHeight = 60f;

			GameObject items = Child(screen, "ItemPanel");
			items.AddComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 300f, 500f);
			ui.databaseItemPanel = items;
			manager.databaseItemsDragPanel = items.AddComponent<UIDraggablePanel>();
			manager.databaseItemGrid = Child(items, "ItemGrid").AddComponent<UIGrid>();
			manager.databaseItemGrid.arrangement = UIGrid.Arrangement.Vertical;
			manager.databaseItemGrid.cellHeight = 80f;

			manager.databaseSelectedItemTexture = Child(screen, "ItemPicture").AddComponent<UITexture>();
			GameObject stats = Child(screen, "StatsPanel");
			stats.AddComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 400f, 500f);
			manager.databaseStatsDragPanel = stats.AddComponent<UIDraggablePanel>();
			GameObject table = Child(stats, "StatsTable");
			// The UITable lays out the title, the subtitle and the stats text, and the stats panel
			// scrolls them as one block.
			manager.databaseStatsTable = table.AddComponent<UITable>();
			manager.databaseSelectedItemStatTitle = Label(table, "StatTitle", "");
			manager.databaseSelectedItemStatSubTitle = Label(table, "StatSubTitle", "");
			manager.databaseSelectedItemStats = Label(table, "StatsText", "");

			// The three row prefabs are built here and handed to the manager, which instantiates
			// them for the database lists.
			manager.databaseCategoryItemPrefab = Engine.BuildAsset(DatabaseCategoryRow);
			manager.databaseItemPrefab = Engine.BuildAsset(DatabaseItemRow);
			manager.databaseURLPrefab = Engine.BuildAsset(DatabaseLinkRow);
		}

		static GameObject DatabaseCategoryRow()
		{
			// The row is built with no parent and no receiver, only a function name; its checkbox
			// starts unchecked and its text comes through the localised ItemLabel.
			GameObject row = Button(null, "DatabaseCategory", null, "DatabaseCategoryButtonPressed", null);
			row.layer = LayerUI;
			row.AddComponent<UICheckbox>().startsChecked = false;
			Localized(row, "ItemLabel", "");
			return row;
		}

		static GameObject DatabaseItemRow()
		{
			// An item row has a "highlight" background sprite and two plain labels, for the name
			// and the description.
			GameObject row = Button(null, "DatabaseItem", null, "DatabaseItemButtonPressed", null);
			row.layer = LayerUI;
			Sprite(row, "Background", "highlight");
			Label(row, "ItemNameLabel", "");
			Label(row, "ItemDescriptionLabel", "");
			return row;
		}

		static GameObject DatabaseLinkRow()
		{
			// A link row has a collider and a label but no button script.
			GameObject row = new GameObject("DatabaseLink") { layer = LayerUI };
			row.AddComponent<BoxCollider>();
			Label(row, "Label", "");
			return row;
		}

		// ---- the IAP manager prefab ----
		static GameObject IAPManagerPrefab()
		{
			GameObject go = new GameObject("IAPManager");
			go.AddComponent<IAPManager>();
			return go;
		}

		// ---- the transition to a mission, with its loading screen: a tip, its picture, the progress bar and the start button ----
		static GameObject MissionTransition()
		{
			// The prefab carries both the transition and MissionLoading. Its loading screen is on
			// the UI layer, the progress slider starts at 0, and the start button has no receiver.
			GameObject transition = new GameObject("SMTransitionWithUserFeedback");
			transition.AddComponent<SMTransitionWithUserFeedback>();
			transition.AddComponent<MissionLoading>();
			GameObject screen = Child(transition, "LoadingScreen");
			screen.layer = LayerUI;
			screen.AddComponent<UIPanel>();
			Localized(screen, "MissionTipTitleLabel", "");
			Localized(screen, "MissionTipLabel", "");
			Child(screen, "MissionTipTexture").AddComponent<UITexture>();
			Child(screen, "MissionTipProgressBar").AddComponent<UISlider>().sliderValue = 0f;
			Button(screen, "MissionTipStartButton", null, null, "Start mission");
			return transition;
		}

		// ---- helpers ----
		/// <summary>A window that is off until the code opens it.</summary>
		static GameObject Window(GameObject parent, string name)
		{
			// A deactivated parent leaves all its children inactive in the hierarchy, but Find
			// below still reaches them because it includes inactive objects.
			GameObject go = Child(parent, name);
			go.SetActive(false);
			return go;
		}

		static UIInput TextField(GameObject parent, string name)
		{
			GameObject go = Child(parent, name);
			// With the collider disabled the field cannot be focused until something enables it.
			go.AddComponent<BoxCollider>().enabled = false;
			UIInput input = go.AddComponent<UIInput>();
			// The input shows its text through a label child named "Label".
			input.label = Label(go, "Label", "");
			return input;
		}

		/// <summary>
		/// The description of one animation clip, which Animated turns into a real AnimationClip.
		/// </summary>
		struct ClipSpec
		{
			public string name;
			public float length;
			public AnimationEvent[] events;
		}

		/// <summary>
		/// Because of params, a call with no events passes an empty array rather than null, so the
		/// event loop in Animated just runs zero times.
		/// </summary>
		static ClipSpec Clip(string name, float length, params AnimationEvent[] events)
		{
			return new ClipSpec { name = name, length = length, events = events };
		}

		static AnimationEvent At(float time, string function)
		{
			// The time is measured in seconds from the start of the clip, and the function name is
			// what the event calls on the animated object.
			return new AnimationEvent { time = time, functionName = function };
		}

		static Animation Animated(GameObject go, params ClipSpec[] clips)
		{
			// With playAutomatically off, nothing plays on start; the code must play each clip by
			// name.
			Animation animation = go.AddComponent<Animation>();
			animation.playAutomatically = false;
			foreach (ClipSpec spec in clips)
			{
				AnimationClip clip = new AnimationClip { name = spec.name, length = spec.length };
				foreach (AnimationEvent e in spec.events) clip.AddEvent(e);
				// Each clip is added under its spec name, which is the name the code plays it by.
				animation.AddClip(clip, spec.name);
			}
			return animation;
		}

		/// <summary>A child anywhere below the root, active or not.</summary>
		static GameObject Find(GameObject root, string name)
		{
			// Passing true includes inactive objects, and the list starts with the root itself. If
			// several objects share the name, the first one in hierarchy order is returned.
			foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
				if (t.name == name) return t.gameObject;
			return null;
		}
	}
}
