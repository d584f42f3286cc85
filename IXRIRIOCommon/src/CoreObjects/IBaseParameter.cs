/*
 * Parameter contract: a read-only Value plus a getProcessed method returning a string.
 */
namespace IXRIRIO.CoreObjects
{
    public interface IBaseParameter
    {
        string Value { get; }
        string getProcessed();
    }
}
