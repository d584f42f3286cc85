namespace IXRIRIO.FLoad2SspLib.Properties
{
  //! Keeps the namespace that the command files import
  internal static class CNamespaceMarker
  {
  }
}
