using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Reflection;
using IKS.DTM.FDT.Runtime;

namespace IKS.DTM.DeviceDTM.Business
{
    public abstract class CDeviceDtm
    {
        protected CDeviceDtm(CDtmContext a_context, string a_strInstallationPath) { }
        protected void Create() { throw new System.NotImplementedException(); }
        protected abstract CDtmDataModel CreateDataModel(CRTContext a_rtContext);
    }
}
