// Namespaces that the game imports but takes no types from (SimpleJSON, UnityEngine.UI).
namespace SimpleJSON { internal static class Namespace { } }
namespace UnityEngine.UI { internal static class Namespace { } }
