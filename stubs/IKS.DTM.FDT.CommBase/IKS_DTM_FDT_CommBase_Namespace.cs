namespace IKS.DTM.FDT.CommBase { internal static class CNamespaceMarker { } }
