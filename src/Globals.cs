using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

// parse related code
using Parse;
// needed as UnityThreadHelper is used to dispatch tasks to the main thread
// it is not needed if you are awaiting on an async call.

// will need to know what platform the user came from for skins in the future /
public enum AndroidPlatform {
	play,
	Amazon,
	other
}

public class Globals : MonoBehaviour {
	#region editor settings
	public bool           		unitDebug;
	public bool						allowEnemyControl;
	public bool						debugMode;
    public bool						usingRAIN = true;
	public AndroidPlatform			currentAndroidPlatform;
	public bool						tacticalAdvantageEdition;
	public bool						primeEdition;
	public Mission[]				availableMissions;				// all missions go in in the dev build those with false will not appear in the missions list but allow access via code
	public WeaponModels[]			weaponKeys;						// tables have been split to work in the editor and will be combined into a single static Dictionary at runtime. adding and removing weapons will require the weapons be sorted in name order and added aligned in both tables so keys and values match /
	public GameObject[]			    weaponObjects;					// Project weapons have a specific naming convention /
    public ItemModels[]			    itemKeys;						// tables have been split to work in the editor and will be combined into a single static Dictionary at runtime. adding and removing weapons will require the weapons be sorted in name order and added aligned in both tables so keys and values match
	public GameObject[]			    itemObjects;					// placed items also have a specific naming convention /
    public CTCModels[]			    CTCKeys;
	public int[]					CTCCosts;
	public AudioClip				defaultMeleeHitAudio;
	#endregion
	#region version and settings

	/// the version number is stored in each player's save /
	public float					gameVersion;
	public static float				currentGameVersion;
	public static bool				tacticalAdvantage;
	public static bool				primeVersion;
	public static int				deviceQualityLevel;
	public static int				qualityLevel;
	public static int				memoryLevel;
	public static bool				qualitySettingsChangedManually;	// if the user has changed the quality settings manually then fps is not checked and changed /
	public static bool				voiceChatterEnabled;			// will disable some voice lines and maybe some fx when device memory level is low /
	public static int				attackToHit;
	public static float				grenadeThrowingRange;			// range in units for throwing grenades /
	public static bool				unitDebugMode;
	public static bool				enemyControlEnabled;
	public static bool				usingRAINAI;
	public static bool				gameDebugMode;
	#endregion

	#region serialization
	public static string			playerOwnerAspect="playersquad";		// used as an owner flag on units for player and AI use as well as in the LOS calculations for visibility of units /
	public static string			aiOwnerAspect="enemysoldier";			// switches between player and AI renders of the unit when behind cover /
	public static Color				playerRenderBehindColor=Color.green;
	public static Color				enemyRenderBehindColor=Color.red;
	public static Color				noOwnerRenderBehindColor=Color.white;	// this should never be used but is here just in case /
	#endregion
	#region layer mask names

	public static int				layerObstacleAvoidance;
	public static int				layerPlayerUnit;
	public static int				layerEnemyUnit;
	public static int				layerUI;
	public static int				layerHexes;						// hexagons for level navigation
	public static int				layerWall;
	public static int				layerWeaponBlocker;
	public static int				layerCover;
	public static int				layerItem;
	public static int				layerSensor;					// sensor ranges
	public static int				layerWalkable;
	public static int				layerT4M;
	#endregion

	#region defaults

	public static int				defaultMeleeDamage;
	public static int				passengerDamage;
	public static int				headshotDamage;
	public static float				headshotChance;
	public static AudioClip			meleeHitAudioClip;
	public static int             	unlockItemSlotCost;
	public static int				reviveCEPCost;
	public static int				resupplyCEPCost;
	public static int				secondaryObjectiveCEPBonus;
	#endregion

	#region mission only

	public static Mission			currentMission;					// the mission currently being played
	public static bool				pauseOrdersMode;				// for changing to an orders selection state for the player's units /
	public static int				basePointsRequiredToLevelUpMelee;
	public static int				basePointsRequiredToLevelUpRanged;
	public static int				lootDropChanceCrate;
	public static bool				MissionOver = false;
	#endregion
	public static bool				smallScreenDevice;				// triggers smaller UI elements /

	public static float[]			difficultyHPModifier;
	public static ControlTypes  	currentControlType;
	public static PlayerStats		myPlayerStats;					// the structure holding the actual player data to be saved and all the game settings /
	public static string			playerID;						// the id thats comes back from fb connect, we use to retrieve/save data from parse
    public static string            playerNickname;                 // can display this in the app

