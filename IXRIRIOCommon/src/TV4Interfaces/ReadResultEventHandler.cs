/*
 * Callback signature that receives a sender and the arguments of a read result.
 */
namespace IXRIRIO.TV4Interfaces
{
    public delegate void ReadResultEventHandler(object a_sender, IReadItemEventArg a_args);
}
