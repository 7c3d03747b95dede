public enum ParticleSystemType
{
  /// <summary>
  /// Values follow declaration order from 0, so inserting one renumbers those after it.
  /// </summary>
  ShipBackBooster,
  ShipFrontBooster,
  ShipSideBoosterLeft,
  ShipSideBoosterRight,
  HabitablePlanet
}
