/*
 * Where a weapon is held; Infantry_MecanimController maps Rifle..None to WeaponMount 1-8 in this
 * order.
 */
public enum WeaponMountTypes {
	Rifle,
	Rifle2,
	Launcher,
	Launcher2,
	HeavyGun,
	Pistol,
	Melee,
	None,
	VehicleTurret
}
