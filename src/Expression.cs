/// <summary>
/// Ten expressions with explicit values 0 to 9, so reordering members keeps their numbers.
/// </summary>
public enum Expression
{
  Neutral = 0,
  Smiling = 1,
  Grinning = 2,
  Shocked = 3,
  WhenKOed = 4,
  Screech = 5,
  Frustrated = 6,
  GorillaCharge = 7,
  GorillaAirborne = 8,
  GorillaCrash = 9,
}
