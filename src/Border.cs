/// <summary>
/// Four compass directions listed clockwise from North, with values 0 to 3.
/// </summary>
public enum Border
{
  North,
  East,
  South,
  West,
}
