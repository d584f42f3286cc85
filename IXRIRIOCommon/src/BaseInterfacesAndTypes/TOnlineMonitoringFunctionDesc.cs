/*
 * Empty value type that IClientConnection's monitor-function calls pass around.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.BaseInterfacesAndTypes
{
    public struct TOnlineMonitoringFunctionDesc { }
}
