// Stand-in for the UnityEngine.Scripting.APIUpdating namespace (Unity engine): src only imports it; a namespace exists in another assembly only through a type, so it holds an internal marker.
namespace UnityEngine.Scripting.APIUpdating { internal static class NamespaceMarker { } }
