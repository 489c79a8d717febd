// Stand-in for Unity (ScriptableObject): only a base class here (InputActionAsset derives from it).
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
