/*
 * Exposes a GUI control class to COM, taking its behaviour from CDtmActiveXInterface and adding
 * only registration hooks.
 */
using System;
using System.Runtime.InteropServices;

using IKS.DTM.FDT.Runtime;
using IKS.DTM.FDT.CommBase;
using IKS.DTM.FDT.DtmPb;

using IKS.DTM.DeviceDTM.Presentation;


namespace IXRIRIO.CDTM3730_4
{
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), ProgId("DTM37304.CDtmGUIControl"), Guid("B7882B9D-A469-4eae-B93E-DF0680F94D8A")]
    public class CDtmGUIControl : CDtmActiveXInterface, _CDtmGUIControl 
    {
        // required registration and unregistration function
        [ComRegisterFunction()]
        public static void RegisterFunction(Type t)
        {
        // Registers the control under the same cPRBusDTM protocol id as the device DTM class.
        CRTRegisterServices.Register(t, CRTRegisterServices.RTCommProtocolId.cPRBusDTM);
        }

        [ComUnregisterFunction()]
        public static void UnregisterFunction(Type t)
        {
        // Runs on COM unregistration, passing only the type.
        CRTRegisterServices.Unregister(t);
        }
    }
}
