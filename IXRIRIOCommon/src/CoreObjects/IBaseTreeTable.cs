/*
 * Exposes all tree nodes and a lookup of the tree nodes for one parameter.
 */
using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
    public interface IBaseTreeTable
    {
        IList<IBaseTreeNode> nodeList { get; }
        IList<IBaseTreeNode> getParameterTreeNodes(IBaseParameter a_parameter);
    }
}
