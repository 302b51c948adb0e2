/*
 * Leaderboards, indexing StatsManager's leaderboard id arrays.
 */
public enum Leaderboards {
	CampaignScore = 0,
	SkirmishScore = 1
}
