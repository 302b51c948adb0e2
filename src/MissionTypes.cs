/*
 * Kinds of mission.
 */
public enum MissionTypes {
	Infantry,
	SpaceShip
}