    /// <summary>The model prefab with the right hand weapon</summary>
    public static Dictionary<WeaponModels, GameObject>  weaponModels;
	/// <summary>The model prefab with the itemAnimSetter</summary>
	public static Dictionary<ItemModels, GameObject>	itemModels;
	public static Dictionary<CTCModels, int>			ctcCostList;
	public static BetterList<Cover>						coverList;		// for visual pointers

	public static Languages			currentLanguage;				// used to select dialog and audio files from resources /

	/// there is a store for tutorial messages which should only every be saved if they have been shown already, so only this string gets saved when save is called /
	public static BetterList<string>	tutorialMessagesShown;

	public static NORRALINGameKeys				stateKeys;						// determines game mode as states and saves game, main game modes also configured in inspector
	public static NORRALINGameKeys				missionEventKeys;
	public static NORRALINGameKeys				objectiveKeys;

	public static Mission[]			missions;						// temporary store for missions available in Globals inspector, they are put into the main game list to get on hand to the code in an array not a KVP
	public static int[]				voiceChatterConfirmationLines;
	public static int[]				voiceChatterMovingLines;
	public static int[]				voiceChatterAttackingLines;
	public static int[]				voiceChatterEnemySpottedLines;
	public static int[]				voiceChatterMedicLines;

	public static string			facebookAccessToken;			// holds the auth token after response in register callback
	static string					parseSaveClassName;				// the parse class name for saving player details, one class per platform

	public static ShareHelper		androidShareHelper = null;

	int								cepBonus;
	PlayerStats						tempLoadedPlayerStats; 			// temp container for cloud saves on new logins /
	bool							alreadyCheckForCloudSave = false;
	static bool						firstLoad =		true;
	// used to attempt to retrieve the player's save from the cloud once they are logged in /
	static bool						attemptToRetriveSaveFromOnline = true;

