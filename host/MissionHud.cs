// The HUD of the mission scenes as the Unity project held it: the "HUDManager" object with its
// prefabs (the level HUD it instantiates, with every widget and named child that HUDManager finds,
// the context and sub-context menus, the objective, level-up, store and character-selector rows and
// the indicators it recycles), the "ControlManager" with UnitControlManager and its finger-gesture
// recognizers and lines, the selection highlight, and the HUDUnit prefab that each unit's
// HUDUnitCreator puts over it. The UI lives on layer 9 (Globals.layerUI) under an orthographic UI
// camera far below the battlefield; its taps come through the start program's "click".
using System;
using UnityEngine;
using static Host.Build;

namespace Host
{
	public static class MissionHud
	{
		/// <summary>
		/// Layer 9 is both the layer of every HUD prefab root built here and the UI camera's
		/// culling mask (1 &lt;&lt; 9 = 512), so these two must stay in step.
		/// </summary>
		public const int LayerUI = 9;
		/// <summary>Pixels to world units under the UI root (a screen 800 pixels high is 2 units high, as NGUI scales it).</summary>
		const float PixelScale = 2f / 800f;
		/// <summary>
		/// The UI root and every HUD widget under it inherit this offset of 1000 units down on y.
		/// </summary>
		static readonly Vector3 UIRootPosition = new Vector3(0f, -1000f, 0f);

		/// <summary>
		/// Builds the HUD objects of a mission scene: "HUDManager" (returned; with HUDSelectionInfo and HUDLootPickup, the listeners
		/// of "hud_selection_info" and "hud_loot_pickup"), "ControlManager" (UnitControlManager with the tap, drag, pinch, rotation
		/// and long-press recognizers, the drag line and the grenade range circle) and "SelectionHighlight".
		/// Call it from a scene builder; the scene itself adds the main camera, the LevelManager with its LevelStats and the units.
		/// </summary>
		public static GameObject Build()
		{
			// The HUDManager component comes first because BuildControlManager receives it and
			// stores it in UnitControlManager.hudManager.
			GameObject hudObject = new GameObject("HUDManager");
			HUDManager hud = hudObject.AddComponent<HUDManager>();
			hud.levelHUDPrefab = Engine.BuildAsset(LevelHUD);
			hud.objectiveMarkerPrefab = Engine.BuildAsset(ObjectiveMarker);
			hud.hudSelectionInfoPanelPrefab = Engine.BuildAsset(SelectionInfoPanel);
			hud.newContactIndicatorPrefab = Engine.BuildAsset(NewContactIndicator);
			hud.coverIconPrefab = Engine.BuildAsset(CoverIcon);
			hud.eventIndicatorPrefab = Engine.BuildAsset(EventIndicator);
			hud.missionObjectiveItemPrefab = Engine.BuildAsset(ObjectiveItem);
			// The big objective row is made by the same ObjectiveItem builder, so both objective
			// prefabs have the same title and description children.
			hud.missionObjectiveItemPrefabBig = Engine.BuildAsset(ObjectiveItem);
			hud.missionSkirmishStatPrefab = Engine.BuildAsset(SkirmishStat);
			hud.unitLevelUpStatusItemPrefab = Engine.BuildAsset(LevelUpItem);
			hud.cooldownIconPrefab = Engine.BuildAsset(CooldownIcon);
			hud.damageIndicatorPrefab = Engine.BuildAsset(DamageIndicator);
			hud.characterSelectorPrefab = Engine.BuildAsset(CharacterSelector);
			hud.IAPItemPrefab = Engine.BuildAsset(IAPItem);
			// HUDSelectionInfo and HUDLootPickup go on the HUDManager object itself, not on a
			// child.
			hudObject.AddComponent<HUDSelectionInfo>();
			hudObject.AddComponent<HUDLootPickup>();

			// These two calls come after the HUDManager is set up; only the control manager needs
			// a reference to it.
			BuildControlManager(hud);
			BuildSelectionHighlight();
			return hudObject;
		}

