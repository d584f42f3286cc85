/*
 * Callback signature that receives a sender and the arguments of a write result.
 */
namespace IXRIRIO.TV4Interfaces
{
    public delegate void WriteResultEventHandler(object a_sender, IWriteItemEventArg a_args);
}
