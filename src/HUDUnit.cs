using UnityEngine;

/// <summary>
/// Handles all HUD Elements including Tween Animations and Events
/// </summary>
public class HUDUnit : MonoBehaviour {
    public Transform target;
    public Transform replacementTarget;

    public UISlider healProgressBar;
    public UISprite healIcon;
    public UISlider healthBarSlider;
    public UISprite healthBarFrame;
    public UISprite healthBarForeground;

    public UISlider cloakProgressBar;
    public UISprite coverIcon;
    public TweenAlpha coverIconAlpha;
    public UISprite coverBadIcon;
    public UISprite defendIcon;
    public UISprite stunnedIcon;
    public UILabel  unitNameLabel;
    public UILabel vehicleStatsUnitQuantityLabel;

    private Transform   thisTransform;
    private Camera      mGameCam;
    private Camera      mUICam;
    private Vector3     mPos;
    private bool        mVisible;
    private UIWidget[] cloakProgressBarWidgets;
    private UIWidget[] healthBarWidgets;
    private UIWidget[] healProgressBarWidgets;
    private UnitStats  targetUnitStats;
    private UIWidget[] vehicleStatsWidgets;

    private BaseManager myManager;
    private CarryingCapacity myCaryingCapacity;
    private UseHealing myUseHealing;
    private UseCloak myUseCloak;
    private bool showingCloak = false;
    private bool healing = false;
    private TweenAlpha unitNameLabelAlpha;

    // Use this for initialization
    void Start () {
        if ( target == null ) {
            Destroy(gameObject);
            return;
        }
        
        thisTransform = transform;
        mGameCam = NGUITools.FindCameraForLayer(target.gameObject.layer);
        mUICam = NGUITools.FindCameraForLayer(gameObject.layer);

        myManager = target.GetComponent<BaseManager>();
        targetUnitStats = myManager.thisUnitStats;

        healthBarWidgets = healthBarSlider.gameObject.GetComponentsInChildren<UIWidget>();
        healProgressBarWidgets = healProgressBar.gameObject.GetComponentsInChildren<UIWidget>();
        cloakProgressBarWidgets = cloakProgressBar.gameObject.GetComponentsInChildren<UIWidget>();
        vehicleStatsWidgets = (thisTransform.FindChild("VehicleStatPanel")).GetComponentsInChildren<UIWidget>();
        vehicleStatsUnitQuantityLabel = (thisTransform.FindChild("VehicleStatPanel/UnitQuantityLabel")).GetComponent<UILabel>();
        unitNameLabel.GetComponent<UILocalize>().key = targetUnitStats.unitName;
        unitNameLabelAlpha = unitNameLabel.GetComponent<TweenAlpha>();

        // set up vehicle bar
        if (targetUnitStats.unitType == UnitTypes.VehicleTank ||
            targetUnitStats.unitType == UnitTypes.VehicleWheeled ||
            targetUnitStats.unitType == UnitTypes.VehicleMech) {
            myCaryingCapacity = target.GetComponent<CarryingCapacity>();
        }

        if (targetUnitStats.unitOwner == UnitOwnerTypes.AI) {
            healthBarForeground.color = Color.red;
        } else if (targetUnitStats.unitOwner == UnitOwnerTypes.Player) {
            unitNameLabel.color = Color.green;
        } else {
            unitNameLabel.color = Color.white;
        }

        unitNameLabel.enabled = false;
    }

    // turn on/off the unit name label but ONLY if the unite is visible
    void OnEnable() {
        UnitControlManager.onCommandLineVisible += EnableUnitNameLabel;
    }

    void OnDisable() {
        UnitControlManager.onCommandLineVisible -= EnableUnitNameLabel;
    }

    void EnableUnitNameLabel(bool enableName) {
        if (mVisible) {
            unitNameLabel.enabled = enableName;
        }
    }

