// Stand-in for the Unity engine: namespaces the game names in `using` without using a member.
namespace UnityEngine.iOS { internal class IosPlaceholder { } }
namespace UnityEngine.UI.Extensions { internal class ExtensionsPlaceholder { } }
