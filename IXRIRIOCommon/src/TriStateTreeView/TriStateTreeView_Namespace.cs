namespace TriStateTreeView { internal static class CNamespaceMarker { } }