	private void Awake() {
		if ( firstLoad ) {
			firstLoad = false;
			this.name = "Globals";
			// set default language
			Globals.currentLanguage = Languages.englishUS;
			if ( Localization.instance != null ) {
				Localization.instance.currentLanguage = Globals.currentLanguage.ToString();
			}
			DontDestroyOnLoad( gameObject );
			Application.targetFrameRate = 60;

			parseSaveClassName = "PlayerSaveOther";
			if ( currentAndroidPlatform == AndroidPlatform.play ) {
				parseSaveClassName = "PlayerSavePlay";
			}
			else if ( currentAndroidPlatform == AndroidPlatform.Amazon ) {
				parseSaveClassName = "PlayerSaveAmazon";
			}
			currentGameVersion = gameVersion;
			tacticalAdvantage = tacticalAdvantageEdition;
			primeVersion = primeEdition;
			attackToHit = 8;
			grenadeThrowingRange = 15.0f;
			defaultMeleeDamage = 3;
			passengerDamage = 10000000;
			headshotDamage = 1000000;
			headshotChance = 0.15f;
			unlockItemSlotCost = 100;
			reviveCEPCost = 50;
			resupplyCEPCost = 500;
			secondaryObjectiveCEPBonus = 100;
			unitDebugMode = unitDebug;
			usingRAINAI = usingRAIN;
			gameDebugMode = debugMode;
			enemyControlEnabled = allowEnemyControl;
			pauseOrdersMode = true;
			basePointsRequiredToLevelUpMelee = 75;
			basePointsRequiredToLevelUpRanged = 250;
			lootDropChanceCrate = 75;
			tutorialMessagesShown = new BetterList<string>();
			difficultyHPModifier = new [] { 1f, 1.2f };
			meleeHitAudioClip = defaultMeleeHitAudio;
			layerObstacleAvoidance = sbyte.Parse( "2" );
			layerPlayerUnit = sbyte.Parse( "11" );
			layerEnemyUnit = sbyte.Parse( "8" );
			layerUI = sbyte.Parse( "9" );
			layerHexes = sbyte.Parse( "10" );
			layerWall = sbyte.Parse( "15" );
			layerCover = sbyte.Parse( "14" );
			layerItem = sbyte.Parse( "16" );
			layerWeaponBlocker = sbyte.Parse( "17" );
			layerWalkable = sbyte.Parse( "18" );
			layerSensor = sbyte.Parse( "13" );
			layerT4M = sbyte.Parse( "30" );
			if ( PlayerPrefs.HasKey( "controls" ) ) {
				currentControlType = (ControlTypes) PlayerPrefs.GetInt( "controls" );
			}
			else {
				currentControlType = ControlTypes.Touchscreen;
			}
			// device quality settings
			qualitySettingsChangedManually = false;
			deviceQualityLevel = 3;
			qualityLevel = 3;
			memoryLevel = 2;
			voiceChatterEnabled = true;
			voiceChatterConfirmationLines = new int[] { 0, 2, 4, 17, 28 };
			voiceChatterMovingLines = new int[] { 0, 2, 13, 15, 16, 17, 28 };
			voiceChatterAttackingLines = new int[] { 0, 2, 6, 17, 24, 28 };
			voiceChatterEnemySpottedLines = new int[] { 5, 8, 24, 25 };
			voiceChatterMedicLines = new int[] { 11, 14, 23 };

			smallScreenDevice = false;
			if ( Screen.height < 768 ) {
				smallScreenDevice = true;
			}
			qualityLevel = 1;
			if ( SystemInfo.systemMemorySize < 600 ) {
				Globals.voiceChatterEnabled = false;
				Globals.memoryLevel = 1;
			}

			Globals.qualityLevel = PlayerPrefs.GetInt( "quality", Globals.qualityLevel );
			SetQualityLevel( Globals.qualityLevel, true );
			/// missions is just there to allow configuration in the inspector and quick transfer of changes by restarting the editor and should be used in the
			///	NORRALINMissionController for the ingame mission, not the global currentMission data in Globals /
			Globals.missions = availableMissions;
			// define weapon models
			/// the global weaponModels dictionary is to allow other units such as marks to attach or equip the correct weapon model /
			Globals.weaponModels = new Dictionary<WeaponModels, GameObject>();
			Globals.itemModels = new Dictionary<ItemModels, GameObject>();
			Globals.ctcCostList = new Dictionary<CTCModels, int>();
			for ( int i = 0; i < weaponKeys.Length; i++ ) {
				weaponModels.Add( weaponKeys[ i ], weaponObjects[ i ] );
			}
			for ( int i = 0; i < itemKeys.Length; i++ ) {
				itemModels.Add( itemKeys[ i ], itemObjects[ i ] );
			}
			for ( int i = 0; i < CTCKeys.Length; i++ ) {
				ctcCostList.Add( CTCKeys[ i ], CTCCosts[ i ] );
			}
			StatsManager statsManager = StatsManager.Instance;
			// load player stats
			if ( Globals.myPlayerStats == null ) {
				string playerData = PlayerPrefs.GetString( "player", string.Empty );
				Globals.playerID = PlayerPrefs.GetString( "playerID", string.Empty );
                playerNickname = PlayerPrefs.GetString("playerNick", string.Empty);
				LoadPlayer( playerData );
				if ( Application.internetReachability != NetworkReachability.NotReachable && ParseStatus.Instance.parseAvailable ) {
					// if the player does not have a playerID attempt to look in the cloud for an old player after they login with FB connect
					if ( Globals.playerID == string.Empty ) {
						attemptToRetriveSaveFromOnline = true;
					}
					else {
						attemptToRetriveSaveFromOnline = false;
						FindOnlineSave();
					}
				}
				else {
					attemptToRetriveSaveFromOnline = false;
				}
			}
			string tutorialData = PlayerPrefs.GetString( "tutorial", string.Empty );
			if ( tutorialData == string.Empty ) {
				Globals.tutorialMessagesShown = new BetterList<string>();
			}
			else {
				Globals.tutorialMessagesShown = Storage.Deserialize<BetterList<string>>( tutorialData );
			}
			// used in ShareHelper
			try {
				androidShareHelper = new ShareHelper();
			}
			catch ( Exception ) {
				Debug.LogWarning( "Error accessing the ShareHelper for Android" );
			}
			Debug.Log( SystemInfo.deviceName );
			Debug.Log( SystemInfo.deviceModel );
			Debug.Log( SystemInfo.systemMemorySize );
		}
		else {
			DestroyImmediate( gameObject );
		}
		stateKeys = new NORRALINGameKeys();
		missionEventKeys = new NORRALINGameKeys();
		objectiveKeys = new NORRALINGameKeys();
		Globals.coverList = new BetterList<Cover>();
	}

