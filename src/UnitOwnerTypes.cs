/*
 * Who controls a unit; None is an empty vehicle (CarryingCapacity), taken over by whoever boards
 * it.
 */
public enum UnitOwnerTypes {
	Player,
	AI,
	None
}
