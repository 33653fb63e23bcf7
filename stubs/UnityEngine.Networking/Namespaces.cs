// Stand-in for the UnityEngine.Networking, .Types and .Match namespaces (Unity UNet): src only imports them; a namespace exists in another assembly only through a type, so each holds an internal marker.
namespace UnityEngine.Networking { internal static class NamespaceMarker { } }
namespace UnityEngine.Networking.Types { internal static class NamespaceMarker { } }
namespace UnityEngine.Networking.Match { internal static class NamespaceMarker { } }
