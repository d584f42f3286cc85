/*
 * Declares the handler signature for events raised when a device function finishes.
 */
namespace IXRIRIO.FLoad2SeggerLib.DeviceFunctions
{
    public delegate void DeviceFunctionFinishedEventHandler(object a_sender, CDeviceFunctionFinishedEventArgs a_deviceFunctionFinishedEventArgs);
}
