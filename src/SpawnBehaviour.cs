/// <summary>
/// Seven spawn timing rules numbered 0 to 6 by declaration order; inserting a member renumbers
/// those after it.
/// </summary>
public enum SpawnBehaviour
{
  AfterFullDelay,
  AfterHalfDelay,
  TogetherWithLast,
  WhenOneEnemyLeft,
  WhenNoEnemiesLeft,
  AfterDoubleDelay,
  Simultaneous,
}
