namespace IXRIRIO.Net { internal static class CNamespaceMarker { } }
