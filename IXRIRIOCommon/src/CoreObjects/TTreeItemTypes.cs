/*
 * Tree item kinds; parameter has value 0, so it is the default.
 */
namespace IXRIRIO.CoreObjects
{
    public enum TTreeItemTypes
    {
        parameter = 0,
    }
}