	void Start() {
		AndroidJNI.AttachCurrentThread();
	}

    void Update()
	{
		// always logged in and doing online stuff
		if ( Application.loadedLevelName == "MainMenu" && Globals.attemptToRetriveSaveFromOnline && StatsManager.Instance.IsUserAuthenticated() )
		{
			Globals.attemptToRetriveSaveFromOnline = false;
			Globals.playerID = OpenKit.OKManager.GetCurrentUser().FBUserID;
			Globals.playerNickname = OpenKit.OKManager.GetCurrentUser().UserNick;
			FindOnlineSave();
		}
	}

	void OnEnable()
	{
		Messenger.AddListener( "globals_create_new_player", CreateNewPlayer );
		Messenger.AddListener( "globals_save_player", SavePlayer );
		Messenger<int, bool>.AddListener( "globals_set_quality", SetQualityLevel );
		Messenger.AddListener( "globals_overwrite_local_stats", OverwriteLocalStats );
		Messenger.AddListener( "globals_facebook_login", FacebookLogin );
	}

	void OnDisable()
	{
		Messenger.RemoveListener( "globals_create_new_player", CreateNewPlayer );
		Messenger.RemoveListener( "globals_save_player", SavePlayer );
		Messenger<int, bool>.RemoveListener( "globals_set_quality", SetQualityLevel );
		Messenger.RemoveListener( "globals_overwrite_local_stats", OverwriteLocalStats );
		Messenger.RemoveListener( "globals_facebook_login", FacebookLogin );
	}

	void FacebookLogin() {
	}

	/// <summary>
	/// Stores the access token and requests the user's id and name
	/// </summary>
	/// <param name="accessToken">Access token.</param>
	void FacebookLoginEvent( string accessToken ) {
		Debug.Log( "facebookLoginEvent with access token received" );
		Globals.facebookAccessToken = accessToken;
		PlayerPrefs.SetString( "fbtoken", Globals.facebookAccessToken );
		PlayerPrefs.Save();
		Facebook.instance.graphRequest( "me?fields=id,name", Prime31.HTTPVerb.GET, delegate( string error, object obj ) {
			if ( error != null ) {
				Messenger<string>.Broadcast( "tctui_general_message", "cloudSaveCannotConnect", MessengerMode.DONT_REQUIRE_LISTENER );
				Debug.LogError( error );
			}
			else if ( obj != null ) {
				ParseFacebookUserID( obj );
			}
		} );
	}

	/// <summary>
	/// Reads the user's id and name from the graph response
	/// </summary>
	/// <param name="obj">Object.</param>
	void ParseFacebookUserID( object obj ) {
		System.Collections.IDictionary facebookAccountData = obj as System.Collections.IDictionary;
		Globals.playerID = facebookAccountData[ "id" ] as string;
        Globals.playerNickname = facebookAccountData[ "name" ] as string;
		attemptToRetriveSaveFromOnline = false;
		FindOnlineSave();
		Messenger<string>.Broadcast( "tctui_general_message", "cloudSaveConnected", MessengerMode.DONT_REQUIRE_LISTENER );
	}

	/// <summary>
	/// 
	/// </summary>
	/// <param name="error">Error.</param>
	void FacebookLoginFailedEvent( string error ) {
		Debug.Log( "facebookLoginFailedEvent: " + error );
		Messenger<string>.Broadcast( "tctui_general_message", "cloudSaveCannotConnect", MessengerMode.DONT_REQUIRE_LISTENER );
	}

