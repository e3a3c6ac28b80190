// Stand-in for RMUtility (outside library, not available here). Files in the build import these
// namespaces of the library without using any member of them; each holds only this marker so the
// using lines compile.
namespace RMUtility.Collections.Serialization
{
    internal static class NamespaceMarker
    {
    }
}

namespace RMUtility.LINQ
{
    internal static class NamespaceMarker
    {
    }
}

namespace RMUtility.TypeConversion
{
    internal static class NamespaceMarker
    {
    }
}

namespace RMUtility.Xpression
{
    internal static class NamespaceMarker
    {
    }
}
