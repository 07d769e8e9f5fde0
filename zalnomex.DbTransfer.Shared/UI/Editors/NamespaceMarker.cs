namespace zalnomex.DbTransfer.Shared.UI.Editors
{
    // The settings wizard imports this namespace but uses no type from it; a namespace exists
    // only through a type declared in it.
    internal static class NamespaceMarker
    {
    }
}
