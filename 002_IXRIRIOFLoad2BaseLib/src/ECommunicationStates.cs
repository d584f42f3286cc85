namespace IXRIRIO.FLoad2BaseLib
{
  /// <summary>
  /// Contains the possibly states for a communication
  /// </summary>
  public enum ECommunicationStates
  {
    Disconnected,
    Connected,
    Initializing,
    /// <summary>
    /// Disturbed is listed apart from Disconnected, so a faulty link can be told from one that was
    /// never open.
    /// </summary>
    Disturbed
  }
}