		/// <summary>
		/// Puts the five gesture recognizers and two hidden line renderers on one "ControlManager"
		/// object and hands each to UnitControlManager through its fields, so the control manager
		/// reads gestures from its own object.
		/// </summary>
		static void BuildControlManager(HUDManager hud)
		{
			GameObject go = new GameObject("ControlManager");
			UnitControlManager control = go.AddComponent<UnitControlManager>();
			control.hudManager = hud;
			control.tapGesture = go.AddComponent<TapGestureRecognizer>();
			control.dragGesture = go.AddComponent<DragGestureRecognizer>();
			control.pinchGesture = go.AddComponent<PinchGestureRecognizer>();
			control.rotateGesture = go.AddComponent<RotationGestureRecognizer>();
			control.longPressGesture = go.AddComponent<LongPressGestureRecognizer>();
			GameObject drag = new GameObject("DragLine");
			drag.transform.parent = go.transform;
			control.dragLineRenderer = drag.AddComponent<LineRenderer>();
			// Two vertices make the drag line a single straight segment. The renderer starts
			// disabled and stays invisible until it is enabled again.
			control.dragLineRenderer.SetVertexCount(2);
			control.dragLineRenderer.enabled = false;
			GameObject range = new GameObject("GrenadeRange");
			range.transform.parent = go.transform;
			control.grenadeRangeLineRenderer = range.AddComponent<LineRenderer>();
			// With useWorldSpace off, the circle's points are relative to the GrenadeRange
			// transform, so moving or scaling that object moves or resizes the drawn range.
			control.grenadeRangeLineRenderer.useWorldSpace = false;
			control.grenadeRangeLineRenderer.enabled = false;
		}

		/// <summary>
		/// The ring is the highlight's visible object. Its two ping-pong tweens are built disabled,
		/// so the ring neither pulses nor bobs until they are enabled.
		/// </summary>
		static void BuildSelectionHighlight()
		{
			GameObject go = new GameObject("SelectionHighlight");
			SelectionHighlight highlight = go.AddComponent<SelectionHighlight>();
			GameObject ring = new GameObject("HighlightRing");
			ring.transform.parent = go.transform;
			ring.AddComponent<MeshRenderer>();
			highlight.highlightObject = ring;
			highlight.colorTween = ring.AddComponent<TweenColor>();
			// PingPong runs the tween from its start value to "to" and back again repeatedly. Here
			// the ring's colour swings toward white at 0.3 alpha.
			highlight.colorTween.style = UITweener.Style.PingPong;
			highlight.colorTween.to = new Color(1f, 1f, 1f, 0.3f);
			highlight.colorTween.enabled = false;
			highlight.positionTween = ring.AddComponent<TweenPosition>();
			highlight.positionTween.style = UITweener.Style.PingPong;
			// The position tween swings the ring 0.3 units up along y and back.
			highlight.positionTween.to = new Vector3(0f, 0.3f, 0f);
			highlight.positionTween.enabled = false;
		}

