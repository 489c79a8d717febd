/// <summary>
/// Six states numbered 0 to 5 by declaration order; Inactive is the default value.
/// </summary>
public enum State
{
  Inactive,
  GettingReady,
  EmptyProfileSelected,
  Ready,
  CreatingNewProfile,
  ConfirmProfileDelete,
}
