namespace IXRIRIO.FLoad2SspLib.Properties { internal static class CNamespaceMarker { } }
