/*
 * State of a press-and-hold on a unit (UnitControlManager).
 */
public enum DragHoldState {
	None,
	Waiting,
	Holding,
	Cancelled
}
