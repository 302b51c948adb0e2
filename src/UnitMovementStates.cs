/*
 * How a unit is moving; every mover writes Stopped when it halts.
 */
public enum UnitMovementStates {
	Stopped,
	Moving,
	MovingSlow,
	MovingStealth,
	Turning
}
