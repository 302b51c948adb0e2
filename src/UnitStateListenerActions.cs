/*
 * What a UnitStateBroadcastListener does to its unit; Move is the default.
 */
public enum UnitStateListenerActions {
	Move,
	JoinPlayer,
	JoinAI,
	Awake
}
