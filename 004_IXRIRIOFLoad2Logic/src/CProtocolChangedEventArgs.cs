/*
 * Event data for protocolChanged, carrying the device manager created for the new protocol so that
 * subscribers can attach to it.
 */
using IXRIRIO.FLoad2BaseLib;
using System;

namespace IXRIRIO.FLoad2Logic
{
    public class CProtocolChangedEventArgs : EventArgs
    {
        public IBaseDeviceManager deviceManager
        {
            get;
            private set;
        }

        public CProtocolChangedEventArgs( IBaseDeviceManager a_deviceManager )
        {
            deviceManager = a_deviceManager;
        }
    }
}
