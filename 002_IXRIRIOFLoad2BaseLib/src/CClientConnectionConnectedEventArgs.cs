/*
 * Event data for the Connected event, carrying the client connection that has just connected so
 * handlers can use it directly.
 */
using System;

using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.FLoad2BaseLib
{
  public class CClientConnectionConnectedEventArgs : EventArgs
  {
    #region //---   Construction   -------------------------

    public CClientConnectionConnectedEventArgs(IClientConnection a_clientConnection)
    {
      this.clientConnection = a_clientConnection;
    }

    #endregion //---   Construction   -------------------------



    #region //---   Properties   ---------------------------

    public IClientConnection clientConnection { get; private set; }

    #endregion //---   Properties   ---------------------------
  }
}
