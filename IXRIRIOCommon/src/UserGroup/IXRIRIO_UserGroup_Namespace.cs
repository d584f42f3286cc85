namespace IXRIRIO.UserGroup { internal static class CNamespaceMarker { } }
