/*
 * Item models; the names are sprite names and "item"/"itemDesc" localisation keys.
 * TCTUIController.initData casts the ids 0-12, 14-17, 21, 23 and 24 to this enum and looks each up
 * in Globals.itemModels, so each of those ids is an item the Globals prefab holds; no line names
 * 14-17, 21, 23 and 24, so they stay numbers. Empty and Locked are slot states, not items.
 */
public enum ItemModels {
	FragGrenade = 0,
	FlashGrenade = 1,
	APGGrenade = 2,
	GrenadeLauncher = 3,
	Medicalkit = 4,
	CloakUnit = 5,
	ArmorCL1 = 6,
	ArmorCL2 = 7,
	ArmorCL3 = 8,
	ArmorCL4 = 9,
	Scope = 10,
	LaserMarker = 11,
	SilencerMK1 = 12,
	Empty = 25,
	Locked = 26
}
