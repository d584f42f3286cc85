namespace IXRIRIO.IO { internal static class CNamespaceMarker { } }
