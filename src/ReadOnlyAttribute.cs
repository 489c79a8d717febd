using UnityEngine;

/// <summary>
/// Shows a serialized field greyed out in the inspector; it has no effect at runtime.
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{
}
