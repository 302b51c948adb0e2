/*
 * Page shown by the end-of-mission panel.
 */
public enum EndMissionPanelMode {
	ShowingObjectives,
	ShowingLevelUpStats
}
