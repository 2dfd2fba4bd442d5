// Stand-in for the Unity namespaces that src imports but takes nothing from (UnityEngine.Serialization, UnityEngineInternal).
namespace UnityEngine.Serialization
{
    internal static class NamespaceMarker { }
}

namespace UnityEngineInternal
{
    internal static class NamespaceMarker { }
}
