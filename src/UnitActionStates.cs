/*
 * What a unit is doing to carry out its current order.
 */
public enum UnitActionStates {
	None,
	MoveToAttack,
	Aiming,
	Firing,
	Reloading,
	MoveToHeal,
	Heal,
	MoveToMount,
	RunForCover,
	Cloaked
}
