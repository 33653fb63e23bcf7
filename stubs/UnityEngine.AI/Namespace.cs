// Stand-in for the UnityEngine.AI namespace (Unity navigation): src only imports it; a namespace exists in another assembly only through a type, so it holds an internal marker.
namespace UnityEngine.AI { internal static class NamespaceMarker { } }
