/*
 * What the HUD selection dialog is asking.
 */
public enum SelectionDialogPanelMode {
	Normal,
	ReviveWithCEP,
	BuyResupply
}
