/*
 * What a LevelBroadcastListener does when its message arrives.
 */
public enum LevelEventTypes {
	MissionFailed,
	ActivateObjective,
	RemoveListener
}