		// ---- the level HUD prefab: UI root, camera, panel, anchor and every widget HUDManager finds ----
		static GameObject LevelHUD()
		{
			GameObject root = new GameObject("LevelHUD") { layer = LayerUI };
			// A manual height of 800 matches PixelScale: 800 pixels × 0.0025 = 2 world units.
			root.AddComponent<UIRoot>().manualHeight = 800;
			root.transform.position = UIRootPosition;
			root.transform.localScale = new Vector3(PixelScale, PixelScale, PixelScale);
			GameObject cameraObject = Child(root, "Camera");
			Camera camera = cameraObject.AddComponent<Camera>();
			camera.orthographic = true;
			// An orthographic size of 1 shows 2 units of height. That equals the 800 scaled
			// pixels, so one widget pixel maps to one screen pixel at 800 pixels high.
			camera.orthographicSize = 1f;
			// The camera draws only layer 9 (mask 512), so battlefield objects on other layers
			// never show through the HUD view.
			camera.cullingMask = 1 << LayerUI;
			// A higher depth makes this camera render after cameras of lower depth, which puts the
			// HUD over the scene.
			camera.depth = 1f;
			cameraObject.AddComponent<UICamera>();
			cameraObject.AddComponent<UIAnchor>();
			// The camera sits 100 pixels back in the root's local space. AnchorCenter's +100 below
			// places the widgets 100 pixels in front of it.
			cameraObject.transform.localPosition = new Vector3(0f, 0f, -100f);
			GameObject panel = Child(cameraObject, "Panel");
			panel.AddComponent<UIPanel>();
			GameObject anchor = Child(panel, "AnchorCenter");
			anchor.transform.localPosition = new Vector3(0f, 0f, 100f);
			anchor.AddComponent<UIAnchor>();

			// the header: pause, points, bio-humans, support, timer
			Button(anchor, "PauseButton", null, "ToggleOptionsMenu", null, true, new Vector3(600f, 360f), new Vector2(60f, 60f));
			Label(anchor, "PointsVarLabel", "0 + 0", new Vector3(0f, 370f));
			GameObject bioHuman = Button(anchor, "BioHumanPanel", null, "BioHumanCounterPressed", null, true, new Vector3(-600f, 360f), new Vector2(60f, 60f));
			Sprite(bioHuman, "BioHumanIcon", "BioHuman");
			Label(bioHuman, "BioHumanVarLabel", "0", new Vector3(30f, 0f));
			GameObject support = Child(anchor, "SupportPanel", new Vector3(-500f, 360f));
			Label(support, "LightAirVarLabel", "0", Vector3.zero);
			Label(support, "HeavyAirVarLabel", "0", new Vector3(40f, 0f));
			Label(support, "BloodhoundDropVarLabel", "0", new Vector3(80f, 0f));
			GameObject timerFrame = Child(anchor, "TimerFrame", new Vector3(300f, 370f));
			// The timer frame's sprite starts disabled, as do the info message label and the
			// default action sprite below.
			timerFrame.AddComponent<UISprite>().enabled = false;
			Label(timerFrame, "TimerLabel", "", Vector3.zero);
			Localized(anchor, "InfoMessageTitleLabel", "", new Vector3(0f, 300f));
			Sprite(anchor, "InfoMessageFrame", "MessageFrame").transform.localPosition = new Vector3(0f, 260f);
			Localized(anchor, "InfoMessageLabel", "", new Vector3(0f, 260f)).GetComponent<UILabel>().enabled = false;
			Sprite(anchor, "DefaultActionSprite", "Move").enabled = false;

			// the ship buttons (space missions; the infantry missions hide them)
			GameObject blaster = Button(anchor, "FireBlasterButton", null, "FireBlaster", null, true, new Vector3(560f, -300f), new Vector2(90f, 90f));
			blaster.AddComponent<UIButtonSound>();
			// The recharge fill gets a non-uniform local scale of 34 × 14 under the blaster
			// button.
			Sprite(blaster, "RechargeFill", "RechargeFill").transform.localScale = new Vector3(34f, 14f, 1f);
			GameObject missile = Button(anchor, "FireMissileButton", null, "FireMissile", null, true, new Vector3(450f, -300f), new Vector2(90f, 90f));
			Sprite(missile, "Background", "ButtonBackground");
			Label(missile, "MissileQuantity", "0", new Vector3(30f, -30f));
			GameObject shields = Button(anchor, "ActivateShieldsButton", null, "ActivateShields", null, true, new Vector3(340f, -300f), new Vector2(90f, 90f));
			Slider(shields, "ShieldBar", 0f);
			Label(shields, "ShieldQuantity", "0", new Vector3(30f, -30f));
			GameObject swap = Button(anchor, "SwapMissileButton", null, "SwapMissile", null, true, new Vector3(230f, -300f), new Vector2(90f, 90f));
			Sprite(swap, "Missile1Icon", "Missile1");
			Sprite(swap, "Missile2Icon", "Missile2");
			Sprite(swap, "Missile3Icon", "Missile3");
			Localized(swap, "CurrentMissileType", "", new Vector3(0f, 40f));

			// the squad's portraits
			GameObject selection = Child(anchor, "CharacterSelection", new Vector3(-560f, -330f));
			// The portraits are spaced 110 pixels apart across the row.
			UIGrid portraits = Child(selection, "Grid").AddComponent<UIGrid>();
			portraits.cellWidth = 110f;

			// the context menus
			GameObject context = Child(anchor, "ContextMenu");
			// The nine buttons form a 3 × 3 grid. i % 3 − 1 gives column −1, 0 or 1, and 1 − i / 3
			// gives row 1, 0 or −1. For i = 5 that is column 1 and row 0, so x = 90, y = 0.
			// Button0 is top-left at (−90, 90) and Button8 is bottom-right at (90, −90).
			for (int i = 0; i < 9; i++)
			{
				GameObject button = Child(context, "Button" + i, new Vector3((i % 3 - 1) * 90f, (1 - i / 3) * 90f));
				// The 80-pixel colliders on a 90-pixel pitch leave a 10-pixel gap, so a tap
				// between buttons hits none of them.
				button.AddComponent<BoxCollider>().size = new Vector3(80f, 80f, 1f);
				Sprite(button, "Icon", "");
			}
			// HUDContextMenu is added after its nine buttons exist. Unity runs Awake during
			// AddComponent on an active object, so anything it looks up there already exists.
			context.AddComponent<HUDContextMenu>();
			GameObject subContext = Child(anchor, "SubContextMenu");
			for (int i = 0; i < 4; i++)
			{
				// The four sub-menu rows stack downward at y = 0, −70, −140 and −210. Their
				// 60-pixel-high colliders leave 10 pixels between rows.
				GameObject button = Child(subContext, "Button" + i, new Vector3(0f, i * -70f));
				button.AddComponent<BoxCollider>().size = new Vector3(200f, 60f, 1f);
				Sprite(button, "Icon", "");
				Label(button, "Label", "", new Vector3(60f, 0f));
			}
			subContext.AddComponent<HUDSubContextMenu>();

			// the tutorial message box
			GameObject tutorial = Child(anchor, "TutorialMessageBox", new Vector3(0f, -50f));
			Localized(tutorial, "TutorialMessageLabel", "", Vector3.zero);
			Button(tutorial, "TutorialMessageOkButton", null, "HideTutorialMessage", "buttonOK", true, new Vector3(0f, -80f), new Vector2(120f, 50f));

			// the options (pause) panel
			GameObject options = Child(anchor, "OptionsPanel");
			options.AddComponent<UIPanel>();
			Localized(options, "MissionNameLabel", "", new Vector3(0f, 200f));
			Button(options, "ContinueButton", null, "ToggleOptionsMenu", "buttonContinue", true, new Vector3(0f, 100f), new Vector2(300f, 60f));
			Button(options, "ObjectivesButton", null, "ShowObjectivesPanel", "buttonObjectives", true, new Vector3(0f, 30f), new Vector2(300f, 60f));
			Button(options, "HelpButton", null, "ShowHelpPanel", "buttonHelp", true, new Vector3(0f, -40f), new Vector2(300f, 60f));
			// the pause-orders option: HUDManager sets itself as the receiver
			Button(options, "PauseOrdersModeCheckbox", null, null, "Pause for orders", false, new Vector3(0f, -110f), new Vector2(300f, 60f)).AddComponent<UICheckbox>().functionName = "TogglePauseOrdersMode";
			Button(options, "EndMissionButton", null, "EndMission", "buttonEndMission", true, new Vector3(0f, -180f), new Vector2(300f, 60f));
			GameObject music = Child(options, "MusicVolumeSlider", new Vector3(0f, -250f));
			// The collider is what lets the slider receive taps. The slider reports changes
			// through OnMusicVolumeChange.
			music.AddComponent<BoxCollider>().size = new Vector3(300f, 40f, 1f);
			UISlider musicSlider = music.AddComponent<UISlider>();
			musicSlider.functionName = "OnMusicVolumeChange";

			// the mission objectives box
			GameObject objectives = Child(anchor, "MissionObjectivesBox");
			objectives.AddComponent<UIPanel>();
			// Vertical arrangement stacks the objective rows put in this grid one under another.
			Child(objectives, "ObjectivesGrid").AddComponent<UIGrid>().arrangement = UIGrid.Arrangement.Vertical;
			Button(objectives, "MissionObjectivesOkButton", null, "HideObjectivesPanel", "buttonOK", true, new Vector3(0f, -300f), new Vector2(120f, 50f));

			// the help box: the touch help, or the keyboard and mouse help
			GameObject help = Child(anchor, "HelpBox");
			help.AddComponent<UIPanel>();
			// The two help labels are set up crosswise. Each has the destroy action; the localized
			// help text lists KeyboardMouse, and the keyboard text lists Touchscreen.
			ControlsTypeActiveControl touchHelp = Localized(help, "HelpLabel", "helpText", Vector3.zero).gameObject.AddComponent<ControlsTypeActiveControl>();
			touchHelp.action = PlatformActions.destroy;
			touchHelp.controlTypes = new System.Collections.Generic.List<ControlTypes> { ControlTypes.KeyboardMouse };
			// This label is built from a literal English string, without a position argument,
			// unlike the localized keys used elsewhere.
			ControlsTypeActiveControl keyboardHelp = Label(help, "KeyboardHelpLabel", "Drag from a squad member to move or attack; hold Ctrl and drag to select several.").gameObject.AddComponent<ControlsTypeActiveControl>();
			keyboardHelp.action = PlatformActions.destroy;
			keyboardHelp.controlTypes = new System.Collections.Generic.List<ControlTypes> { ControlTypes.Touchscreen };
			Button(help, "HelpBoxOkButton", null, "HideHelpPanel", "buttonOK", true, new Vector3(0f, -300f), new Vector2(120f, 50f));

			// the selection dialog
			GameObject dialog = Child(anchor, "SelectionDialogPanel");
			dialog.AddComponent<UIPanel>();
			GameObject dialogMenu = Child(dialog, "Menu");
			Localized(dialogMenu, "TitleLabel", "", new Vector3(0f, 120f));
			Label(dialogMenu, "DescriptionLabel", "", new Vector3(0f, 40f));
			Button(dialogMenu, "OkButton", null, "SelectionDialogPanelOkButtonPressed", "buttonOK", true, new Vector3(-100f, -80f), new Vector2(160f, 60f));
			Button(dialogMenu, "NoButton", null, "SelectionDialogPanelNoButtonPressed", "buttonNo", true, new Vector3(100f, -80f), new Vector2(160f, 60f));

			// the store
			GameObject store = Child(anchor, "IAPPanel");
			store.AddComponent<UIPanel>();
			GameObject storeMenu = Child(store, "Menu");
			GameObject itemList = Child(storeMenu, "ItemList");
			// The store rows, built from the IAPItem prefab, are meant for this vertical grid.
			Child(itemList, "ItemGrid").AddComponent<UIGrid>().arrangement = UIGrid.Arrangement.Vertical;
			Button(storeMenu, "CancelButton", null, "IAPPanelCancelButtonPressed", "buttonClose", true, new Vector3(0f, -300f), new Vector2(160f, 60f));

			// the restrictor that keeps taps off the battlefield while a panel shows
			GameObject restrictorHex = Sprite(anchor, "RestrictorHex", "Restrictor").gameObject;
			restrictorHex.transform.localPosition = new Vector3(0f, 0f, 10f);
			restrictorHex.AddComponent<BoxCollider>().size = new Vector3(1280f, 800f, 1f);
			Sprite(anchor, "RestrictorGlow", "RestrictorGlow");

			// the end mission box
			GameObject end = Child(anchor, "EndMissionBox");
			end.AddComponent<UIPanel>();
			Localized(end, "MissionOutcomeLabel", "", new Vector3(0f, 300f));
			Localized(end, "EndMissionDescriptionLabel", "", new Vector3(0f, 250f));
			GameObject endPanel = Child(end, "EndMissionPanel");
			endPanel.AddComponent<UIPanel>();
			// UIDraggablePanel on the inner panel lets the end-of-mission objectives grid be
			// dragged to scroll.
			endPanel.AddComponent<UIDraggablePanel>();
			Child(endPanel, "EndMissionObjectivesGrid").AddComponent<UIGrid>().arrangement = UIGrid.Arrangement.Vertical;
			Button(end, "EndMissionOkButton", null, "CloseEndMissionPanel", "buttonOK", true, new Vector3(0f, -320f), new Vector2(160f, 60f));
			Button(end, "EndMissionShareButton", null, "ShareScore", "buttonShare", true, new Vector3(200f, -320f), new Vector2(160f, 60f));
			// The two share buttons share one parent, so they can be shown or hidden together.
			GameObject shares = Child(end, "MultipleShareButtons");
			Button(shares, "EndMissionShareFBButton", null, "ShareScoreFB", null, true, new Vector3(200f, -250f), new Vector2(60f, 60f));
			Button(shares, "EndMissionShareTwitterButton", null, "ShareScoreTwitter", null, true, new Vector3(270f, -250f), new Vector2(60f, 60f));
			return root;
		}

