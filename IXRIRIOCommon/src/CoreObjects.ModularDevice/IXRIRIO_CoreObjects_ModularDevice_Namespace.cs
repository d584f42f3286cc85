namespace IXRIRIO.CoreObjects.ModularDevice { internal static class CNamespaceMarker { } }
