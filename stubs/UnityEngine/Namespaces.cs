// Stands in for the namespaces the game only imports: UnityEngine.Networking and UnityEditor.
namespace UnityEngine.Networking
{
    internal static class NamespaceMarker { }
}

namespace UnityEditor
{
    internal static class NamespaceMarker { }
}
