/*
 * Handler signature for events that pass a CIsItemOverrideEventArgs result holder.
 */
namespace IXRIRIO.CoreObjects
{
    public delegate void IsItemOverrideEventHandler(object a_sender, CIsItemOverrideEventArgs a_args);
}
