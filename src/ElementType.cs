/*
 * Declares two enumerations that classify map objects. ElementType gives each specific object kind
 * its own value, numbered without gaps from 0 to 75 and grouped by category, and ElementClass
 * names the broad categories. The bracketed number in each group comment equals that category's
 * ElementClass value, so Characters [1] matches Character = 1 and Weapons [6] matches Weapon = 6;
 * Scenery = 3 has no group here.
 */
namespace Cartographer
{
	/// <summary>
	/// Identifies the type of an object
	/// </summary>
	public enum ElementType
	{
		/// <summary>
		/// A default-initialized ElementType field holds zero and so reads as Unknown.
		/// </summary>
		Unknown = 0,

		// Characters [1]
		Crewman = 1, CyborgMC = 2, CyborgMP = 3, CyborgUnarmed = 4,
		Elite = 5, Engineer = 6, Grunt = 7, Hunter = 8,
		Jackal = 9, Marine = 10, MarinePilot = 11, MarineSniper = 12,
		MarineWounded = 13,

		// Equipment [4]
		ActiveCamouflage = 14, AssaultRifleAmmo = 15, DoubleSpeed = 16, FragmentationGrenade = 17,
		FullSpectrumVision = 18, HealthPack = 19, NeedelerAmmo = 20, Overshield = 21,
		PistolAmmo = 22, RocketLauncherAmmo = 23, ShotgunAmmo = 24, PlasmaGrenade = 25,

		// Projectiles [2]
		Ball = 26, Flag = 27, FallingBox = 28, AssaultRiffleRound = 29,
		AssaultRiffleShell = 30, BansheeBolt = 31, BansheeFuelRod = 32, Flame = 33,
		FuelRod = 34, GhostBolt = 35, HorseshoeOfDeathBolt = 36, Needle = 37,
		PlasmaGrenadeCooked = 38, FragmentationGrenadeCooked = 39, PistolRound = 40, PlasmaPistolBolt = 41,
		PlasmaRifleRound = 42, PlasmaRifleChargedRound = 43, Rocket = 44, ScorpionRound = 45,
		ScorpionShell = 46, ShotgunPellet = 47, SniperRound = 48, WarthogChaingunRound = 49,

		// Vehicles [5]
		Banshee = 50, Ghost = 51, HorseshoeOfDeath = 52, LifePod = 53, 
		LifePodEntry = 54, Pelican = 55, Scorpion = 56, Warthog = 57,

		// Weapons [6]
		AssaultRifle = 58, BansheeGun = 59, EnergySword = 60, FlameThrower = 61,
		FuelRodGun = 62, GhostGun = 63, GravityRifle = 64, HorseshoeOfDeathGun = 65,
		Needler = 66, Pistol = 67, PlasmaPistol = 68, PlasmaRifle = 69,
		RocketLauncher = 70, ScorpionCannon = 71, ShadeTurret = 72, Shotgun = 73,
		SniperRifle = 74, WarthogGun = 75
	}

	/// <summary>
	/// Identifies the class of an object
	/// </summary>
	public enum ElementClass
	{
		// Categories
		Misc = 0, Character = 1, Projectile = 2, Scenery = 3,
		/// <summary>
		/// Any change to these values must be matched in the bracketed tags of the ElementType
		/// groups.
		/// </summary>
		Equipment = 4, Vehicle = 5, Weapon = 6
	}
}
