/*
 * Tree node extended with an item type, read and write flags, and a readability override event.
 */
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TV4Interfaces
{
    public interface ITV4TreeNode : IXRIRIO.CoreObjects.IBaseTreeNode
    {
        TTreeItemTypes treeItemType { get; }
        bool isItemWriteable { get; }
        bool isItemReadable { get; }
        event IsItemOverrideEventHandler isItemReadableOverrideEvent;
    }
}
