// Stand-in for JsonFx.Json: the game only names the namespace in `using JsonFx.Json;`, no member is called.
namespace JsonFx.Json { internal static class JsonFxPlaceholder {} }
