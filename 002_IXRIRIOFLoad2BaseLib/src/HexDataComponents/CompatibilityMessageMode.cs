namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
  /// <summary>
  /// Contains the possible message modes which should be indicated using the
  /// <see cref="CCompatibilityChecker.compatibilityMessageEvent"/>
  /// </summary>
  public enum CompatibilityMessageMode
  {
    /// <summary>
    /// ERROR is the first member and so the default value of an unset field of this type.
    /// </summary>
    ERROR,
    INFO,
    WARNING
  }
}
