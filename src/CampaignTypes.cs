/*
 * Campaigns, indexing PlayerStats.campaignsUnlocked and completedCampaigns.
 */
public enum CampaignTypes {
	Lyrius = 0
}
