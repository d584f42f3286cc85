/*
 * SDC table contract that exposes only a read-only library string.
 */
namespace IXRIRIO.CoreObjects
{
    public interface IBaseSdcTable
    {
        string library { get; }
    }
}
