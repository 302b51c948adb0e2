/*
 * Explosions that ParticleManager spawns and SplashDamage applies.
 */
public enum ExplosionTypes {
	VehicleExplosion,
	MechExplosion,
	FragGrenadeExplosion,
	TurretExplosion,
	FlashExplosion,
	SmokeExplosion,
	ImpactCollision,
	EMPExplosion,
	CapitalShipExplosion
}
