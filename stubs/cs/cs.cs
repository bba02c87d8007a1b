// Stand-in for the `cs` library: src only has `using cs;` and uses nothing from it.
// A namespace with no types does not exist in a compiled assembly, so it holds one empty,
// internal marker type to make `using cs;` resolve.
namespace cs
{
    internal static class NamespaceMarker
    {
    }
}
