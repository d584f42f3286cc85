/*
 * Event data of ErrorEventHandler, carrying the error as a string.
 */
namespace IXRIRIO.TV4Interfaces
{
    public interface IErrorEventArg
    {
        string error { get; }
    }
}