	void FindOnlineSave() {
		Debug.Log( "user ID " + Globals.playerID );
		if ( PlayerPrefs.GetString( "playerID", string.Empty ) == string.Empty ) {
			PlayerPrefs.SetString( "playerID", Globals.playerID );
			PlayerPrefs.SetString( "playerNick", playerNickname );
			PlayerPrefs.Save();
		}
		UnityThreadHelper.EnsureHelper();
		ParseQuery<ParseObject> query = ParseObject.GetQuery( parseSaveClassName )
			    .WhereEqualTo( "playerID", Globals.playerID );
		query.FirstAsync().ContinueWith( t => {
			if ( t.IsFaulted ) {
				Debug.LogWarning( "Unable to locate player on Parse " + t.Exception );
				foreach ( var e in t.Exception.InnerExceptions ) {
					ParseException exception = (ParseException) e;
					Debug.Log( "Error message " + exception.Message );
					Debug.Log( "Error code: " + exception.Code );
				}
				alreadyCheckForCloudSave = true;
				UnityThreadHelper.Dispatcher.Dispatch( () => {
					SavePlayer();
				} );
			}
			else {
				ParseStatus.Instance.playerSaveParseObject = t.Result;
				string onlinePlayer = ParseStatus.Instance.playerSaveParseObject.Get<string>( "playerStats" );

				// CEP Bonus for teaming up with Parse
				if ( ParseStatus.Instance.playerSaveParseObject.TryGetValue<int>( "cepBonus", out cepBonus ) ) {
					ParseStatus.Instance.playerSaveParseObject.SaveAsync().ContinueWith( u => {
						ParseStatus.Instance.playerSaveParseObject[ "cepBonus" ] = 0;
						ParseStatus.Instance.playerSaveParseObject.SaveAsync();
					} );
				}
				ParseStatus.Instance.playerKey = t.Result.ObjectId;
                Debug.Log("loaded online player from parse");
				UnityThreadHelper.Dispatcher.Dispatch( () => {
					LoadPlayer( onlinePlayer );
				} );
			}
		} );
	}

    /// <summary>
    /// set device quality level
    /// </summary>
    /// <param name="level">Level.</param>
    /// <param name="expensiveChanges">If set to <c>true</c> expensive changes.</param>
    void SetQualityLevel( int level, bool expensiveChanges ) {
		string[] names = QualitySettings.names;
		if ( names[ level ] != null && names[ level ] != string.Empty ) {
			QualitySettings.SetQualityLevel( level, expensiveChanges );
			qualityLevel = level;
			PlayerPrefs.SetInt( "quality", level );
			PlayerPrefs.Save();
		}
		else {
			UnityEngine.Debug.LogWarning( "Quality level " + level + " not available" );
		}
	}

	/// <summary>
	/// 
	/// </summary>
	/// <param name="playerData">Player data.</param>
	void LoadPlayer( string playerData ) {
		if ( playerData == string.Empty ) {
			CreateNewPlayer();
		}
		else {
			try {
				tempLoadedPlayerStats = Storage.Deserialize<PlayerStats>( playerData );
				// must new up if an error has occured
				if ( tempLoadedPlayerStats == null && myPlayerStats == null ) {
					Debug.LogWarning( "Error loading save game, creating new save" );
					CreateNewPlayer();
				}
				else if ( tempLoadedPlayerStats != null && myPlayerStats == null ) {
					myPlayerStats = tempLoadedPlayerStats;
					Debug.Log( "loaded player stats" );
				}
				else if ( tempLoadedPlayerStats != null && myPlayerStats != null ) {
					// cloud player is larger than local player stats, conflicting save, ask user to continue with cloud, or continue with local (overwrite)
					if ( tempLoadedPlayerStats.totalCEPEarnedAndBought > myPlayerStats.totalCEPEarnedAndBought ) {
						// if the local game has no CE in it then the player might be replaying the game, this would mess up the unlock system so just overwrite anyway
						if ( myPlayerStats.totalCampaignCEPEarned == 0 && myPlayerStats.playerCEP == 0 ) {
							Debug.Log( "Overwriting local stats with loaded player stats as local stats have 0 total cep" );
							myPlayerStats = tempLoadedPlayerStats;
							SavePlayer();
						}
						else {
							Debug.Log( "Possibly conflicting player stats found when loading, ask user how to proceed" );
							GameObject uiRoot = GameObject.Find( "UI Root (3D)" );
							if ( uiRoot != null ) {
								uiRoot.SendMessage( "OverwriteLocalGame" );
							}
							return; // don't do anything until the player inputs their option
						}
					}
					else {
						Debug.Log( "Local save is newer or equal to cloud save" );
					}
				}
			}
			catch ( Exception e ) {
				Debug.LogWarning( "Error loading save game, creating new save " + e );
				if ( myPlayerStats == null ) {
					CreateNewPlayer();
				}
			}
		}
		if ( myPlayerStats.difficultyLevel == 1 ) {
			lootDropChanceCrate = 50;
		}
		// CE bonus for logging in with facebook on a new device
		if ( cepBonus > 0 ) {
			myPlayerStats.playerCEP += cepBonus;
			if ( Application.loadedLevelName == "MainMenu" ) {
				GameObject ui = GameObject.Find( "UI Root (3D)" );
				if ( ui != null ) {
					ui.SendMessage( "ShowGeneralDialog", "cepBonusAwarded" );
				}
			}
		}
	}

