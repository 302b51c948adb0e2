/*
 * What a MissionUnitAction does to its units.
 */
public enum MissionActionTypes {
	Move,
	JoinPlayer,
	JoinAI,
	AwakeUnit,
	Attack,
	RevealUnit,
	Deactivate
}
