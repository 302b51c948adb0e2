/*
 * Kinds of item.
 */
public enum ItemTypes {
	Grenade,
	Medical,
	Repair,
	Armor,
	BioHuman
}
