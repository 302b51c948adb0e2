/*
 * Character training courses (abilities); the names are sprite names and localisation keys.
 */
public enum CTCModels {
	None,
	ctcVehicleRepair,
	ctcEnergyLance,
	ctcCloaking,
	ctcMech,
	ctcGroundVehicle,
	ctcMedic,
	ctcSniper,
	ctcSupport,
	ctcLauncher,
	ctcMachineGun,
	ctcDeployTurret
}