		// ---- the rows and indicators HUDManager instantiates ----
		static GameObject ObjectiveItem()
		{
			// Each row prefab below starts on layer 9 so the UI camera draws it once it is placed
			// under the HUD.
			GameObject go = new GameObject("ObjectiveItem") { layer = LayerUI };
			Localized(go, "ObjectiveTitle", "", new Vector3(0f, 30f));
			Label(go, "ObjectiveDescription", "", Vector3.zero);
			return go;
		}

		static GameObject SkirmishStat()
		{
			GameObject go = new GameObject("SkirmishStat") { layer = LayerUI };
			Localized(go, "StatTitle", "", Vector3.zero);
			Label(go, "StatValue", "", new Vector3(200f, 0f));
			return go;
		}

		static GameObject LevelUpItem()
		{
			GameObject go = new GameObject("LevelUpItem") { layer = LayerUI };
			Sprite(go, "Portrait", "");
			Localized(go, "UnitName", "", new Vector3(100f, 60f));
			// The loop builds two identical sections whose child names carry the kind, such as
			// "MeleeProgressBar". Ranged sits at y = 0 and Melee 60 pixels lower.
			foreach (string kind in new[] { "Ranged", "Melee" })
			{
				GameObject section = Child(go, kind + "Section", new Vector3(100f, kind == "Ranged" ? 0f : -60f));
				Slider(section, kind + "ProgressBar", 0f);
				Label(section, kind + "ValueLabel", "", new Vector3(200f, 0f));
				// The "Level up!" label starts disabled in each section.
				Label(section, kind + "LevelUpLabel", "Level up!", new Vector3(260f, 0f)).enabled = false;
			}
			return go;
		}

