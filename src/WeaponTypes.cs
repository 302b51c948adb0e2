/*
 * Kinds of weapon. ParticleManager's muzzleFlashes, tracerFire and impactEffects are indexed by the
 * integer value, so their elements follow this order.
 */
public enum WeaponTypes {
	None,
	Rifle,
	SniperRifle,
	Shotgun,
	MachineGun,
	HeavyMachineGun,
	Launcher,
	GrenadeLauncher,
	Melee,
	MeleeRip
}
