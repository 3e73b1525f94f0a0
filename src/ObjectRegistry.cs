/*
 * Static, program-wide lists of live objects grouped by kind. Cleanup empties all nine lists but
 * keeps the same list instances, so references to them held elsewhere stay valid. Nothing in this
 * class adds entries.
 */
using System.Collections.Generic;

public static class ObjectRegistry {
	/// <summary>
	/// Critters appear in three lists: all of them, friendly ones and enemy ones.
	/// </summary>
	public static List<WalkyDude> allCritters = new List<WalkyDude>();
	public static List<WalkyDude> friendlyCritters = new List<WalkyDude>();
	public static List<WalkyDude> enemyCritters = new List<WalkyDude>();
	public static List<Rope> ropes = new List<Rope>();
	public static List<Wobbler> wobblers = new List<Wobbler>();
	public static List<BeamTurret> lasers = new List<BeamTurret>();
	public static List<LandingBeacon> landingBeacons = new List<LandingBeacon>();
	public static List<PowerWirelessConnection> wirelessPowerNodes = new List<PowerWirelessConnection>();
	public static List<Bullet> bullets = new List<Bullet>();

	public static void Cleanup() {
		allCritters.Clear();
		friendlyCritters.Clear();
		enemyCritters.Clear();
		ropes.Clear();
		wobblers.Clear();
		lasers.Clear();
		landingBeacons.Clear();
		wirelessPowerNodes.Clear();
		bullets.Clear();
	}
}