		static GameObject IAPItem()
		{
			GameObject go = new GameObject("IAPItem") { layer = LayerUI };
			// One 400 × 60 collider on the row root covers the description and the button area.
			go.AddComponent<BoxCollider>().size = new Vector3(400f, 60f, 1f);
			go.AddComponent<HUDIAPButton>();
			Label(go, "DescriptionLabel", "", Vector3.zero);
			GameObject button = Child(go, "IAPButton", new Vector3(250f, 0f));
			Label(button, "Label", "", Vector3.zero);
			return go;
		}

		static GameObject CharacterSelector()
		{
			GameObject go = new GameObject("CharacterSelector") { layer = LayerUI };
			// The 100-pixel collider makes the whole portrait tappable.
			go.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
			Sprite(go, "Portrait", "");
			Label(go, "NameLabel", "", new Vector3(0f, 60f));
			// The health bar starts full (value 1) and is moved below the portrait.
			Slider(go, "HealthBar", 1f).transform.localPosition = new Vector3(0f, -55f);
			Sprite(go, "WeaponIcon", "");
			Sprite(go, "SelectedFrame", "SelectedFrame");
			go.AddComponent<HUDCharacterSelector>();
			return go;
		}

		static GameObject NewContactIndicator()
		{
			GameObject go = new GameObject("NewContactIndicator") { layer = LayerUI };
			Sprite(go, "Icon", "NewContact");
			// Both tweens start disabled, so the indicator is static until they are enabled.
			go.AddComponent<TweenAlpha>().enabled = false;
			go.AddComponent<TweenScale>().enabled = false;
			go.AddComponent<HUDNewContactIndicator>();
			return go;
		}

