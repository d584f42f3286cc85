/*
 * Signature of the protocolChanged event, which carries the new device manager.
 */
namespace IXRIRIO.FLoad2Logic
{
    public delegate void ProtocolChangedEventHandler( object a_sender, CProtocolChangedEventArgs a_protocolChangedEventArgs );
}
