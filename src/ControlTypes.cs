/*
 * Control scheme; stored as an int in PlayerPrefs "controls".
 */
public enum ControlTypes {
	Touchscreen,
	KeyboardMouse
}