		static GameObject DamageIndicator()
		{
			GameObject go = new GameObject("DamageIndicator") { layer = LayerUI };
			HUDDamageIndicator indicator = go.AddComponent<HUDDamageIndicator>();
			// The fade runs from alpha 1 to 0 on the indicator root, while the label's own
			// position tween moves it up to y = 40. Both start disabled.
			TweenAlpha alpha = go.AddComponent<TweenAlpha>();
			alpha.from = 1f;
			alpha.to = 0f;
			alpha.enabled = false;
			UILabel label = Label(go, "DamageLabel", "", Vector3.zero);
			TweenPosition rise = label.gameObject.AddComponent<TweenPosition>();
			rise.to = new Vector3(0f, 40f, 0f);
			rise.enabled = false;
			// The damage label is handed to the indicator directly, not found by name.
			indicator.damageLabel = label;
			return go;
		}

		static GameObject CoverIcon()
		{
			GameObject go = new GameObject("CoverIcon") { layer = LayerUI };
			Sprite(go, "Icon", "Cover");
			go.AddComponent<HUDCover>();
			return go;
		}

		static GameObject ObjectiveMarker()
		{
			GameObject go = new GameObject("ObjectiveMarker") { layer = LayerUI };
			Sprite(go, "Icon", "Objective");
			HUDObjectiveMarker marker = go.AddComponent<HUDObjectiveMarker>();
			// The marker keeps the UILocalize returned by Localized as its objective label.
			marker.objectiveLabel = Localized(go, "ObjectiveLabel", "", new Vector3(0f, 30f));
			return go;
		}

