// Stand-in for DG.Tweening and ArabicSupport: the scripts only name these namespaces in `using` lines, so each is empty but for a placeholder.
namespace DG.Tweening
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace ArabicSupport
{
    internal static class NamespacePlaceholder
    {
    }
}
