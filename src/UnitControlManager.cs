/*
 * Turns touch and mouse gestures into unit selection, context menus and orders for the player's
 * units. Start caches the player's units, picks a screen offset for drag end points, and installs
 * a global filter so touches over UI colliders never reach the gesture recognizers. A tap goes
 * through ProcessTapPress, then PickUnit, then UnitSelected or ShowContextMenu. A drag on a unit
 * draws a line; on release it either runs DefaultOrders or, if the finger stayed still long enough
 * (tracked in Update), opens a context menu. The HUD returns the chosen button through
 * OnContextMenuOrder, which sends orders with SendMessage and then calls ClearSelectedUnits. The
 * handlers share the selection fields, and PauseGame switches Time.timeScale between 0 and 1
 * around order choice.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class UnitControlManager : MonoBehaviour
{
	/// <summary>
	/// Start always overwrites this with the component found on the object named "HUDManager", so
	/// any value assigned in the inspector is replaced.
	/// </summary>
	public HUDManager hudManager;
	public DragGestureRecognizer dragGesture;
	public RotationGestureRecognizer rotateGesture;
	public PinchGestureRecognizer pinchGesture;
	public TapGestureRecognizer tapGesture;
	public LongPressGestureRecognizer longPressGesture;
	/// <summary>
	/// Two-point line from the dragged unit to the ground point under the finger. It is enabled in
	/// OnDragBegin and disabled when a drag ends with a unit selected.
	/// </summary>
	public LineRenderer dragLineRenderer;
	/// <summary>
	/// Draws the grenade range circle. Its vertices are offsets from this renderer's transform,
	/// which ShowGrenadeRangeCircle moves onto the unit.
	/// </summary>
	public LineRenderer grenadeRangeLineRenderer;

	/// <summary>
	/// Raised with true when a unit is picked for dragging or added to a selection, and with false
	/// when a context menu opens, a drag order is issued or the selection is cleared. It is static,
	/// so listeners need no reference to this component.
	/// </summary>
	public static event CommandLineVisible onCommandLineVisible;
	public delegate void CommandLineVisible(bool isCommandLineVisible);

	/// <summary>
	/// True when the last UnitSelected call came from a HUD portrait, or from a selection-box
	/// addition after the first unit. DefaultOrders and OnContextMenuOrder use it to choose their
	/// multi-unit paths. ClearSelectedUnits resets it.
	/// </summary>
	public static bool portraitsSelected;
	private Transform grenadeRangeTransform;
	private Camera NGUICamera;

	/// <summary>
	/// The unit that single-unit orders are sent to. It can differ from the last tapped unit: a
	/// carried passenger is redirected to its carrier, and a single list entry is copied back in
	/// ShowContextMenu.
	/// </summary>
	private Transform selectedUnit;
	private BaseManager selectedUnitManager;
	private ShipManager playerShipManager;
	/// <summary>
	/// The unit an order acts on, such as an attack or embark target. It is picked under the tap
	/// point or under the drag end point.
	/// </summary>
	private Transform target;
	/// <summary>
	/// Screen-space position, not a world point. OrderMove, OrderWalk, OrderDefend and PickLocation
	/// all receive it as screen coordinates.
	/// </summary>
	private Vector3 targetPoint;
	private Vector3 selectedPoint;
	/// <summary>
	/// Units chosen through taps, portraits or the selection box. It stays empty while a single
	/// unit is being dragged; OnDragMove and OnDragEnd both require it to be empty.
	/// </summary>
	private BetterList<BaseManager> selectedUnitsList;
	private Rect selectionBoxRect;
	private bool selectionBoxActive;
	/// <summary>
	/// Player units currently inside the Ctrl-drag selection box. Membership changes call
	/// UnitSelected so the list and the selection stay in step.
	/// </summary>
	private BetterList<GameObject> selectionBoxUnitList = new BetterList<GameObject>();
	/// <summary>
	/// Filled once in Start with units on the player-unit layer owned by the player. In space ship
	/// missions element 0 is treated as the player's ship.
	/// </summary>
	private BetterList<GameObject> playerUnitsList = new BetterList<GameObject>();

	/// <summary>
	/// Set while a rotate or pinch gesture runs. ProcessTapPress ignores taps until it returns to
	/// None.
	/// </summary>
	private InputGestureTypes currentGesture;
	/// <summary>
	/// Real-time stamp of the drag start or of the last large finger movement. Real time is used so
	/// the hold timeout still runs while Time.timeScale is 0.
	/// </summary>
	private float dragHoldTimer;
	private float dragHoldTimerLimit = 0.4f;
	/// <summary>
	/// Squared pixel threshold. A drag step with MoveDelta under about 1.41 pixels counts as
	/// holding still.
	/// </summary>
	private float minSqrMoveDeltaForHold = 2f;
	/// <summary>
	/// Long-press-on-drag state machine. OnDragBegin sets None and OnDragMove sets Waiting. Update
	/// moves Waiting to Holding after dragHoldTimerLimit seconds. OnDragEnd then turns Holding into
	/// Cancelled so the real release is ignored.
	/// </summary>
	private DragHoldState currentDragState;
	private DragGestureRecognizer currentDragGesture;
	private Vector3 lastEndWorldPos = Vector3.zero;
	private Vector3 lastEndScreenPos = Vector3.zero;
	/// <summary>
	/// Pixels added to the finger's screen y before ray casting, so the drag end point sits above
	/// the finger instead of under it.
	/// </summary>
	private float endPosYOffset;
	private float keyboardRotateSpeed = 1f;
	private float keyboardZoomSpeed = 0.7f;
	/// <summary>
	/// Accumulates scaled frame time in Update. Because of that it stops advancing while the game
	/// is paused.
	/// </summary>
	private float blasterCoolDownTimer;
	private float blasterCoolDownTimerLimit = 1.0f;
	
	void Start ()
	{
		// Created here and not at the field, so it exists before any gesture callback can fire
		// after Start.
		selectedUnitsList = new BetterList<BaseManager>();
		grenadeRangeTransform = grenadeRangeLineRenderer.transform;
		
		// Screen.dpi is 0 when the platform cannot report it. Unknown and lower densities use a 40
		// pixel offset, denser screens use 60, and small-screen devices override both with 80.
		if (Screen.dpi == 0)
		{
			endPosYOffset = 40f;
		}
		else if (Screen.dpi < 200)
		{
			endPosYOffset = 40f;
		}
		else
		{
			endPosYOffset = 60f;
		}
		
		if (Globals.smallScreenDevice)
		{
			endPosYOffset = 80f;
		}
		
		hudManager = GameObject.Find("HUDManager").GetComponent<HUDManager>();
		currentGesture = InputGestureTypes.None;
		currentDragState = DragHoldState.None;
		
		portraitsSelected = false;

		// Installs the UI filter before any gesture is processed, so touches on HUD colliders are
		// dropped globally.
		FingerGestures.GlobalTouchFilter = FingerGesturesGlobalFilter;

		// Only objects tagged "unit" that are both on the player-unit layer and owned by Player
		// are kept. The order of the resulting list follows FindGameObjectsWithTag.
		GameObject[] unitArray = GameObject.FindGameObjectsWithTag("unit");
		foreach (GameObject unitObject in unitArray)
		{
			if (unitObject.layer == Globals.layerPlayerUnit)
			{
				if (unitObject.GetComponent<BaseManager>().thisUnitStats.unitOwner == UnitOwnerTypes.Player)
				{
					playerUnitsList.Add(unitObject);
				}
			}
		}

		// Space ship missions need at least one player unit carrying a ShipManager at index 0. The
		// shield count is shown on the HUD from the start.
		if (LevelManager.currentMissionType == MissionTypes.SpaceShip)
		{
			selectedUnit = playerUnitsList[0].transform;
			playerShipManager = selectedUnit.GetComponent<ShipManager>();
			hudManager.UpdateShieldQuantity(playerShipManager.thisUnitStats.shieldUses);
		}

		// The UI camera is needed by FingerGesturesGlobalFilter to cast rays into the HUD's layer.
		NGUICamera = UICamera.FindCameraForLayer(Globals.layerUI).camera;
	}
	
	/// <summary>
	/// Returns false, which rejects the touch, when a ray from the UI camera at the touch position
	/// hits a UI-layer collider within 200 units. Otherwise it returns true and the touch reaches
	/// the gesture recognizers.
	/// </summary>
	private bool FingerGesturesGlobalFilter(int fingerIndex, Vector2 position) 
	{
		LayerMask mask = 1 << Globals.layerUI;
		
		Ray ray = NGUICamera.ScreenPointToRay(new Vector3(position.x, position.y, 0f));
		return !Physics.Raycast(ray, 200f, mask.value);
	}
	
	void Update ()
	{
		// Drives the hold state. Waiting becomes Holding after dragHoldTimerLimit (0.4 s) of real
		// time without a reset from OnDragMove. Holding then calls OnDragEnd at once with the
		// stored gesture, which opens the context menu and marks the drag Cancelled.
		switch (currentDragState)
		{
		case DragHoldState.Waiting:
			if (Time.realtimeSinceStartup >= dragHoldTimer + dragHoldTimerLimit)
			{
				currentDragState = DragHoldState.Holding;
			}
			break;
		case DragHoldState.Holding:
			OnDragEnd(currentDragGesture);
			currentGesture = InputGestureTypes.None;

			// In pause-orders mode the game is frozen while the hold menu is open, except in space
			// ship missions.
			if (Globals.pauseOrdersMode && LevelManager.currentMissionType != MissionTypes.SpaceShip)
			{
				PauseGame(true);
			}

			break;
		}

		if (LevelManager.currentMissionType == MissionTypes.SpaceShip)
		{
			blasterCoolDownTimer += Time.deltaTime;
			
			// Updates the shield bar with the fraction current/max, for example 30/120 gives 0.25.
			// The max > 0 guard avoids a division by zero for ships without shields.
			if (playerShipManager.thisUnitStats.maxShieldHP > 0)
			{
				hudManager.UpdateShieldLevel((float)playerShipManager.thisUnitStats.currentShieldHP / (float)playerShipManager.thisUnitStats.maxShieldHP);
			}
		}
	}

	void OnEnable()
	{
		// Every handler added here is removed again in OnDisable, so re-enabling the component
		// does not subscribe twice.
		tapGesture.OnTap += OnTap;
		dragGesture.OnDragBegin += OnDragBegin;
		dragGesture.OnDragMove += OnDragMove;
		dragGesture.OnDragEnd += OnDragEnd;
		dragGesture.SetCanBeginDelegate(CanBeginDrag);
		rotateGesture.OnRotationBegin += OnRotateBegin;
		rotateGesture.OnRotationMove += OnRotateMove;
		rotateGesture.OnRotationEnd += OnRotateEnd;
		pinchGesture.OnPinchBegin += OnPinchBegin;
		pinchGesture.OnPinchMove += OnPinchMove;
		pinchGesture.OnPinchEnd += OnPinchEnd;

		// The HUD context menu reports the chosen order and its button slot on this message.
		Messenger<UnitOrderTypes,int>.AddListener("unitcontrol_menu_order", OnContextMenuOrder);
	}
	
	void OnDisable()
	{
		tapGesture.OnTap -= OnTap;
		dragGesture.OnDragBegin -= OnDragBegin;
		dragGesture.OnDragMove -= OnDragMove;
		dragGesture.OnDragEnd -= OnDragEnd;
		rotateGesture.OnRotationBegin -= OnRotateBegin;
		rotateGesture.OnRotationMove -= OnRotateMove;
		rotateGesture.OnRotationEnd -= OnRotateEnd;
		pinchGesture.OnPinchBegin -= OnPinchBegin;
		pinchGesture.OnPinchMove -= OnPinchMove;
		pinchGesture.OnPinchEnd -= OnPinchEnd;

		Messenger<UnitOrderTypes,int>.RemoveListener("unitcontrol_menu_order", OnContextMenuOrder);
	}

	/// <summary>
	/// Blocks a one-finger drag while a pinch or rotation is active, so two-finger camera gestures
	/// do not also select units or issue move orders.
	/// </summary>
	bool CanBeginDrag(GestureRecognizer gr, FingerGestures.IFingerList touches)
	{
		if (pinchGesture.IsActive || rotateGesture.IsActive)
		{
			return false;
		}
		
		return true;
	}
	
	bool CanBeginRotate(GestureRecognizer gr, FingerGestures.IFingerList touches)
	{
		return true;
	}
	
	bool CanBeginPinch(GestureRecognizer gr, FingerGestures.IFingerList touches)
	{
		return true;
	}

	/// <summary>
	/// Does nothing during camera animations, outside space ship missions, or after game over. Each
	/// shot needs blasterCoolDownTimer to reach the 1 second limit and resets it to zero.
	/// </summary>
	void FireBlaster()
	{
		if (!CameraControlManager.cameraAnimationActive)
		{
			if (LevelManager.currentMissionType == MissionTypes.SpaceShip && LevelManager.gameOver == false)
			{
				if (blasterCoolDownTimer >= blasterCoolDownTimerLimit)
				{
					hudManager.RechargeBlaster();
					blasterCoolDownTimer = 0f;
					
					ItemPackage itemPack = new ItemPackage();
					// Item slot index 3 is sent to the ship's OrderUseItem.
					itemPack.itemIndex = 3;
					playerUnitsList[0].SendMessage("OrderUseItem", itemPack);
				}
			}
		}
	}

	/// <summary>
	/// Sends ActivateShields to the ship before reading shieldUses, so the HUD count shows the
	/// value after activation. SendMessage runs synchronously.
	/// </summary>
	void ActivateShields()
	{
		if (!CameraControlManager.cameraAnimationActive)
		{
			if (LevelManager.currentMissionType == MissionTypes.SpaceShip && LevelManager.gameOver == false)
			{
				playerUnitsList[0].SendMessage("ActivateShields");
				hudManager.UpdateShieldQuantity(playerShipManager.thisUnitStats.shieldUses);

				// The shields tutorial is broadcast only while its key is missing from
				// tutorialMessagesShown.
				if (!Globals.tutorialMessagesShown.Contains("tSpaceShields"))
				{
					Messenger<string>.Broadcast("hud_tutorial", "tSpaceShields");
				}
			}
		}
	}

	/// <summary>
	/// Read-only access to the blaster cooldown length, for example for the HUD recharge display.
	/// </summary>
	public float BlasterCoolDownTimerLimit
	{
		get { return blasterCoolDownTimerLimit; }
	}
	
	void FireMissile()
	{
		if (!CameraControlManager.cameraAnimationActive)
		{
			if (LevelManager.currentMissionType == MissionTypes.SpaceShip && LevelManager.gameOver == false)
			{
				// Missiles can only be fired while the shield has no HP left. With shields up, the
				// player gets a tutorial hint instead.
				if (playerShipManager.thisUnitStats.currentShieldHP <= 0)
				{
					ItemPackage itemPack = new ItemPackage();
					
					// The ship decides which missile slot is current; SwapMissile changes it.
					itemPack.itemIndex = playerShipManager.CurrentMissileIndex();
					if (playerUnitsList[0] != null)
					{
						playerUnitsList[0].SendMessage("OrderUseItem", itemPack);
					}
				}
				else
				{
					Messenger<string>.Broadcast("hud_tutorial", "tNoMissilesShields");
				}
			}
		}
	}

	void SwapMissile()
	{
		if (!CameraControlManager.cameraAnimationActive)
		{
			if (LevelManager.currentMissionType == MissionTypes.SpaceShip && LevelManager.gameOver == false)
			{
				if (playerUnitsList[0] != null)
				{
					// DontRequireReceiver, so a ship without a SwapMissile handler raises no
					// error.
					playerUnitsList[0].SendMessage("SwapMissile", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
	
	private void OnTap(TapGestureRecognizer source)
	{
		// Taps always arrive here with isLongPress false.
		ProcessTapPress(false, source.Position);
	}
	
	private void OnLongPress(LongPressGestureRecognizer source)
	{
	}

	private void ProcessTapPress(bool isLongPress, Vector3 position)
	{
		// Taps are ignored while a pinch or rotation is running or while the camera is animating.
		if (currentGesture != InputGestureTypes.None || CameraControlManager.cameraAnimationActive)
		{
			return;
		}
		
		// The pick radius grows with zoom and is clamped. Zoom 10 gives 2, zoom 1 gives 0.5, and
		// zoom 20 is capped at 3.
		float spherecastSize = Mathf.Clamp(0.2f * CameraControlManager.zoomLevel, 0.5f, 3f);
		
		// Once something is selected, a fixed small radius is used so the second tap picks a
		// precise target.
		if (selectedUnitsList.size > 0)
		{
			spherecastSize = 0.5f;
		}
		
		Transform newSelection = PickUnit(position, spherecastSize);
		
		target = null;
		targetPoint = Vector3.zero;
		
		// Casts onto the ground layer, or onto the walkable and T4M layers when RAIN AI is used.
		// On a miss, the previous lastEndWorldPos and lastEndScreenPos are kept.
		Ray ray = Camera.mainCamera.ScreenPointToRay(new Vector3(position.x, position.y, 0f));
		RaycastHit hitInfo;
		Vector3 endPos = lastEndWorldPos;
		int mask = 1 << Globals.layerHexes;
		
		if (Globals.usingRAINAI)
		{
			mask = (1 << Globals.layerWalkable) + (1 << Globals.layerT4M);
		}
		
		if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, mask))
		{
			endPos = hitInfo.point;
			// Lifts the stored point 0.1 above the hit surface.
			endPos.y += 0.1f;
			
			lastEndWorldPos = endPos;
			lastEndScreenPos = new Vector3(position.x, position.y, 0f);
		}
		
		target = newSelection;
		// targetPoint is the screen position of the last successful ground hit, not necessarily of
		// this tap.
		targetPoint = lastEndScreenPos;
		
		if (newSelection != null)
		{
			lastEndScreenPos = new Vector3(position.x, position.y, 0f);
			
			UnitSelected(false, newSelection);
		}
		else
		{
			// Tapping empty ground clears a current single selection if that unit is dead or
			// AI-owned. Otherwise it opens the ground menu (Move, items and so on) for the current
			// selection, or the squad-wide menu when nothing is selected.
			if (selectedUnitManager != null)
			{
				if (!selectedUnitManager.NotDeadYet() || selectedUnitManager.thisUnitStats.unitOwner == UnitOwnerTypes.AI)
				{
					ClearSelectedUnits();
				}
				else
				{
					ShowContextMenu(null);
				}
			}
			else
			{
				ShowContextMenu(null);
			}	
		}
	}
	
	/// <summary>
	/// Adds, removes or redirects a selection and opens the matching context menu. Callers are
	/// world taps (portraitSelection false), HUD portraits and the selection box (true). Except on
	/// the early-return paths, the game ends up paused.
	/// </summary>
	private void UnitSelected(bool portraitSelection, Transform currentUnit)
	{
		portraitsSelected = portraitSelection;

		if (portraitSelection)
		{
			// A portrait selection has no tap location, so the move target is reset.
			targetPoint = Vector3.zero;
		}

		CarryingCapacity cc = currentUnit.GetComponent<CarryingCapacity>();
		if (cc != null)
		{
			// A vehicle that needs a pilot and has no passengers cannot start a selection.
			// Everything is reset without pausing or opening a menu.
			if (cc.requirePilot && cc.NumberOfPassengers() < 1 && selectedUnitsList.size == 0)
			{
				selectedUnit = null;
				selectedUnitManager = null;
				target = null;
				targetPoint = Vector3.zero;
				
				return;
			}
		}

		BaseManager manager = currentUnit.GetComponent<BaseManager>();

		// AI units, set pieces, turrets and ships are never added to selectedUnitsList. They
		// become selectedUnit only when nothing is selected, and then get a context menu as target
		// or as self.
		if (manager.thisUnitStats.unitOwner == UnitOwnerTypes.AI || manager.thisUnitStats.unitType == UnitTypes.SetPiece ||
		    manager.thisUnitStats.unitType == UnitTypes.Turret || manager.thisUnitStats.unitType == UnitTypes.VehicleShip)
		{
			if (selectedUnitsList.size == 0)
			{
				selectedUnit = currentUnit;
				selectedUnitManager = manager;
			}

			ShowContextMenu(currentUnit);
		}
		else
		{
			// Selecting a unit that is already in the list toggles it off. If that empties the
			// list, or a context menu is open, the whole selection is cleared. The function
			// returns without pausing.
			if (selectedUnitsList.Contains(manager))
			{
				SelectionHighlightPackage selectionHighlightPack = new SelectionHighlightPackage();
				selectionHighlightPack.showHighlight = false;
				Messenger<SelectionHighlightPackage>.Broadcast("selection_highlight", selectionHighlightPack);
				Messenger<bool>.Broadcast("portrait_select_" + manager.thisUnitStats.unitName, false, MessengerMode.DONT_REQUIRE_LISTENER);

				currentUnit.SendMessage("UnitSelected", false);
				
				selectedUnitsList.Remove(manager);
				selectedUnit = null;
				selectedUnitManager = null;
				
				if (selectedUnitsList.size <= 0 || HUDContextMenu.contextMenuShowing)
				{
					ClearSelectedUnits();
				}

				return;
			}
			else
			{
				// A dead player unit is taken as the sole selection so that its own menu can offer
				// Revive.
				if (!manager.NotDeadYet())
				{
					if (selectedUnitsList.size == 0)
					{
						selectedUnit = currentUnit;
						selectedUnitManager = manager;				
						selectedUnitsList.Add(manager);
					}
					
					ShowContextMenu(currentUnit);
				}
				else
				{
					// A portrait pick while units are already selected adds the unit to the group.
					// Single-unit menus are hidden and the command line is shown.
					if (selectedUnitsList.size >= 1 && portraitSelection)
					{
						if (manager.CurrentUnitOrder() != UnitOrderTypes.Carried)
						{
							selectedUnit = currentUnit;
							selectedUnitManager = manager;

							Messenger.Broadcast("hudsubcontext_hide");
							Messenger.Broadcast("hudcontext_hide");
							
							if (onCommandLineVisible != null)
							{
								onCommandLineVisible(true);
							}
						
							SelectionHighlightPackage selectionHighlightPack = new SelectionHighlightPackage();
							selectionHighlightPack.showHighlight = false;
							Messenger<SelectionHighlightPackage>.Broadcast("selection_highlight", selectionHighlightPack);
							Messenger<bool>.Broadcast("portrait_select_" + manager.thisUnitStats.unitName, true, MessengerMode.DONT_REQUIRE_LISTENER);
						
							HideGrenadeRangeCircle();

							selectedUnitsList.Add(manager);
							currentUnit.SendMessage("UnitSelected", true);
						}
						else
						{
							// A carried passenger cannot join a group. Its portrait is
							// unhighlighted and an in-vehicle message is shown instead.
							Messenger<bool>.Broadcast("portrait_select_" + manager.thisUnitStats.unitName, false, MessengerMode.DONT_REQUIRE_LISTENER);
							Messenger<string,string>.Broadcast("hud_message", "titleInVehicle", "unitInVehicle");
							return;
						}
					}
					else if (selectedUnitsList.size == 1 && !portraitSelection)
					{
						ShowContextMenu(currentUnit);
					}
					else
					{
						selectedUnit = currentUnit;
						selectedUnitManager = manager;

						selectedUnitsList.Add(manager);

						if (portraitSelection)
						{
							currentUnit.SendMessage("PlayStandingByVoiceChatter", SendMessageOptions.DontRequireReceiver);

							if (manager.CurrentUnitOrder() != UnitOrderTypes.Carried)
							{
								ShowContextMenu(currentUnit);
							}
						}
						else
						{
							if (onCommandLineVisible != null)
							{
								onCommandLineVisible(true);
							}
						}

						// A carried passenger is swapped for its carrier, which becomes
						// selectedUnit and the unit whose portrait is highlighted below.
						// selectedUnitsList still holds the passenger's manager.
						if (manager.CurrentUnitOrder() == UnitOrderTypes.Carried)
						{
							Messenger<bool>.Broadcast("portrait_select_" + manager.thisUnitStats.unitName, false, MessengerMode.DONT_REQUIRE_LISTENER);
							selectedUnit = manager.CurrentUnitTarget();
							selectedUnitManager = selectedUnit.GetComponent<BaseManager>();
							currentUnit = selectedUnit;
							manager = selectedUnitManager;
						
							if (onCommandLineVisible != null)
							{
								onCommandLineVisible(true);
							}
						}
						else
						{
							currentUnit.SendMessage("UnitSelected", true);
						}

						Messenger<bool>.Broadcast("portrait_select_" + manager.thisUnitStats.unitName, true, MessengerMode.DONT_REQUIRE_LISTENER);

						if (currentUnit != null)
						{
							// With exactly one unit selected, the grenade range circle is shown
							// around it. The ground highlight is added only for world taps.
							if (selectedUnitsList.size == 1)
							{
								ShowGrenadeRangeCircle(currentUnit.position, Globals.grenadeThrowingRange);
								
								if (!portraitSelection)
								{
									SelectionHighlightPackage selectionHighlightPack = new SelectionHighlightPackage();
									selectionHighlightPack.position = currentUnit.position;
									selectionHighlightPack.showHighlight = true;
									Messenger<SelectionHighlightPackage>.Broadcast("selection_highlight", selectionHighlightPack);
								}
							}
						}
					}
				}
			}
		}
		
		PauseGame(true);
	}
	
	/// <summary>
	/// A drag that starts while the game is paused (timeScale 0) is ignored. In pause-orders mode,
	/// orders during a pause come through taps and menus.
	/// </summary>
	private void OnDragBegin(DragGestureRecognizer source)
	{
		if (CameraControlManager.cameraAnimationActive)
		{
			return;
		}
		
		if (Time.timeScale != 0)
		{
			// Same zoom-scaled pick radius as taps, clamped to 0.5 to 3.
			float spherecastSize = Mathf.Clamp(0.2f * CameraControlManager.zoomLevel, 0.5f, 3f);
			
			selectedUnit = PickUnit(source.StartPosition, spherecastSize);
			target = null;
			targetPoint = new Vector3();
			
			if (selectedUnit != null)
			{
				selectionBoxActive = false;

				selectedUnitManager = selectedUnit.GetComponent<BaseManager>();

				// Turrets, AI units (unless enemy control is enabled), unowned units, dead player
				// units and stunned units cannot be dragged. Each case resets the selection and
				// returns. Empty vehicles also show a message.
				if (selectedUnitManager.thisUnitStats.unitType == UnitTypes.Turret)
				{
					selectedUnit = null;
					selectedUnitManager = null;
					return;
				}
				else
				{
					if (selectedUnitManager.thisUnitStats.unitOwner == UnitOwnerTypes.AI)
					{
						if (!Globals.enemyControlEnabled)
						{
							selectedUnit = null;
							selectedUnitManager = null;
							
							return;
						}
					}
					else if (selectedUnitManager.thisUnitStats.unitOwner == UnitOwnerTypes.None)
					{
						if (selectedUnitManager.thisUnitStats.unitType == UnitTypes.VehicleMech || selectedUnitManager.thisUnitStats.unitType == UnitTypes.VehicleTank ||
						    selectedUnitManager.thisUnitStats.unitType == UnitTypes.VehicleWheeled)
						{
							Messenger<string,string>.Broadcast("hud_message", string.Empty, "vehicleEmpty");
						}

						selectedUnit = null;
						selectedUnitManager = null;
						
						return;
					}
					else if (selectedUnitManager.thisUnitStats.unitOwner == UnitOwnerTypes.Player)
					{
						if (!selectedUnitManager.NotDeadYet())
						{
							selectedUnit = null;
							selectedUnitManager = null;
							return;
						}
					}

					if (selectedUnitManager.CurrentUnitOrder() == UnitOrderTypes.Stunned)
					{
						Messenger<string,string>.Broadcast("hud_message", string.Empty, "unitStunned");
						
						selectedUnitManager = null;
						selectedUnit = null;
						return;
					}
				
					// The line starts collapsed on the unit; OnDragMove stretches its end.
					dragLineRenderer.enabled = true;
					dragLineRenderer.SetPosition(0, selectedUnit.position);
					dragLineRenderer.SetPosition(1, selectedUnit.position);
					
					// Restarts the hold detection for this drag and keeps the gesture so Update
					// can end it on a hold.
					currentDragState = DragHoldState.None;
					dragHoldTimer = Time.realtimeSinceStartup;
					currentDragGesture = source;
					
					if (onCommandLineVisible != null && selectedUnitManager.thisUnitStats.unitType == UnitTypes.Infantry)
					{
						onCommandLineVisible(true);
					}

					// Pause-orders mode freezes infantry missions while the drag order is aimed.
					// The hold timer uses real time, so it keeps working.
					if (Globals.pauseOrdersMode && LevelManager.currentMissionType == MissionTypes.Infantry)
					{
						PauseGame(true);
					}
				}
			}
			else
			{
				// With keyboard and mouse, a drag that starts off any unit while Ctrl is held
				// becomes a selection box instead of a camera pan.
				if (Globals.currentControlType == ControlTypes.KeyboardMouse)
				{
					if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
					{
						selectionBoxActive = true;
					}
				}
			}
		}
	}
	
	private void OnDragMove(DragGestureRecognizer source)
	{
		if (CameraControlManager.cameraAnimationActive)
		{
			return;
		}

		// Draws the order line only for a single dragged unit that is not AI-owned, with no menu
		// open and no list selection.
		if ((selectedUnit != null) && (!HUDContextMenu.contextMenuShowing) && (selectedUnitsList.size == 0) && selectedUnitManager.thisUnitStats.unitOwner != UnitOwnerTypes.AI)
		{	
			Vector3 startPos = selectedUnit.transform.position;
			startPos.y += 0.2f;
			dragLineRenderer.SetPosition(0, startPos);
			
			// The ray uses the finger position raised by endPosYOffset, so the target point is
			// visible above the finger.
			Ray ray = Camera.mainCamera.ScreenPointToRay(new Vector3(source.Position.x, source.Position.y+endPosYOffset, 0f));
			RaycastHit hitInfo;
			Vector3 endPos = lastEndWorldPos;
			int mask = 1 << Globals.layerHexes;
			
			if (Globals.usingRAINAI)
			{
				mask = (1 << Globals.layerWalkable) + (1 << Globals.layerT4M);
			}
			
			// On a ground miss the line end stays at the last good world point.
			if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, mask))
			{
				endPos = hitInfo.point;
				endPos.y += 0.1f;
				
				lastEndWorldPos = endPos;
				lastEndScreenPos = new Vector3(source.Position.x, source.Position.y+endPosYOffset, 0f);
			}

			int coverMask = 1 << Globals.layerCover;
			int travelMask = (1 << Globals.layerEnemyUnit) + (1 << Globals.layerItem);
			bool helpString = false;
			Color lineColor = Color.green;
			RaycastHit travelHit;
			UnitOrderTypes orderState = UnitOrderTypes.Move;

			// In infantry missions the line color and HUD hint preview the release order. A unit
			// on the enemy or item layer makes it red (ranged attack); otherwise cover makes it
			// yellow for infantry (move to cover); anything else stays green (move).
			if (LevelManager.currentMissionType == MissionTypes.Infantry)
			{
				if (Physics.Raycast(ray, out travelHit, Mathf.Infinity, travelMask))
				{
					if (travelHit.collider.CompareTag("unit"))
					{
						lineColor = Color.red;
						orderState = UnitOrderTypes.AttackRanged;
					}
				}
				else 
				{
					if (selectedUnitManager.thisUnitStats.unitType == UnitTypes.Infantry && Physics.Raycast(ray, Mathf.Infinity, coverMask))
					{
						orderState = UnitOrderTypes.MoveToCover;
						lineColor = Color.yellow;
					}
				}

				dragLineRenderer.SetColors(lineColor, lineColor);
				Messenger<UnitOrderTypes,Vector3>.Broadcast("hud_default_action", orderState, lastEndWorldPos);
			}
			
			dragLineRenderer.SetPosition(1, endPos);
			
			currentDragGesture = source;
			
			// Small steps keep the hold timer running from the last large move, so Waiting can
			// reach Holding. Larger steps restart the timer unless the drag was already Cancelled.
			// Holding is never downgraded here.
			if (source.MoveDelta.SqrMagnitude() < minSqrMoveDeltaForHold)
			{
				if (currentDragState != DragHoldState.Holding)
				{
					currentDragState = DragHoldState.Waiting;
				}
			}
			else if (currentDragState != DragHoldState.Cancelled)
			{
				currentDragState = DragHoldState.Waiting;
				dragHoldTimer = Time.realtimeSinceStartup;
			}
		}
		else if (selectionBoxActive)
		{
			for (int i = 0; i < playerUnitsList.size; i++)
			{
				// GUI rectangles measure y from the top, while WorldToScreenPoint measures it from
				// the bottom, so y is flipped before the containment test.
				Vector3 unitPoint = Camera.main.WorldToScreenPoint(playerUnitsList[i].transform.position);
				
				unitPoint.y = Screen.height - unitPoint.y;
				
				if (selectionBoxRect.Contains(unitPoint, true))
				{
					if (!selectionBoxUnitList.Contains(playerUnitsList[i]))
					{
						// The first unit entering the box is selected as a world tap. Later ones
						// are added as portrait selections so they join the group.
						if (selectionBoxUnitList.size == 0)
						{
							UnitSelected(false, playerUnitsList[i].transform);
						}
						else
						{
							UnitSelected(true, playerUnitsList[i].transform);
						}
						
						selectionBoxUnitList.Add(playerUnitsList[i]);
					}
				}
				else
				{
					// A unit leaving the box goes back through UnitSelected, whose
					// already-selected branch removes it.
					if (selectionBoxUnitList.Contains(playerUnitsList[i]))
					{
						UnitSelected(false, playerUnitsList[i].transform);
						selectionBoxUnitList.Remove(playerUnitsList[i]);
					}
				}
			}
		}
		else
		{
			// Any other drag pans the camera.
			Messenger<Vector2>.Broadcast("camera_drag", source.MoveDelta);
		}
	}
	
	private void OnDragEnd(DragGestureRecognizer source)
	{
		if (CameraControlManager.cameraAnimationActive)
		{
			return;
		}

		// The order preview hint is hidden for every drag end, including cancelled ones.
		Messenger.Broadcast("hud_default_action_hide");	
		
		selectionBoxActive = false;
		if (Globals.currentControlType == ControlTypes.KeyboardMouse)
		{
			selectionBoxUnitList.Clear();
		}

		// After a hold the menu is already open, so the finger's release issues no order. The
		// state stays Cancelled until the next OnDragBegin.
		if ((currentDragState == DragHoldState.Cancelled))
		{
			return;
		}

		if ((selectedUnit != null) && (!HUDContextMenu.contextMenuShowing) && (selectedUnitsList.size == 0))
		{
			if (onCommandLineVisible != null)
			{
				onCommandLineVisible(false);
			}

			dragLineRenderer.enabled = false;
	
			// The move destination is the screen position of the last ground hit while dragging,
			// which already includes endPosYOffset.
			targetPoint = lastEndScreenPos;

			// A smaller clamped radius is used for the drop target than for picking, for example
			// zoom 5 gives 0.5, within 0.1 to 1.
			float spherecastSize = Mathf.Clamp(0.1f * CameraControlManager.zoomLevel, 0.1f, 1f);
			
			target = PickUnit(new Vector3(source.Position.x, source.Position.y + endPosYOffset, 0f), spherecastSize);

			// A hold opens the context menu for whatever lies under the drag end. A normal release
			// issues the default order at once.
			if (currentDragState == DragHoldState.Holding && LevelManager.currentMissionType != MissionTypes.SpaceShip)
			{
				ShowContextMenu(target);
				currentDragState = DragHoldState.Cancelled;
			}
			else
			{
				DefaultOrders();
				currentDragState = DragHoldState.None;

				if (Globals.pauseOrdersMode && !portraitsSelected)
				{
					PauseGame(false);
				}
			}
		}
	}
	
	private void OnRotateBegin(RotationGestureRecognizer source)
	{
		currentGesture = InputGestureTypes.Rotate;
	}
	
	private void OnRotateMove(RotationGestureRecognizer source)
	{
		// The rotation delta is negated before being sent to the camera.
		Messenger<float>.Broadcast("camera_rotate", source.RotationDelta * -1f);
		
		currentGesture = InputGestureTypes.Rotate;
	}
	
	private void OnRotateEnd(RotationGestureRecognizer source)
	{
		currentGesture = InputGestureTypes.None;
	}
	
	private void OnPinchBegin(PinchGestureRecognizer source)
	{
		currentGesture = InputGestureTypes.Pinch;
	}
	
	private void OnPinchMove(PinchGestureRecognizer source)
	{
		currentGesture = InputGestureTypes.Pinch;
		
		Messenger<float>.Broadcast("camera_zoom", source.Delta);
	}
	
	private void OnPinchEnd(PinchGestureRecognizer source)
	{
		currentGesture = InputGestureTypes.None;
	}

	/// <summary>
	/// Issues the implied order for a drag or menu default. Friendly vehicles with capacity are
	/// embarked by infantry, other friendly spots mean move, AI targets mean ranged attack, unowned
	/// vehicles are embarked, and empty ground means move. Group selections use MoveAllUnits or
	/// AttackAllUnits. It always ends by clearing the selection, unless the target lacks a
	/// BaseManager or stats.
	/// </summary>
	private void DefaultOrders()
	{
		bool multiSelect = false;

		// With portraits, more than one unit means group orders. A single portrait-selected unit
		// becomes selectedUnit.
		if (portraitsSelected)
		{
			if (selectedUnitsList.size > 1)
			{
				multiSelect = true;
			}
			else
			{
				selectedUnit = selectedUnitsList[0].transform;
			}
		}
		else
		{
			PauseGame(false);
		}

		if (target != null)
		{
			BaseManager manager = target.GetComponent<BaseManager>();
			if (manager == null)
			{
				// An early return here leaves the selection and pause state untouched.
				return;
			}
			
			UnitStats targetUnitStats = manager.thisUnitStats;
			if (targetUnitStats == null)
			{
				return;
			}
			
			if (targetUnitStats.unitOwner == UnitOwnerTypes.Player)
			{
				if (!multiSelect)
				{
					if (targetUnitStats.hasCapacity)
					{
						if (selectedUnitManager.thisUnitStats.unitType == UnitTypes.Infantry)
						{
							selectedUnit.SendMessage("SetGoalOrder", UnitOrderTypes.Mount);
							selectedUnit.SendMessage("OrderEmbark", target);
						}
					}
					else
					{
						selectedUnit.SendMessage("SetGoalOrder", UnitOrderTypes.Move);
						selectedUnit.SendMessage("OrderMove", targetPoint);
						selectedUnit.SendMessage("PlayMoveVoiceChatter", SendMessageOptions.DontRequireReceiver);
					}
				}
				else
				{
					MoveAllUnits(true, false);
				}
			}
			else if (targetUnitStats.unitOwner == UnitOwnerTypes.AI)
			{
				if (!multiSelect)
				{
					selectedUnit.SendMessage("SetGoalOrder", UnitOrderTypes.AttackRanged);
					selectedUnit.SendMessage("OrderRangedAttack", target);
					selectedUnit.SendMessage("PlayAttackVoiceChatter", SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					AttackAllUnits(true);
				}
			}
			else if (targetUnitStats.unitOwner == UnitOwnerTypes.None)
			{
				// Embarking an unowned vehicle in a group sends only the first selected unit.
				if (multiSelect)
				{
					selectedUnit = selectedUnitsList[0].transform;
				}
				
				if (selectedUnitManager.thisUnitStats.unitType == UnitTypes.Infantry && targetUnitStats.hasCapacity)
				{
					selectedUnit.SendMessage("SetGoalOrder", UnitOrderTypes.Mount);
					selectedUnit.SendMessage("OrderEmbark", target);
				}
			}
		}
		else
		{
			if (!multiSelect)
			{
				selectedUnit.SendMessage("SetGoalOrder", UnitOrderTypes.Move);
				selectedUnit.SendMessage("OrderMove", targetPoint);
				selectedUnit.SendMessage("PlayMoveVoiceChatter", SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				MoveAllUnits(true, false);
			}
		}		
		
		ClearSelectedUnits();
	}

	/// <summary>
	/// Fills a ContextPackage with nine button slots and broadcasts it to the HUD. Slot 8 is always
	/// Close. Item buttons use slot 2 for equipped item 0 and slot 4 for item 1, which
	/// OnContextMenuOrder maps back. Later assignments to the same slot overwrite earlier ones.
	/// </summary>
	private void ShowContextMenu(Transform tapTarget)
	{
		bool useThrowable = false;
		
		if (onCommandLineVisible != null)
		{
			onCommandLineVisible(false);
		}
		
		bool multipleUnitsSelected = false;

		// A single list entry becomes selectedUnit and selectedUnitManager, so the menu describes
		// it.
		if (selectedUnitsList.size > 1)
		{
			multipleUnitsSelected = true;
		}
		else if (selectedUnitsList.size == 1)
		{
			selectedUnit = selectedUnitsList[0].transform;
			selectedUnitManager = selectedUnitsList[0];
		}

		UnitStats stats = null;
		if (selectedUnit != null && selectedUnitManager != null)
		{
			stats = selectedUnitManager.thisUnitStats;
		}
		
		ContextPackage cp = new ContextPackage();
		cp.ButtonActions = new UnitOrderTypes[9];
		cp.Items = new ItemTypes[2];
		cp.ItemModels = new ItemModels[2];
		
		for (int i=0; i<cp.ButtonActions.Length; i++)
		{
			cp.ButtonActions[i] = UnitOrderTypes.None;
		}
		
		cp.ButtonActions[8] = UnitOrderTypes.Close;
		
		// Ground tap. Space ship missions show no menu at all; otherwise the menu targets
		// lastEndWorldPos.
		if (tapTarget == null)
		{
			if (LevelManager.currentMissionType == MissionTypes.SpaceShip)
			{
				return;
			}
			
			cp.targetPoint = lastEndWorldPos;
			cp.ButtonActions[0] = UnitOrderTypes.Move;
			
			if (!multipleUnitsSelected && stats != null)
			{
				if (stats.unitItems.Length > 0)
				{
					for (int i=0; i<selectedUnitManager.equippedItems.Length; i++)
					{
						if (selectedUnitManager.equippedItems[i] == null)
						{
							continue;
						}
						
						ItemStats currentItemStats = selectedUnitManager.equippedItems[i].GetComponent<ItemStats>();
						if (currentItemStats != null && currentItemStats.itemQuantity > 0)
						{
							// Only items that can target terrain get a button. Items not usable
							// indoors are skipped on indoor levels, and grenade launchers need the
							// rifle to be the current weapon.
							if (currentItemStats.canTargetTerrain)
							{
								if (LevelManager.isIndoorLevel && !currentItemStats.canUseIndoors)
								{
									continue;
								}
								
								if (currentItemStats.itemModel == ItemModels.GrenadeLauncher)
								{
									if (selectedUnitManager.currentWeaponStats.weaponType != WeaponTypes.Rifle)
									{
										continue;
									}
								}
								
								if (i == 0)
								{
									cp.ButtonActions[2] = UnitOrderTypes.UseItem;
								}
								else
								{
									cp.ButtonActions[4] = UnitOrderTypes.UseItem;
								}
								
								cp.Items[i] = currentItemStats.itemType;
								cp.ItemModels[i] = currentItemStats.itemModel;
							}

							// Any grenade with quantity left enables the range circle, even if it
							// got no button.
							if (currentItemStats.itemType == ItemTypes.Grenade)
							{
								useThrowable = true;
							}
						}
					}
				}
				
				if (stats.canMove && (stats.unitType == UnitTypes.Infantry))
				{
					cp.ButtonActions[1] = UnitOrderTypes.Stealth;
					cp.ButtonActions[6] = UnitOrderTypes.MoveAll;
				}
					
				if (stats.canFireRanged)
				{
					cp.ButtonActions[3] = UnitOrderTypes.Defend;
				}

				// A carrier's Dismount replaces the infantry MoveAll in slot 6.
				if (stats.hasCapacity)
				{
					cp.ButtonActions[6] = UnitOrderTypes.Dismount;
				}
					
				if (!stats.hasPortrait && stats.unitType != UnitTypes.SetPiece && stats.unitType != UnitTypes.VehicleFighterShip && stats.unitType != UnitTypes.VehicleShip)
				{
					cp.ButtonActions[5] = UnitOrderTypes.Stats;
				}
			}
			else if (multipleUnitsSelected)
			{
				cp.ButtonActions[1] = UnitOrderTypes.StealthAll;
			}
			else
			{
				cp.ButtonActions[0] = UnitOrderTypes.None;
				cp.ButtonActions[1] = UnitOrderTypes.StealthAll;
				cp.ButtonActions[6] = UnitOrderTypes.MoveAll;
			}
		}
		else if (tapTarget == selectedUnit && !multipleUnitsSelected)
		{
			target = tapTarget;
			
			BaseManager manager = tapTarget.GetComponent<BaseManager>();
			UnitStats targetUnitStats = manager.thisUnitStats;
			
			cp.targetPoint = tapTarget.transform.position;
			
			if (targetUnitStats != null)
            {
				if (targetUnitStats.unitOwner == UnitOwnerTypes.Player)
                {
					if (LevelManager.currentMissionType == MissionTypes.SpaceShip)
                    {
						cp.ButtonActions[1] = UnitOrderTypes.SwapMissiles;

						if (!LevelManager.resupplyInProgress)
						{
							cp.ButtonActions[2] = UnitOrderTypes.Resupply;
						}

						cp.ButtonActions[3] = UnitOrderTypes.Shields;
					}
					else if (manager.CurrentUnitOrder() != UnitOrderTypes.Stunned && manager.CurrentUnitOrder() != UnitOrderTypes.DEAD)
                    {
						if (stats.canFireRanged)
						{
							if (stats.unitType == UnitTypes.Infantry)
							{
								if (stats.unitWeapons.Length > 1)
								{
									cp.ButtonActions[1] = UnitOrderTypes.SwapWeapon;
								}
							}
							
							if (stats.unitType != UnitTypes.Turret && stats.unitType != UnitTypes.SetPiece)
							{
								// Slot 3 toggles: a unit already defending is offered Engage, any
								// other unit is offered Defend.
								if (manager.GoalUnitOrder() == UnitOrderTypes.Defend)
								{
									cp.ButtonActions[3] = UnitOrderTypes.Engage;
								}
								else
								{
									cp.ButtonActions[3] = UnitOrderTypes.Defend;
								}
							}
						}
						
						if (stats.hasCapacity)
						{
							cp.ButtonActions[6] = UnitOrderTypes.Dismount;
						}

						// For movable infantry Retreat takes slot 6, overriding Dismount.
						if (stats.canMove && (stats.unitType == UnitTypes.Infantry))
						{
							cp.ButtonActions[6] = UnitOrderTypes.Retreat;
						}

						if (selectedUnitManager.equippedItems.Length > 0)
						{
							for (int i=0; i<selectedUnitManager.equippedItems.Length; i++)
							{
                                if (selectedUnitManager.equippedItems[i] == null)
                                {
                                    continue;
                                }
                                
								ItemStats currentItemStats = selectedUnitManager.equippedItems[i].GetComponent<ItemStats>();
								if (currentItemStats != null && currentItemStats.itemQuantity > 0)
								{
									if (currentItemStats.canTargetSelf)
									{
										if (LevelManager.isIndoorLevel && !currentItemStats.canUseIndoors)
										{
											continue;
										}
										
										// Medical items that apply to this unit type are hidden
										// while the unit is at full hit points.
										if (currentItemStats.itemType == ItemTypes.Medical && currentItemStats.targetUnitTypes.Contains(stats.unitType))
										{
											if (stats.HitPoints == stats.MaxHitPoints)
											{
												continue;
											}
										}
										
										if (i == 0)
										{
											cp.ButtonActions[2] = UnitOrderTypes.UseItem;
										}else
										{
											cp.ButtonActions[4] = UnitOrderTypes.UseItem;
										}
										
										cp.Items[i] = currentItemStats.itemType;
										cp.ItemModels[i] = currentItemStats.itemModel;
									}

									if (currentItemStats.itemType == ItemTypes.Grenade)
									{
										useThrowable = true;
									}
								}
							}
						}
					}
					else if (manager.CurrentUnitOrder() == UnitOrderTypes.DEAD && LevelManager.bioHumans > 0)
					{
						cp.ButtonActions[1] = UnitOrderTypes.Revive;
					}
				}
				else if (targetUnitStats.unitOwner == UnitOwnerTypes.AI)
				{
					target = tapTarget;
					
					if (LevelManager.currentMissionType == MissionTypes.Infantry)
					{
						cp.ButtonActions[1] = UnitOrderTypes.AttackAll;
					}
					else if (LevelManager.currentMissionType == MissionTypes.SpaceShip)
                    {
						cp.ButtonActions[2] = UnitOrderTypes.FocusFire;
					}
				}

				if (stats.unitType != UnitTypes.SetPiece && stats.unitType != UnitTypes.VehicleFighterShip && stats.unitType != UnitTypes.VehicleShip && LevelManager.currentMissionType != MissionTypes.SpaceShip)
				{
					cp.ButtonActions[5] = UnitOrderTypes.Stats;
				}
			}
		}
		else
		{
			BaseManager manager = tapTarget.GetComponent<BaseManager>();
			UnitStats targetUnitStats = manager.thisUnitStats;

			cp.targetPoint = tapTarget.transform.position;

			if (targetUnitStats != null && !multipleUnitsSelected)
			{
				if (targetUnitStats.unitOwner == UnitOwnerTypes.Player)
				{
					if (selectedUnitManager.equippedItems.Length > 0)
					{
						for (int i=0; i<selectedUnitManager.equippedItems.Length; i++)
						{
                            if (selectedUnitManager.equippedItems[i] == null)
                            {
                                continue;
                            }
                            
							ItemStats currentItemStats = selectedUnitManager.equippedItems[i].GetComponent<ItemStats>();
							if (currentItemStats != null && currentItemStats.itemQuantity > 0)
							{
								if (currentItemStats.canTargetFriendlyUnit)
								{
									if (LevelManager.isIndoorLevel && !currentItemStats.canUseIndoors)
									{
										continue;
									}
									
									if (currentItemStats.itemType == ItemTypes.Medical || currentItemStats.itemType == ItemTypes.Repair)
									{
										// Medical and repair items are offered only when they
										// apply to the target's unit type and the target is below
										// its maximum hit points.
										if (currentItemStats.targetUnitTypes.Contains(targetUnitStats.unitType) && targetUnitStats.HitPoints < targetUnitStats.MaxHitPoints)
										{
											if (i == 0)
											{
												cp.ButtonActions[2] = UnitOrderTypes.UseItem;
											}
											else
											{
												cp.ButtonActions[4] = UnitOrderTypes.UseItem;
											}
											
											cp.Items[i] = currentItemStats.itemType;
											cp.ItemModels[i] = currentItemStats.itemModel;
										}
									}
								}

								if (currentItemStats.itemType == ItemTypes.Grenade)
								{
									useThrowable = true;
								}
							}
						}
					}

					if (targetUnitStats.hasCapacity)
					{
						cp.ButtonActions[0] = UnitOrderTypes.Mount;
					}
					else
					{
						cp.ButtonActions[0] = UnitOrderTypes.None;
					}
				}
				else if (targetUnitStats.unitOwner == UnitOwnerTypes.AI)
                {
					if (selectedUnitManager.equippedItems.Length > 0)
					{
						for (int i=0; i<selectedUnitManager.equippedItems.Length; i++)
						{
                            if (selectedUnitManager.equippedItems[i] == null)
                            {
                                continue;
                            }
                            
							ItemStats currentItemStats = selectedUnitManager.equippedItems[i].GetComponent<ItemStats>();
							if (currentItemStats != null && currentItemStats.itemQuantity > 0)
							{
								if (currentItemStats.canTargetEnemyUnit)
								{
									if (LevelManager.isIndoorLevel && !currentItemStats.canUseIndoors)
									{
										continue;
									}
									
									if (currentItemStats.itemModel == ItemModels.GrenadeLauncher)
									{
										if (selectedUnitManager.currentWeaponStats.weaponType != WeaponTypes.Rifle)
										{
											continue;
										}
									}
									
									if (i == 0)
									{
										cp.ButtonActions[2] = UnitOrderTypes.UseItem;
									}
									else
									{
										cp.ButtonActions[4] = UnitOrderTypes.UseItem;
									}
									
									cp.Items[i] = currentItemStats.itemType;
									cp.ItemModels[i] = currentItemStats.itemModel;
								}

								if (currentItemStats.itemType == ItemTypes.Grenade)
								{
									useThrowable = true;
								}
							}
						}
					}

					// At difficulty level 0, an enemy that is currently melee-attacking cannot be
					// given attack buttons; a message explains why.
					if (Globals.myPlayerStats.difficultyLevel == 0 && manager.CurrentUnitOrder() == UnitOrderTypes.AttackMelee)
					{
						Messenger<string,string>.Broadcast("hud_message", "cannotAttack", "cannotAttackDescription");
					}
					else
					{
						if (LevelManager.currentMissionType == MissionTypes.Infantry)
						{
							cp.ButtonActions[1] = UnitOrderTypes.AttackAll;
							cp.ButtonActions[0] = UnitOrderTypes.AttackRanged;
						}
						else if (LevelManager.currentMissionType == MissionTypes.SpaceShip)
						{
							cp.ButtonActions[2] = UnitOrderTypes.FocusFire;
						}
					}
					
					// Melee is offered against infantry and set pieces. Incapacitate also appears
					// when the target is not attacking, the attacker is not an Android, and the
					// target is not a set piece.
					if (stats.canMelee)
					{
						if (targetUnitStats.unitType == UnitTypes.Infantry || targetUnitStats.unitType == UnitTypes.SetPiece)
						{
							cp.ButtonActions[3] = UnitOrderTypes.AttackMelee;
							
							if (manager.CurrentUnitOrder() != UnitOrderTypes.AttackMelee && manager.CurrentUnitOrder() != UnitOrderTypes.AttackRanged && stats.unitType != UnitTypes.Android && targetUnitStats.unitType != UnitTypes.SetPiece)
							{
								cp.ButtonActions[5] = UnitOrderTypes.AttackIncapacitate;
							}
						}
					}
				}
				else if (targetUnitStats.unitOwner == UnitOwnerTypes.None)
				{
					// Only infantry can mount an unowned carrier. Repair items are checked for
					// non-infantry, non-set-piece targets.
					if (targetUnitStats.hasCapacity && (stats.unitType == UnitTypes.Infantry))
					{
						cp.ButtonActions[0] = UnitOrderTypes.Mount;
					}

					if ((targetUnitStats.unitType != UnitTypes.Infantry && targetUnitStats.unitType != UnitTypes.SetPiece))
					{
						for (int i=0; i<selectedUnitManager.equippedItems.Length; i++)
						{
                            if (selectedUnitManager.equippedItems[i] == null)
                            {
                                continue;
                            }
                            
							ItemStats currentItemStats = selectedUnitManager.equippedItems[i].GetComponent<ItemStats>();
							if (currentItemStats != null && currentItemStats.itemQuantity > 0)
							{
								if (currentItemStats.itemType == ItemTypes.Repair && currentItemStats.targetUnitTypes.Contains(targetUnitStats.unitType))
								{
									if (LevelManager.isIndoorLevel && !currentItemStats.canUseIndoors)
									{
										continue;
									}
									
									if (i == 0)
									{
										cp.ButtonActions[2] = UnitOrderTypes.UseItem;
									}
									else
									{
										cp.ButtonActions[4] = UnitOrderTypes.UseItem;
									}
									
									cp.Items[i] = currentItemStats.itemType;	
									cp.ItemModels[i] = currentItemStats.itemModel;
								}
								
								if (currentItemStats.itemType == ItemTypes.Grenade)
								{
									useThrowable = true;
								}
							}
						}
					}
				}
			}
			else if (targetUnitStats != null && multipleUnitsSelected)
			{
				if (targetUnitStats.unitOwner == UnitOwnerTypes.AI)
				{
					cp.ButtonActions[0] = UnitOrderTypes.AttackRanged;
					cp.ButtonActions[1] = UnitOrderTypes.AttackAll;
				}
				else if (targetUnitStats.unitOwner == UnitOwnerTypes.Player)
				{
					cp.ButtonActions[0] = UnitOrderTypes.Move;
					cp.ButtonActions[6] = UnitOrderTypes.MoveAll;
					cp.ButtonActions[1] = UnitOrderTypes.Stealth;
				}
			}
		}

		Messenger<ContextPackage>.Broadcast("hudcontext_show", cp);
		if (useThrowable)
		{
			ShowGrenadeRangeCircle(selectedUnit.position, Globals.grenadeThrowingRange);			
		}
		
		// Forces a full garbage collection each time a menu is built.
		GC.Collect();
	}

	/// <summary>
	/// Runs the order the HUD menu reported. It first removes highlights and the range circle.
	/// Single-unit, group and no-selection cases each have their own switch. Except for Stats and
	/// the resupply purchase dialog, it ends with ClearSelectedUnits, which also unpauses.
	/// </summary>
	private void OnContextMenuOrder(UnitOrderTypes order, int buttonID)
	{
		HideGrenadeRangeCircle();
		
		SelectionHighlightPackage selectionHighlightPack = new SelectionHighlightPackage();
		selectionHighlightPack.showHighlight = false;
		Messenger<SelectionHighlightPackage>.Broadcast("selection_highlight", selectionHighlightPack);

		if (selectedUnitManager != null)
		{
			Messenger<bool>.Broadcast("portrait_select_" + selectedUnitManager.thisUnitStats.unitName, false, MessengerMode.DONT_REQUIRE_LISTENER);
		}

		// Single-unit path: a world selection with a selectedUnit, or exactly one
		// portrait-selected unit.
		if ((!portraitsSelected && selectedUnit != null) || (portraitsSelected && selectedUnitsList.size == 1 && selectedUnit != null))
		{
			if (LevelManager.currentMissionType == MissionTypes.SpaceShip)
			{
				// In space ship missions every order goes to the ship, whatever was tapped.
				selectedUnit = playerUnitsList[0].transform;
			}

			UnitStats stats = selectedUnitManager.thisUnitStats;
			
			if (stats != null)
			{
				// The raw order is sent as the goal first. Engage and Close override it with Idle
				// below.
				selectedUnit.SendMessage("SetGoalOrder", order);
				
				switch(order)
				{
				case UnitOrderTypes.UseItem:
				
					ItemPackage itemPack = new ItemPackage();
					
					// Button slot 2 maps to equipped item 0 and slot 4 to item 1, matching
					// ShowContextMenu.
					if (buttonID == 2)
					{
						itemPack.itemIndex = 0;
					}
					else if (buttonID == 4)
					{
						itemPack.itemIndex = 1;
					}
					
					itemPack.targetPosition = lastEndWorldPos;
					itemPack.targetTransform = target;
					
					bool blockedByWall = false;
					
					// Terrain-targeted items are refused if any wall collider lies within 1 unit
					// of the target point; a "blocked" message is shown instead.
					if (selectedUnitManager.equippedItems[itemPack.itemIndex].GetComponent<ItemStats>().canTargetTerrain)
					{
						LayerMask mask = 1 << Globals.layerWall;
						Collider[] hitColliders = Physics.OverlapSphere(lastEndWorldPos, 1.0f, mask);

						for (int i = 0; i < hitColliders.Length; i++)
						{
							if (hitColliders[i].gameObject.layer == Globals.layerWall)
							{
								blockedByWall = true;
								break;
							}
						}						
					}
					
					if (blockedByWall)
					{
						Messenger<string,string>.Broadcast("hud_message", string.Empty, "blocked");
					}
					else
					{
						selectedUnit.SendMessage("OrderUseItem", itemPack);
					}
					
					break;
					
				case UnitOrderTypes.Dismount:
					// Passengers deploy at the ground point under targetPoint, or at the zero
					// vector when the ray misses.
					selectedUnit.SendMessage("OrderDeployPassengers", PickLocation(targetPoint));
					break;
				
				case UnitOrderTypes.Mount:
					selectedUnit.SendMessage("OrderEmbark", target);
					break;
				
				case UnitOrderTypes.Defend:
					selectedUnit.SendMessage("OrderDefend", targetPoint);
					break;
				
				case UnitOrderTypes.AttackMelee:
					selectedUnit.SendMessage("OrderMeleeAttack", target);
					selectedUnit.SendMessage("PlayAttackVoiceChatter", SendMessageOptions.DontRequireReceiver);
					break;
				
				case UnitOrderTypes.AttackRanged:
					selectedUnit.SendMessage("OrderRangedAttack", target);
					selectedUnit.SendMessage("PlayAttackVoiceChatter", SendMessageOptions.DontRequireReceiver);
					break;
				
				case UnitOrderTypes.SwapWeapon:
					selectedUnit.SendMessage("OrderSwapWeapons");
					break;

				case UnitOrderTypes.Retreat:
					selectedUnit.SendMessage("OrderRetreat");
					break;
				
				case UnitOrderTypes.Stealth:
					selectedUnit.SendMessage("OrderWalk", targetPoint);
					selectedUnit.SendMessage("PlayStealthVoiceChatter", SendMessageOptions.DontRequireReceiver);
					break;
	
				case UnitOrderTypes.AttackAll:
					AttackAllUnits(false);
					break;
	
				case UnitOrderTypes.MoveAll:
					MoveAllUnits(false, false);
					break;

				case UnitOrderTypes.Stats:
					Messenger<Transform>.Broadcast("hud_selection_info", selectedUnit);
					// Returns before ClearSelectedUnits, so the selection and pause stay while the
					// info panel is shown.
					return;

				case UnitOrderTypes.AttackIncapacitate:
					selectedUnit.SendMessage("OrderIncapacitateAttack", target);
					selectedUnit.SendMessage("PlayAttackVoiceChatter", SendMessageOptions.DontRequireReceiver);
					break;

				case UnitOrderTypes.Revive:
					selectedUnit.SendMessage("OrderRevive", false);
					break;

				case UnitOrderTypes.Engage:
					selectedUnit.SendMessage("SetGoalOrder", UnitOrderTypes.Idle);
					selectedUnit.SendMessage("PlayConfirmationVoiceChatter", SendMessageOptions.DontRequireReceiver);
					break;

				case UnitOrderTypes.Close:
					selectedUnit.SendMessage("SetGoalOrder", UnitOrderTypes.Idle);
					break;
					
				case UnitOrderTypes.FocusFire:
					selectedUnit.SendMessage("FocusFireOrder", target);
					break;

				case UnitOrderTypes.Shields:
					ActivateShields();
					break;

				case UnitOrderTypes.SwapMissiles:
					SwapMissile();
					break;

				case UnitOrderTypes.Resupply:
					// A stored resupply is used if available. Otherwise a purchase dialog opens
					// and the selection is kept by returning early.
					if (Globals.myPlayerStats.shipResupplies > 0)
					{
						Messenger.Broadcast("level_resupply_shuttle");
					}
					else
					{
						SelectionDialogPanelPackage dialogPack = new SelectionDialogPanelPackage();
						dialogPack.cepAmount = Globals.resupplyCEPCost;
						dialogPack.description = "resupply";
						dialogPack.title = "titleResupply";
						dialogPack.panelMode = SelectionDialogPanelMode.BuyResupply;
						
						Messenger<SelectionDialogPanelPackage>.Broadcast("hud_selection_dialog_show", dialogPack);
						
						return;
					}
					
					break;
				
				default:
					DefaultOrders();
					break;
				}
			}
		}
		else if (portraitsSelected && selectedUnitsList.size > 1)
		{
			switch(order)
			{
			case UnitOrderTypes.MoveAll:
				MoveAllUnits(false, false);
				break;

			case UnitOrderTypes.AttackAll:
				AttackAllUnits(false);
				break;

			case UnitOrderTypes.StealthAll:
				MoveAllUnits(true, true);
				break;

			case UnitOrderTypes.Close:
				break;

			default:
				DefaultOrders();
				break;
			}
		}
		else
		{
			switch(order)
			{
			case UnitOrderTypes.MoveAll:
				MoveAllUnits(false, false);
				break;

			case UnitOrderTypes.StealthAll:
				MoveAllUnits(false, true);
				break;

			case UnitOrderTypes.Close:
				break;
			}
		}

		ClearSelectedUnits();		
	}
	
	/// <summary>
	/// Sends infantry that are not carried to spread-out positions around lastEndWorldPos.
	/// selectedOnly chooses the selection instead of the whole squad, and stealth chooses walking
	/// over moving. Destinations are converted to screen points because OrderMove and OrderWalk
	/// take screen coordinates, like targetPoint.
	/// </summary>
	private void MoveAllUnits(bool selectedOnly, bool stealth)
	{
		float noMans = 1.0f;

		BetterList<GameObject> movingUnits = new BetterList<GameObject>();
		
		if (selectedOnly)
		{	
			foreach (BaseManager manager in selectedUnitsList)
			{
				if (manager.thisUnitStats.unitType == UnitTypes.Infantry)
				{
					if (manager.CurrentUnitOrder() != UnitOrderTypes.Carried)
					{
						movingUnits.Add(manager.gameObject);
					}
				}
			}
		}
		else
		{
			foreach(GameObject unitObject in playerUnitsList)
			{
				BaseManager manager = unitObject.GetComponent<BaseManager>();
				if (manager.thisUnitStats.unitType == UnitTypes.Infantry)
				{
					if (manager.CurrentUnitOrder() != UnitOrderTypes.Carried)
					{
						movingUnits.Add(unitObject);
					}
				}
			}
		}
		
		float unitCount = movingUnits.size;
		BetterList<Vector3> chosenPositions = new BetterList<Vector3>();
		
		// The scatter half-width scales with unit count and is smaller indoors. Four units give ±4
		// outdoors and about ±3.08 indoors.
		float range = noMans * unitCount;
		float minDist = 4f;
		
		if (LevelManager.isIndoorLevel)
		{
			range = (noMans/1.3f) * unitCount;
		}
		
		// Only the first unit plays a voice line, so a group order is not voiced by every unit.
		if (stealth && unitCount > 0)
		{
			movingUnits[0].SendMessage("PlayStealthVoiceChatter", SendMessageOptions.DontRequireReceiver);
		}
		else if (unitCount > 0)
		{
			movingUnits[0].SendMessage("PlayMoveVoiceChatter", SendMessageOptions.DontRequireReceiver);
		}

		LayerMask layerMask = 1 << Globals.layerCover;
		// Cover colliders within 5 units of the target point are used as destinations before any
		// random spot.
		Collider[] hitColliders = Physics.OverlapSphere(lastEndWorldPos, 5.0f, layerMask);	

		BetterList<Collider> spotList = new BetterList<Collider>();		
		foreach (Collider spot in hitColliders)
		{
			spotList.Add(spot);
		}

		Ray ray = Camera.main.ScreenPointToRay(targetPoint);
		RaycastHit hitInfo;
		Collider targetCollider = null;
		
		if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, layerMask))
		{
			targetCollider = hitInfo.collider;
		}

		for (int i = 0; i < unitCount; i++)
		{
			Vector3 preferredPos = Vector3.zero;

			// The first unit takes the cover object directly under targetPoint, if there is one,
			// and that cover is removed from the pool.
			if (i == 0 && targetCollider != null)
			{
				preferredPos = targetCollider.transform.position;
				if (spotList.Contains(targetCollider))
				{
					spotList.Remove(targetCollider);
				}
			}
			else
			{
				if (spotList.size > 0)
				{
					// Each later unit takes the nearest remaining cover by squared distance and
					// removes it, so no two units share a cover spot.
					float currentTestDist = 10000f;
					int currentPick = 0;
					
					for (int k = 0; k < spotList.size; k++)
					{
						float testDist = Vector3.SqrMagnitude(spotList[k].transform.position - lastEndWorldPos);
						if (testDist < currentTestDist)
						{
							currentTestDist = testDist;
							currentPick = k;
						}
					}
					
					preferredPos = spotList[currentPick].transform.position;
					spotList.RemoveAt(currentPick);
				}
				else
				{
					// Without cover, up to 20 random points are tried. A point is rejected if its
					// squared distance to an earlier random pick is at most 4 (within 2 units),
					// or, indoors, if no walkable ground lies under it. If all tries fail, the
					// last point is used anyway.
					for (int j = 0; j < 20; j++)
					{
						preferredPos = new Vector3(lastEndWorldPos.x + UnityEngine.Random.Range(-range, range), lastEndWorldPos.y, lastEndWorldPos.z + UnityEngine.Random.Range(-range, range));
						
						bool duplicateFound = false;
						foreach (Vector3 pos in chosenPositions)
						{
							if (Vector3.SqrMagnitude(pos - preferredPos) <= minDist)
							{
								duplicateFound = true;
							}
						}
						
						if (!duplicateFound && LevelManager.isIndoorLevel)
						{
							Ray groundRay = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(preferredPos));
							LayerMask groundMask = (1 << Globals.layerWalkable) + (1 << Globals.layerT4M);
							
							if (!Physics.Raycast(groundRay, Mathf.Infinity, groundMask))
							{
								duplicateFound = true;
							}
						}
						
						if (!duplicateFound)
						{
							chosenPositions.Add(preferredPos);
							break;
						}
					}
				}
			}

			Vector3 finalPos = Camera.main.WorldToScreenPoint(preferredPos);

			if (stealth)
			{
				movingUnits[i].SendMessage("SetGoalOrder", UnitOrderTypes.Stealth);
				movingUnits[i].SendMessage("OrderWalk", finalPos, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				movingUnits[i].SendMessage("SetGoalOrder", UnitOrderTypes.Move);
				movingUnits[i].SendMessage("OrderMove", finalPos, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	/// <summary>
	/// Orders a ranged attack on target, either by the selected units or by every player unit
	/// regardless of type. Only the first unit plays the attack voice line, and nothing happens
	/// when target is null.
	/// </summary>
	private void AttackAllUnits(bool selectedOnly)
	{
		if (selectedOnly)
		{
			if (target != null)
			{
				selectedUnitsList[0].SendMessage("PlayAttackVoiceChatter", SendMessageOptions.DontRequireReceiver);

				foreach (BaseManager manager in selectedUnitsList)
				{
					manager.SendMessage("OrderRangedAttack", target, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		else
		{
			if (target != null)
			{
				playerUnitsList[0].SendMessage("PlayAttackVoiceChatter", SendMessageOptions.DontRequireReceiver);

				foreach(GameObject unitObject in playerUnitsList)
				{
					unitObject.transform.SendMessage("OrderRangedAttack", target, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
	
	private void ShowGrenadeRangeCircle(Vector3 center, float radius)
	{
		float size = 64f;
		
		// 64 vertices spaced 360/63 degrees apart, so the last vertex lands back on the first and
		// closes the circle.
		float stepAngle = (360f / (size - 1.0f)) * Mathf.Deg2Rad;
		float theta = 0f;
		
		grenadeRangeTransform.position = center;
		grenadeRangeLineRenderer.SetVertexCount((int)size);
		
		for (int i = 0; i < size; i++)
		{
			// Each vertex is placed 1 unit above the transform so the circle draws over the
			// ground.
			grenadeRangeLineRenderer.SetPosition(i, new Vector3(radius * Mathf.Cos(theta), 1f, radius * Mathf.Sin(theta)));
			
			theta += stepAngle;
		}
		
		grenadeRangeLineRenderer.enabled = true;
	}
	
	private void HideGrenadeRangeCircle()
	{
		grenadeRangeLineRenderer.enabled = false;
	}

	/// <summary>
	/// Converts a screen point to a ground hit using the same layer choice as taps and drags. It
	/// returns the zero vector when the ray misses.
	/// </summary>
	private Vector3 PickLocation(Vector2 screenPos) 
	{
		Ray ray = Camera.main.ScreenPointToRay(screenPos);
		
		RaycastHit hitInfo;
		int mask = 1 << Globals.layerHexes;
		
		if (Globals.usingRAINAI)
		{
			mask = (1 << Globals.layerWalkable) + (1 << Globals.layerT4M);
		}
		
		if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, mask))
		{
			Debug.Log(hitInfo.collider.name);
			
			return hitInfo.point;
		}

		return new Vector3();
	}
	
	/// <summary>
	/// Finds the unit under a screen point using a sphere cast of the given radius on both unit
	/// layers. Living units qualify, and dead player infantry still qualify so they can be revived.
	/// Among several candidates, the one hit directly by a thin ray wins, otherwise the one closest
	/// to that ray's hit point. Returns null if there are none.
	/// </summary>
	private Transform PickUnit(Vector2 screenPos, float spherecastSize)
	{
		Ray ray = Camera.main.ScreenPointToRay(screenPos);
		RaycastHit hitInfo;
		int layerMask = (1 << Globals.layerEnemyUnit) + (1 << Globals.layerPlayerUnit);
		
		RaycastHit[] hits = Physics.SphereCastAll(ray, spherecastSize, Mathf.Infinity, layerMask);
		
		if (hits.Length > 0) 
		{
			BetterList<Transform> candidates = new BetterList<Transform>();
			
			for(int i = 0; i < hits.Length; i++)
			{	
				// A hit counts if either the collider or its root is tagged "unit". The
				// BaseManager is always taken from the root, while the hit transform itself is
				// stored as the candidate.
				if (hits[i].transform.root.CompareTag("unit") || hits[i].transform.CompareTag("unit"))
				{
					BaseManager manager = hits[i].transform.root.GetComponent<BaseManager>();
					if (manager != null)
					{
						if (manager.NotDeadYet())
						{
							candidates.Add(hits[i].transform);
						}
						else
						{
							if (manager.thisUnitStats.unitOwner == UnitOwnerTypes.Player && manager.thisUnitStats.unitType == UnitTypes.Infantry)
							{
								candidates.Add(hits[i].transform);
							}
						}
					}
				}
			}
			
			if (candidates.size > 1)
			{
				int layers = (1 << Globals.layerEnemyUnit) + (1 << Globals.layerPlayerUnit) + (1 << Globals.layerWalkable);
				
				RaycastHit collideHit;
				
				if (Physics.Raycast(ray, out collideHit, Mathf.Infinity, layers))
				{
					Transform selectionTarget = candidates[0];
					float currentMinDist = Vector3.SqrMagnitude(selectionTarget.position - collideHit.point);
					
					for (int i = 0; i < candidates.size; i++)
					{
						if (candidates[i] == collideHit.transform)
						{
							return candidates[i];
						}
						else
						{
							float distPoint = Vector3.SqrMagnitude(candidates[i].position - collideHit.point);
							
							if (distPoint < currentMinDist)
							{
								selectionTarget = candidates[i];
								currentMinDist = distPoint;
							}
						}
					}
					return selectionTarget;
				}
				else
				{
					// If the thin ray hits nothing, the first sphere-cast candidate is returned.
					return candidates[0];
				}
			}
			else if (candidates.size == 1)
			{
				return candidates[0];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Entry point for HUD portraits. It always goes through UnitSelected as a portrait selection.
	/// </summary>
	public void UnitPortraitSelected(HUDCharacterSelector selector)
	{
		UnitSelected(true, selector.unitTransform);
	}
	
	/// <summary>
	/// Resets all selection state. Portraits are unhighlighted, units are told they are deselected,
	/// the game is unpaused, the command line, menus and range circle are hidden, and the selected
	/// unit references are nulled.
	/// </summary>
	private void ClearSelectedUnits()
	{
		for (int i = 0; i < selectedUnitsList.size; i++)
		{
			Messenger<bool>.Broadcast("portrait_select_" + selectedUnitsList[i].thisUnitStats.unitName, false, MessengerMode.DONT_REQUIRE_LISTENER);
			
			selectedUnitsList[i].SendMessage("UnitSelected", false);
		}
		
		PauseGame(false);
		
		selectedUnitsList.Clear();
		portraitsSelected = false;
		
		if (onCommandLineVisible != null)
		{
			onCommandLineVisible(false);
		}

		Messenger.Broadcast("hudsubcontext_hide");
		Messenger.Broadcast("hudcontext_hide");
		
		HideGrenadeRangeCircle();

		selectedUnit = null;
		selectedUnitManager = null;
	}

	/// <summary>
	/// Pausing sets Time.timeScale to 0, and unpausing always restores 1, not an earlier scale. The
	/// hold timer keeps working because it uses real time, while the blaster cooldown stops.
	/// </summary>
	private void PauseGame(bool pause)
	{
		if (pause)
		{
			Time.timeScale = 0f;
		}
		else
		{
			Time.timeScale = 1f;
		}
	}
}