	void CreateNewPlayer() {
		Debug.Log( "Creating New Player" );
		myPlayerStats = new PlayerStats();
		myPlayerStats.gameVersion = currentGameVersion;

		if ( tacticalAdvantageEdition ) {
			myPlayerStats.playerCEP = 1000;
			myPlayerStats.unlockedWeapons.Add( WeaponModels.RT41_Shotgun );
			myPlayerStats.unlockedWeapons.Add( WeaponModels.Hornet_Launcher );
			myPlayerStats.unlockedItems.Add( ItemModels.FragGrenade );
			myPlayerStats.unlockedItems.Add( ItemModels.CloakUnit );
			myPlayerStats.unlockedItems.Add( ItemModels.ArmorCL1 );
		}
		else if ( primeEdition ) {
			myPlayerStats.playerCEP = 200;
			myPlayerStats.campaignsUnlocked[ 0 ] = true;
		}
		for ( int i = 0; i < missions.Length; i++ ) {
			myPlayerStats.playerMissionsUnlocked.Add( false );
		}
		for ( int i = 0; i < missions.Length; i++ ) {
			myPlayerStats.playerMissionsCompleted.Add( false );
		}
		myPlayerStats.playerMissionsUnlocked[ 0 ] = true;
		myPlayerStats.playerMissionsUnlocked[ 16 ] = true;

		if ( primeEdition ) {
			myPlayerStats.skirmishModesUnlocked.Add( true );
		}
		else {
			myPlayerStats.skirmishModesUnlocked.Add( false );
		}
		// Crater details
		UnitStats character = new UnitStats();
		character.unitName = "Crater";
		character.hasPortrait = true;
		character.attackMeleeBase = 3;
		character.attackMelee = character.attackMeleeBase;
		character.attackRangedBase = 4;
		character.attackRanged = character.attackRangedBase;
		character.MaxHitPoints = 40;
		character.speed = 4;
		character.sensorRadius = 25;
		character.unitCTCs = new List<CTCModels>();
		character.unitCTCs.Add( CTCModels.ctcVehicleRepair );
		character.unitCTCs.Add( CTCModels.ctcEnergyLance );
		character.unitCTCs.Add( CTCModels.ctcCloaking );
		character.unitFaction = UnitFactionTypes.Marine;
		character.unitOwner = UnitOwnerTypes.Player;
		character.unitType = UnitTypes.Infantry;
		character.unitWeapons = new[] { WeaponModels.FG45_Rifle, WeaponModels.CL1_Lance };
		character.unitItems = new[] { ItemModels.FlashGrenade, ItemModels.Locked };
		character.weaponBonusTypes = new List<WeaponTypes>();
		myPlayerStats.playerCharacters.Add( character );
		// Mash
		character = new UnitStats();
		character.unitName = "Mash";
		character.hasPortrait = true;
		character.attackMeleeBase = 3;
		character.attackMelee = character.attackMeleeBase;
		character.attackRangedBase = 3;
		character.attackRanged = character.attackRangedBase;
		character.MaxHitPoints = 30;
		character.speed = 5;
		character.sensorRadius = 25;
		character.unitCTCs = new List<CTCModels>();
		character.unitCTCs.Add( CTCModels.ctcMech );
		character.unitCTCs.Add( CTCModels.ctcGroundVehicle );
		character.unitCTCs.Add( CTCModels.ctcMedic );
		character.unitCTCs.Add( CTCModels.ctcVehicleRepair );
		character.unitFaction = UnitFactionTypes.Marine;
		character.unitOwner = UnitOwnerTypes.Player;
		character.unitType = UnitTypes.Infantry;
		character.unitWeapons = new[] { WeaponModels.FG45_Rifle, WeaponModels.Scat1_Pistol };
		character.unitItems = new[] { ItemModels.Medicalkit, ItemModels.Locked };
		character.weaponBonusTypes = new List<WeaponTypes>();
		myPlayerStats.playerCharacters.Add( character );
		// Roach
		character = new UnitStats();
		character.unitName = "Roach";
		character.hasPortrait = true;
		character.attackMeleeBase = 3;
		character.attackMelee = character.attackMeleeBase;
		character.attackRangedBase = 4;
		character.attackRanged = character.attackRangedBase;
		character.MaxHitPoints = 30;
		character.speed = 5;
		character.sensorRadius = 30;
		character.unitCTCs = new List<CTCModels>();
		character.unitCTCs.Add( CTCModels.ctcGroundVehicle );
		character.unitCTCs.Add( CTCModels.ctcVehicleRepair );
		character.unitCTCs.Add( CTCModels.ctcSniper );
		character.unitCTCs.Add( CTCModels.ctcSupport );
		character.unitFaction = UnitFactionTypes.Marine;
		character.unitOwner = UnitOwnerTypes.Player;
		character.unitType = UnitTypes.Infantry;
		character.unitWeapons = new[] { WeaponModels.FG45_Rifle, WeaponModels.PL12_Sniper };
		character.unitItems = new[] { ItemModels.APGGrenade, ItemModels.Locked };
		character.weaponBonusTypes = new List<WeaponTypes>();
		myPlayerStats.playerCharacters.Add( character );
		// Thumper
		character = new UnitStats();
		character.unitName = "Thumper";
		character.hasPortrait = true;
		character.attackMeleeBase = 4;
		character.attackMelee = character.attackMeleeBase;
		character.attackRangedBase = 5;
		character.attackRanged = character.attackRangedBase;
		character.MaxHitPoints = 70;
		character.speed = 3;
		character.sensorRadius = 20;
		character.unitCTCs = new List<CTCModels>();
		character.unitCTCs.Add( CTCModels.ctcLauncher );
		character.unitCTCs.Add( CTCModels.ctcMachineGun );
		character.unitCTCs.Add( CTCModels.ctcDeployTurret );
		character.unitCTCs.Add( CTCModels.ctcGroundVehicle );
		character.unitFaction = UnitFactionTypes.Marine;
		character.unitOwner = UnitOwnerTypes.Player;
		character.unitType = UnitTypes.Infantry;
		character.unitWeapons = new[] { WeaponModels.GPMG_MachineGun, WeaponModels.M310_Pistol };
		character.unitItems = new[] { ItemModels.APGGrenade, ItemModels.Locked };
		character.weaponBonusTypes = new List<WeaponTypes>();
		myPlayerStats.playerCharacters.Add( character );
		// save new game to disk
		SavePlayer();
	}

