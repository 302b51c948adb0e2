/*
 * Kinds of character training course.
 */
public enum CTCTypes {
	Weapon
}
