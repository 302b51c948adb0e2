/*
 * What the main menu selection panel is asking.
 */
public enum SelectionPanelModeTypes {
	ResetGame,
	OverwriteLocalSave,
	LoginCloudSave
}
