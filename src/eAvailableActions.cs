/*
 * Actions an object offers the player, as bit flags (crActions, ActionsHUD).
 */
[System.Flags]
public enum eAvailableActions {
	Investigate = 1,
	Interact = 2,
	SpeakTo = 4,
	Collect = 8
}
