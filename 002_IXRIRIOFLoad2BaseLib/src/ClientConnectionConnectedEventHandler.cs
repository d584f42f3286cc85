namespace IXRIRIO.FLoad2BaseLib
{
  /// <summary>
  /// Implements the event handler for changes of the client connections state (connect/disconnect)
  /// </summary>  
  public delegate void ClientConnectionConnectedEventHandler(object a_sender, CClientConnectionConnectedEventArgs a_clientConnectionConnectedEventArgs);
}
