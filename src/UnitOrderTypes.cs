/*
 * Orders a unit can hold; the names double as HUD sprite names. None must stay 0 (AIHandler
 * compares the order with 0).
 */
public enum UnitOrderTypes {
	None = 0,
	Idle,
	IdleWorking,
	Default,
	Move,
	MoveAll,
	MoveToCover,
	Patrol,
	Stealth,
	StealthAll,
	Defend,
	Engage,
	AttackRanged,
	AttackMelee,
	AttackIncapacitate,
	AttackAll,
	FocusFire,
	UseItem,
	SwapWeapon,
	SwapMissiles,
	Shields,
	Resupply,
	Retreat,
	Revive,
	Stats,
	Mount,
	Dismount,
	Carried,
	Stunned,
	SwordAnim,
	Close,
	DEAD
}
