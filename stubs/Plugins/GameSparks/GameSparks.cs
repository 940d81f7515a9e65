// Stands in for the GameSparks SDK: src only imports these namespaces, so each holds one empty type.
namespace GameSparks.Core
{
    internal static class Namespace { }
}

namespace GameSparks.Api.Responses
{
    internal static class Namespace { }
}
