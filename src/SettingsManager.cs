/*
 * Settings names used by the options menu.
 */
public class SettingsManager {
	// QualitySettings levels: the Beautiful quality button selects the BestLooking level.
	public enum QualityLevel {
		Beautiful = 4,
		BestLooking = 5
	}
}
