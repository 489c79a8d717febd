/// <summary>
/// Ten spawn placement choices numbered 0 to 9 by declaration order; Random is the default.
/// </summary>
public enum SpawnPos
{
  Random,
  Centre,
  Ring,
  Edge,
  NearPlayer,
  OppositeFromLast,
  PileInCentre,
  OutsideOfArena,
  Perpendicular,
  OutsideOfArenaFar,
}
