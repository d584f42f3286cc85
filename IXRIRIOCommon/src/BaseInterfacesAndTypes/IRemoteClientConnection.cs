/*
 * Extends IClientConnection with a link to a server: calls to connect and disconnect, and byte
 * rates in each direction.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.BaseInterfacesAndTypes
{
    public interface IRemoteClientConnection : IClientConnection
    {
        int bytesPerSecondFromServer { get; }
        int bytesPerSecondToServer { get; }
        void connectToServer(object[] a_args);
        void disconnectFromServer();
    }
}