		/// <summary>The event indicator: a marker in the world over the place a mission event points at.</summary>
		static GameObject EventIndicator()
		{
			// Unlike the other prefabs, this one keeps the default layer. The UI camera's layer-9
			// mask therefore leaves it out, and it can appear among the world's objects.
			GameObject go = new GameObject("EventIndicator");
			go.AddComponent<MeshRenderer>();
			return go;
		}

		static GameObject CooldownIcon()
		{
			GameObject go = new GameObject("CooldownIcon") { layer = LayerUI };
			Sprite(go, "Icon", "Cooldown");
			// The cooldown bar starts empty (value 0).
			Slider(go, "CooldownBar", 0f);
			go.AddComponent<HUDCooldownIcon>();
			return go;
		}

		/// <summary>The unit info panel of the orders menu's Stats button: the unit's name, health, weapon and attack values.</summary>
		static GameObject SelectionInfoPanel()
		{
			GameObject go = new GameObject("SelectionInfoPanel") { layer = LayerUI };
			go.AddComponent<UIPanel>();
			Localized(go, "UnitNameLabel", "", new Vector3(0f, 90f));
			Label(go, "HealthLabel", "", new Vector3(0f, 50f));
			Localized(go, "WeaponLabel", "", new Vector3(0f, 10f));
			Label(go, "RangedLabel", "", new Vector3(0f, -30f));
			Label(go, "MeleeLabel", "", new Vector3(0f, -70f));
			// The close button is built without a function name.
			Button(go, "SelectionInfoCloseButton", null, null, "buttonClose", true, new Vector3(0f, -130f), new Vector2(160f, 60f));
			return go;
		}

