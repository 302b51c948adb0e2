/*
 * Firing rate of a weapon.
 */
public enum WeaponFiringRateCategories {
	SingleShot,
	SemiAutomatic,
	Automatic,
	Melee
}
