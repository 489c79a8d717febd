/// <summary>
/// Two play modes; Coop has value 0 and is the default.
/// </summary>
public enum GameMode
{
  Coop,
  Versus,
}
