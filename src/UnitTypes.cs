/*
 * Kinds of unit. ParticleManager.fireSmoke is indexed by the integer value, so its elements follow
 * this order.
 */
public enum UnitTypes {
	Infantry,
	Android,
	Turret,
	SetPiece,
	Missile,
	VehicleFighterShip,
	VehicleShip,
	VehicleMech,
	VehicleTank,
	VehicleWheeled,
	Headquarters,
	None
}
