/*
 * Faction of a unit.
 */
public enum UnitFactionTypes {
	Marine
}
