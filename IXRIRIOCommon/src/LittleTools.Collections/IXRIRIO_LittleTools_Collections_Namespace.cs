namespace IXRIRIO.LittleTools.Collections { internal static class CNamespaceMarker { } }
