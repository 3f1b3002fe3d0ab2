// Stand-in for the Unity namespaces that the scripts import but use nothing from; a type keeps each namespace in the assembly.
namespace UnityEngine.UI { internal static class Unused { } }
namespace UnityEngine.Events { internal static class Unused { } }
namespace UnityEngine.EventSystems { internal static class Unused { } }
