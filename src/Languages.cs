/*
 * Languages; a name is the name of its language table.
 */
public enum Languages {
	englishUS
}
