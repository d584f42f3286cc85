namespace SIT { internal static class CNamespaceMarker { } }
