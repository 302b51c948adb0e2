/*
 * What a MissionInteractEvent asks the player to do.
 */
public enum MissionInteractTypes {
	DisarmExplosive
}
