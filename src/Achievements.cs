/*
 * Achievements, indexing StatsManager's achievement arrays (medical20, kill20, kill50, kill75,
 * sniper20, dockstarguard, melee20, missionscompleted8, fighters30, airstrikes6, vehicles10,
 * lyriuscampaign, repair20, revive20).
 */
public enum Achievements {
	AWARD_FOR_GALLANTRY,
	COMBAT_SHIELD,
	COMMANDERS_SHIELD,
	PLANETARY_SHIELD,
	EYE_OF_ANDROMEDA,
	ORDER_OF_THE_UNIVERSE,
	ORDER_OF_THE_WRAITH,
	STAR_OF_MERIT,
	SPACE_WARFARE,
	AERIAL_WARFARE,
	GROUND_WARFARE,
	LYRIUS_CAMPAIGN,
	ENGINEERING_CORPS,
	LIFE_SAVING_AWARD
}
