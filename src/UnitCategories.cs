/*
 * Categories of the unit database; the names are localisation keys and a database line gives its
 * category as this number.
 */
public enum UnitCategories {
	Aircrafts = 0
}
