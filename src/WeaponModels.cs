/*
 * Weapon models; the names are sprite names. Kept in name order, like the weapon tables in Globals.
 */
public enum WeaponModels {
	CL1_Lance,
	CL3_Lance,
	FG45_Rifle,
	GPMG_MachineGun,
	Hornet_Launcher,
	M310_Pistol,
	PL12_Sniper,
	RT41_Shotgun,
	Scat1_Pistol
}
