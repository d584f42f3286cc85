/*
 * Exposes a device DTM to COM: the base is built from a new context and this assembly's folder,
 * Create runs next, and a Profibus data model wraps the runtime context.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

using IKS.DTM.FDT.Runtime;
using IKS.DTM.FDT.CommBase;
using IKS.DTM.FDT.DtmPb;
using IKS.DTM.DeviceDTM.Business;
using IKS.DTM.DeviceDTM.Presentation;

namespace IXRIRIO.CDTM3730_4
{

    [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("070534FA-E4C2-4380-A159-ABD8F570C1C2"), ProgId("DTM37304.CDTM37304")]
    public class CDTM3730_4 : CDeviceDtm, _CDTM3730_4
    {
        /// <summary>
        /// A static helper supplies the path because instance members can't run before the base
        /// constructor.
        /// </summary>
        public CDTM3730_4() : base(new CDtmContext(), getInstallationPath())
        {
            Create();
        }

        private static string getInstallationPath()
        {
            Uri urlPath = new Uri(MethodBase.GetCurrentMethod().DeclaringType.Assembly.CodeBase);
            return Path.GetDirectoryName(urlPath.LocalPath);
        }

        protected override CDtmDataModel CreateDataModel(CRTContext aRtContext)
        {
            return new CProfibusDtmDataModel(aRtContext);
        }

        [ComRegisterFunction()]
        public static void RegisterFunction(Type t)
        {
            CRTRegisterServices.Register(t, CRTRegisterServices.RTCommProtocolId.cPRBusDTM);
        }

        [ComUnregisterFunction()]
        public static void UnregisterFunction(Type t)
        {
            CRTRegisterServices.Unregister(t);
        }
    }
}
