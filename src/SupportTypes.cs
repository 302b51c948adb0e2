/*
 * Support calls, in the order of LevelManager.supportTypeQuantities; UseSupport offers each by name
 * and calls the method of that name.
 */
public enum SupportTypes {
	LightAirstrike,
	HeavyAirstrike,
	BloodhoundSupportDrop
}
