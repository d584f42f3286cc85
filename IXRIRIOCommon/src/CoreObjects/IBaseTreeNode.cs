/*
 * Empty marker interface for the nodes that IBaseTreeTable lists.
 */
namespace IXRIRIO.CoreObjects
{
    public interface IBaseTreeNode { }
}
