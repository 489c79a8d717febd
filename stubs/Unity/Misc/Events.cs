// Stand-in for Unity (UnityEngine.Events): src only has an unused `using UnityEngine.Events;`, so the namespace just has
// to exist in the assembly, which needs one type in it.
namespace UnityEngine.Events
{
    internal static class NamespaceAnchor
    {
    }
}
