/*
 * Version table contract that exposes only the current version number.
 */
namespace IXRIRIO.CoreObjects
{
    public interface IBaseVersionTable
    {
        int currentVersionNr { get; }
    }
}
