/*
 * Tree item whose value can be read and set as string, integer or double, with a name, default
 * value, icon index and flags.
 */
namespace IXRIRIO.CoreObjects
{
    public interface ITreeItem
    {
        string Value { get; set; }
        string name { get; }
        int intValue { get; set; }
        double doubleValue { get; set; }
        string defaultValue { get; }
        int iconIndex { get; }
        TTreeItemFlags treeItemFlags { get; set; }
    }
}
