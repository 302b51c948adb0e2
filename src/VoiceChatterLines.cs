/*
 * Voice lines; a value is the index of its clip in Resources "VoiceFX/<n>" (29 clips, 0-28).
 * The numbers Globals puts in the random pools (0, 2, 4-6, 8, 11, 13-17, 23-25, 28) are lines
 * played only by number; the named lines take the other 13 indexes, in name order like the clips.
 */
public enum VoiceChatterLines {
	AirstrikeIncoming = 1,
	CloakEngaged = 3,
	EnteringVehicle = 7,
	FireInTheHole = 9,
	GoingQuiet = 10,
	MedicOnTheWay = 12,
	Reloading = 18,
	RepairsOnTheWay = 19,
	Reviving = 20,
	StandingBy = 21,
	TakingCover = 22,
	TakingFireHere = 26,
	TurretDeployed = 27
}
