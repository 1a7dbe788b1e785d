// Stand-in for the Spine runtime and LitJson, which src only names in unused usings: just their namespaces.
namespace Spine.Unity { internal static class Unused { } }
namespace LitJson { internal static class Unused { } }
