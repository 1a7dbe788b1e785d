// Stand-in for namespaces that src only names in unused usings (the Spine runtime, LitJson, and the engine's
// UnityEngine.Serialization and UnityEngine.Assertions): just the namespaces.
namespace Spine.Unity { internal static class Unused { } }
namespace LitJson { internal static class Unused { } }
namespace UnityEngine.Serialization { internal static class Unused { } }
namespace UnityEngine.Assertions { internal static class Unused { } }
