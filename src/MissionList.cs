/*
 * Missions that are unlocked by purchase. campaignLyrius and skirmish01 are 1-based mission numbers
 * (MissionController.missionSelected: missions 1-3 are free, 17 is the skirmish, the rest need the
 * campaign); campaignTrials is the 0-based index of the first campaign mission after the free trial.
 */
public enum MissionList {
	campaignTrials = 3,
	campaignLyrius = 4,
	skirmish01 = 17
}