		/// <summary>The HUD over a unit (HUDUnitCreator puts one under the anchor for each unit): health bar, heal and cloak bars, cover, defend and stun icons, name, passengers.</summary>
		public static GameObject HUDUnitPrefab()
		{
			GameObject go = new GameObject("HUDUnit") { layer = LayerUI };
			HUDUnit unit = go.AddComponent<HUDUnit>();
			unit.healthBarSlider = Slider(go, "HealthBar", 1f);
			// The frame and fill sprites are children of the slider object, so they move with the
			// health bar.
			unit.healthBarFrame = Sprite(unit.healthBarSlider.gameObject, "Frame", "HealthFrame");
			unit.healthBarForeground = Sprite(unit.healthBarSlider.gameObject, "Foreground", "HealthFill");
			unit.healProgressBar = Slider(go, "HealProgressBar", 0f);
			unit.healIcon = Sprite(unit.healProgressBar.gameObject, "HealIcon", "Medicalkit");
			unit.cloakProgressBar = Slider(go, "CloakProgressBar", 0f);
			unit.coverIcon = Sprite(go, "CoverIcon", "Cover");
			// The cover icon's alpha tween swings it toward 0.4 and back. It starts disabled like
			// the icon itself.
			unit.coverIconAlpha = unit.coverIcon.gameObject.AddComponent<TweenAlpha>();
			unit.coverIconAlpha.style = UITweener.Style.PingPong;
			unit.coverIconAlpha.to = 0.4f;
			unit.coverIconAlpha.enabled = false;
			unit.coverBadIcon = Sprite(go, "CoverBadIcon", "CoverBad");
			unit.defendIcon = Sprite(go, "DefendIcon", "Defend");
			unit.stunnedIcon = Sprite(go, "StunnedIcon", "Stunned");
			// All four status icons start hidden.
			foreach (UISprite icon in new[] { unit.coverIcon, unit.coverBadIcon, unit.defendIcon, unit.stunnedIcon }) icon.enabled = false;
			UILocalize name = Localized(go, "UnitNameLabel", "", new Vector3(0f, 30f));
			// The UILabel sits on the same object as the UILocalize that Localized returns, so
			// GetComponent finds it there.
			unit.unitNameLabel = name.GetComponent<UILabel>();
			// The name gets its own ping-pong fade toward 0.3 alpha, also disabled at start.
			TweenAlpha nameAlpha = name.gameObject.AddComponent<TweenAlpha>();
			nameAlpha.style = UITweener.Style.PingPong;
			nameAlpha.to = 0.3f;
			nameAlpha.enabled = false;
			GameObject vehicle = Child(go, "VehicleStatPanel", new Vector3(40f, 0f));
			// The passenger count label starts hidden with a value of "0".
			Label(vehicle, "UnitQuantityLabel", "0", new Vector3(20f, 0f)).enabled = false;
			return go;
		}

		// ---- helpers ----
		static UISlider Slider(GameObject parent, string name, float value)
		{
			// The slider is put on a new named child of the parent, and its starting value is set.
			// Every call in this class passes 0 for empty or 1 for full.
			GameObject go = Child(parent, name);
			UISlider slider = go.AddComponent<UISlider>();
			slider.sliderValue = value;
			return slider;
		}
	}
}
