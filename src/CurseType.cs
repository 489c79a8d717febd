/// <summary>
/// Four curse kinds numbered 0 to 3; the default value is DisableMovement.
/// </summary>
public enum CurseType
{
  DisableMovement,
  InvertMovement,
  AutoFire,
  Invincible,
}
