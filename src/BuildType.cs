/// <summary>
/// Four build kinds; Full has value 0, so default(BuildType) is Full.
/// </summary>
public enum BuildType
{
  Full,
  Demo,
  Live,
  Test,
}
