/*
 * Exposes a list of SDC protocol tables and a settable protocol index.
 */
using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
    public interface IBaseMainTable
    {
        IList<IBaseSdcTable> sdcProtcolTables { get; }
        int sdcCurrentProtocolIndex { get; set; }
    }
}