	void SavePlayer() {
		string playerData = Storage.SerializeToString( myPlayerStats );
		PlayerPrefs.SetString( "player", playerData );
		PlayerPrefs.SetString( "playerID", Globals.playerID );
        PlayerPrefs.SetString("playerNick", Globals.playerNickname);
		PlayerPrefs.SetString( "tutorial", Storage.SerializeToString( tutorialMessagesShown ) );
		PlayerPrefs.Save();
		if ( ParseStatus.Instance.parseAvailable ) {
			if ( ParseStatus.Instance.playerSaveParseObject != null ) {
				Debug.Log( "updating parse object" );
				ParseStatus.Instance.playerSaveParseObject.SaveAsync().ContinueWith( t => {
					if ( t.IsFaulted ) {
						Debug.LogWarning( "Creating new save on Parse as no previous save exists " + t.Exception );
						foreach ( var e in t.Exception.InnerExceptions ) {
							ParseException exception = (ParseException) e;
							Debug.Log( "Error message " + exception.Message );
							Debug.Log( "Error code: " + exception.Code );
						}
					}
					else {
						ParseStatus.Instance.playerSaveParseObject[ "playerStats" ] = playerData;
						ParseStatus.Instance.playerSaveParseObject[ "cepCampaignScore"] = myPlayerStats.totalCampaignCEPEarned;
						ParseStatus.Instance.playerSaveParseObject[ "cepSkirmishScore"] = myPlayerStats.totalSkirmishCEPEarned;
						ParseStatus.Instance.playerSaveParseObject[ "cepTotalEarned"] = myPlayerStats.totalCEPEarnedAndBought;
						ParseStatus.Instance.playerSaveParseObject[ "gameVersion" ] = currentGameVersion.ToString();
						ParseStatus.Instance.playerSaveParseObject[ "lastDevice" ] = SystemInfo.deviceModel;
						ParseStatus.Instance.playerSaveParseObject.SaveAsync();
					}
				} );
			}
			// only for first time logon with fb connect
			else if ( playerID != null && playerID != string.Empty ) {
				if ( alreadyCheckForCloudSave ) {
					alreadyCheckForCloudSave = false;
					Debug.Log( "Creating new save on Parse as no previous save exists, already searched on parse for save" );
					ParseStatus.Instance.playerSaveParseObject = new ParseObject( parseSaveClassName );
					ParseStatus.Instance.playerSaveParseObject[ "playerStats" ] = playerData;
					ParseStatus.Instance.playerSaveParseObject[ "playerID" ] = playerID;
                    ParseStatus.Instance.playerSaveParseObject["name"] = playerNickname;
					ParseStatus.Instance.playerSaveParseObject[ "cepCampaignScore" ] = myPlayerStats.totalCampaignCEPEarned;
					ParseStatus.Instance.playerSaveParseObject[ "cepSkirmishScore" ] = myPlayerStats.totalSkirmishCEPEarned;
					ParseStatus.Instance.playerSaveParseObject[ "cepTotalEarned" ] = myPlayerStats.totalCEPEarnedAndBought;
					ParseStatus.Instance.playerSaveParseObject[ "gameVersion" ] = currentGameVersion.ToString();
					ParseStatus.Instance.playerSaveParseObject[ "lastDevice" ] = SystemInfo.deviceModel;
					ParseStatus.Instance.playerSaveParseObject.SaveAsync();
				}
				else {
					Debug.Log( "saving new parse object, checking if an old version exists first" );
					ParseQuery<ParseObject> query = ParseObject.GetQuery( parseSaveClassName )
					.WhereEqualTo( "playerID", playerID );
					query.FirstAsync().ContinueWith( t => {
						if ( t.IsFaulted ) {
							Debug.LogWarning( "Creating new save on Parse as no previous save exists " + t.Exception );
							ParseStatus.Instance.playerSaveParseObject = new ParseObject( parseSaveClassName );
							ParseStatus.Instance.playerSaveParseObject[ "playerStats" ] = playerData;
							ParseStatus.Instance.playerSaveParseObject[ "playerID" ] = playerID;
                            ParseStatus.Instance.playerSaveParseObject["name"] = playerNickname;
							ParseStatus.Instance.playerSaveParseObject[ "cepCampaignScore" ] = myPlayerStats.totalCampaignCEPEarned;
							ParseStatus.Instance.playerSaveParseObject[ "cepSkirmishScore" ] = myPlayerStats.totalSkirmishCEPEarned;
							ParseStatus.Instance.playerSaveParseObject[ "cepTotalEarned" ] = myPlayerStats.totalCEPEarnedAndBought;
							ParseStatus.Instance.playerSaveParseObject[ "gameVersion" ] = currentGameVersion.ToString();
							ParseStatus.Instance.playerSaveParseObject[ "lastDevice" ] = SystemInfo.deviceModel;
							ParseStatus.Instance.playerSaveParseObject.SaveAsync();
						}
						else {
							ParseStatus.Instance.playerSaveParseObject = t.Result;
							Debug.Log( "updating old parse object" );
							ParseStatus.Instance.playerSaveParseObject.SaveAsync().ContinueWith( u => {
								ParseStatus.Instance.playerSaveParseObject[ "playerStats" ] = playerData;
								ParseStatus.Instance.playerSaveParseObject[ "cepCampaignScore" ] = myPlayerStats.totalCampaignCEPEarned;
								ParseStatus.Instance.playerSaveParseObject[ "cepSkirmishScore" ] = myPlayerStats.totalSkirmishCEPEarned;
								ParseStatus.Instance.playerSaveParseObject[ "cepTotalEarned" ] = myPlayerStats.totalCEPEarnedAndBought;
								ParseStatus.Instance.playerSaveParseObject[ "gameVersion" ] = currentGameVersion.ToString();
								ParseStatus.Instance.playerSaveParseObject[ "lastDevice" ] = SystemInfo.deviceModel;
								ParseStatus.Instance.playerSaveParseObject.SaveAsync();
							} );
						}
					} );
				}
			}
		}
	}

	void OverwriteLocalStats() {
		if ( tempLoadedPlayerStats != null ) {
			myPlayerStats = tempLoadedPlayerStats;
			SavePlayer();
		}
	}
}
