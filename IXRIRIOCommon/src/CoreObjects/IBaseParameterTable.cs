/*
 * Exposes a table's parameters as a list of IBaseParameter items.
 */
using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
    public interface IBaseParameterTable
    {
        IList<IBaseParameter> parameters { get; }
    }
}
