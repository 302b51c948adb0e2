/*
 * Platforms PlatformActiveControl can act on.
 */
public enum PlatformTypes {
	AndroidPhone,
	AndroidTablet
}
