/*
 * Kinds of loot: items refilled for the squad, support calls, bio-humans.
 */
public enum LootTypes {
	Item,
	Support,
	BioHuman
}
