/*
 * Kinds of state an EventStateBroadcaster reports.
 */
public enum EventStateTypes {
	Timer,
	Occupy
}
