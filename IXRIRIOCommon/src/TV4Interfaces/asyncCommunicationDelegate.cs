/*
 * Callback that reports how an asynchronous communication ended, through four flags and a tag.
 */
namespace IXRIRIO.TV4Interfaces
{
    public delegate void asyncCommunicationDelegate(bool a_bSuccessful, bool a_bVersionConverted, bool a_bAbortedByUser, bool a_bAbortedByOtherCommand, object a_tag);
}