    // Called after all other updates
    void LateUpdate () {
        // no target so no reason for existing
        if (target == null) {
            Destroy(gameObject);
            return;
        }

        if (targetUnitStats.hidden && !mVisible) {
            return;
        }

        if (replacementTarget == null) {
            mPos = mGameCam.WorldToViewportPoint(target.position);
        } else {
            mPos = mGameCam.WorldToViewportPoint(replacementTarget.position);
        }

        // Determine the state
        bool isVisible = mPos.z > 0f && mPos.x > 0f && mPos.x < 1f && mPos.y > 0f && mPos.y < 1f;

        // If visibility state changed or the unit got hidden, we need to activate/deactivate the widgets
        if (mVisible != isVisible || targetUnitStats.hidden) {
            mVisible = isVisible;

            if (targetUnitStats.hidden) {
                mVisible = false;
            }

            if (!mVisible) {
                UIWidget[] widgets = gameObject.GetComponentsInChildren<UIWidget>();

                foreach (UIWidget w in widgets) {
                    w.enabled = mVisible;
                }
            } else {
                // turn on health bar
                foreach (UIWidget w in healthBarWidgets) {
                    w.enabled = true;
                }

                // turn on vehicle stat bar
                if (targetUnitStats.unitOwner != UnitOwnerTypes.AI) {
                    if (targetUnitStats.unitType == UnitTypes.VehicleTank ||
                        targetUnitStats.unitType == UnitTypes.VehicleWheeled ||
                        targetUnitStats.unitType == UnitTypes.VehicleMech) {
                        foreach (UIWidget w in vehicleStatsWidgets) {
                            w.enabled = true;
                        }
                    }
                } else {
                    foreach (UIWidget w in vehicleStatsWidgets) {
                        w.enabled = false;
                    }
                }
            }
        }

        // Update the position if visible
        if (mVisible) {
            // turn on or off the cover icons
            if (myManager.HaveCover()) {
                if (!myManager.coverBad) {
                    coverIcon.enabled = true;
                    coverIconAlpha.enabled = true;
                    coverBadIcon.enabled = false;
                } else {
                    coverIcon.enabled = false;
                    coverIconAlpha.enabled = false;
                    coverBadIcon.enabled = true;
                }

            } else {
                coverIcon.enabled = false;
                coverIconAlpha.enabled = false;
                coverBadIcon.enabled = false;
            }

            // turn on defend icon
            if (myManager.GoalUnitOrder() == UnitOrderTypes.Defend) {
                defendIcon.enabled = true;
            } else {
                defendIcon.enabled = false;
            }

            // we really want to find out when we are healing
            if (!healing) {
                if (myManager.CurrentUnitActionState() == UnitActionStates.MoveToHeal || myManager.CurrentUnitActionState() == UnitActionStates.Heal) {
                    // need to grab the component to find current cooldown time
                    if (myUseHealing == null) {
                        myUseHealing = myManager.CurrentItem().GetComponent<UseHealing>();
                    }

                    healing = true;
                }
            }

            // if we are healing, then lets animate the progress bar slider while healing
            // once we are done with healing, we can turn off the heal bar
            if (healing) {
                if (myManager.CurrentUnitActionState() == UnitActionStates.Heal || myManager.CurrentUnitActionState() == UnitActionStates.MoveToHeal) {
                    healProgressBar.sliderValue = myUseHealing.healTimer / myUseHealing.coolDown;
                    // extend the slider here
                    foreach (UIWidget w in healProgressBarWidgets) {
                        w.enabled = true;
                    }
                } else {
                    healing = false;
                    healProgressBar.sliderValue = 0f;
                    // turn this off here
                    foreach (UIWidget w in healProgressBarWidgets) {
                        w.enabled = false;
                    }
                }
            }

            // show cloak progress bar
            if (myManager.CurrentUnitActionState() == UnitActionStates.Cloaked && !showingCloak) {
                // need to grab the component to find current cooldown time
                if (myUseCloak == null) {
                    myUseCloak = myManager.CurrentItem().GetComponent<UseCloak>();
                }

                showingCloak = true;
                cloakProgressBar.sliderValue = myUseCloak.cloakTimer / myUseCloak.cloakTimerLimit;
            }
            if (showingCloak) {
                cloakProgressBar.sliderValue = myUseCloak.cloakTimer / myUseCloak.cloakTimerLimit;
                if (cloakProgressBar.sliderValue > 0f) {
                    // extend the slider here
                    foreach (UIWidget w in cloakProgressBarWidgets) {
                        w.enabled = true;
                    }
                } else {
                    // turn this off here
                    foreach (UIWidget w in cloakProgressBarWidgets) {
                        w.enabled = false;
                    }
                    showingCloak = false;
                }
            }

            // stunned
            if (myManager.CurrentUnitOrder() == UnitOrderTypes.Stunned) {
                defendIcon.enabled = false;
                healIcon.enabled = false;
                stunnedIcon.enabled = true;
            } else {
                if (stunnedIcon.enabled == true) {
                    stunnedIcon.enabled = false;
                }
            }

            // grab the transform from the camera
            mPos = mUICam.ViewportToWorldPoint(mPos);
            mPos.z = 0f;
            thisTransform.position = mPos;

            // update the slider
            float healthbarPercent = (float)targetUnitStats.HitPoints/(float)targetUnitStats.MaxHitPoints;

            healthBarSlider.sliderValue = healthbarPercent;

            // update passenger count
            if (targetUnitStats.unitOwner != UnitOwnerTypes.AI) {
                if (targetUnitStats.unitType == UnitTypes.VehicleTank ||
                    targetUnitStats.unitType == UnitTypes.VehicleWheeled ||
                    targetUnitStats.unitType == UnitTypes.VehicleMech) {
                    vehicleStatsUnitQuantityLabel.text = myCaryingCapacity.NumberOfPassengers().ToString();
                }
            }

            // kill it when the slider is empty
            if (healthbarPercent <= 0f) {
                // this gets killed if player or AI and not skirmish mode, or if player and not HQ
                // if AI and in skirmish mode, must still have health bar, but all other elements must go
                if ((targetUnitStats.unitOwner == UnitOwnerTypes.AI && !LevelManager.currentMissionIsSkirmish) ||
                   (targetUnitStats.unitOwner == UnitOwnerTypes.Player && targetUnitStats.unitType != UnitTypes.Headquarters)) {

                    Destroy(gameObject);
                } else if (targetUnitStats.unitOwner == UnitOwnerTypes.AI && LevelManager.currentMissionIsSkirmish) {
                    // turn off everything except health bar
                    UIWidget[] widgets = gameObject.GetComponentsInChildren<UIWidget>();
                    
                    foreach (UIWidget w in widgets) {
                        w.enabled = System.Array.IndexOf(healthBarWidgets, w) >= 0;
                    }
                }
            }

            // player dead? = red, player alive = green
            // AI dead? = red, AI alive = white
            if (unitNameLabel.enabled) {
                if (unitNameLabel.color == Color.red && healthbarPercent > 0f) {
                    if (targetUnitStats.unitOwner == UnitOwnerTypes.Player) {
                        unitNameLabel.color = Color.green;
                    } else {
                        unitNameLabel.color = Color.white;
                    }
                } else if (healthbarPercent <= 0f) {
                    unitNameLabel.color = Color.red;
                }
                
                // make name label appear when selected
                if (healthbarPercent > 0f && myManager.unitSelected) {
                    unitNameLabelAlpha.enabled = true;
                } else if (!myManager.unitSelected) {
                    unitNameLabel.alpha = 1f;
                    unitNameLabelAlpha.enabled = false;
                }
            }
        }
	}
}
