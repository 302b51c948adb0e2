/*
 * What PlatformActiveControl does to its object on the listed platforms.
 */
public enum PlatformActions {
	destroy,
	disable,
	enable
}
