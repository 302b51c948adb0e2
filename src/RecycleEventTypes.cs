/*
 * When a RecycleObject returns its object to the recycler.
 */
public enum RecycleEventTypes {
	Awake,
	Start,
	OnEnable,
	OnDisable,
	Timer
}
