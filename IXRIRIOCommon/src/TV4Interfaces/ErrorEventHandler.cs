/*
 * Delegate for error events, with the event data passed as IErrorEventArg.
 */
namespace IXRIRIO.TV4Interfaces
{
    public delegate void ErrorEventHandler(object a_sender, IErrorEventArg a_args);
}
