/*
 * Two-finger gesture in progress (UnitControlManager).
 */
public enum InputGestureTypes {
	None,
	Rotate,
	Pinch
}
