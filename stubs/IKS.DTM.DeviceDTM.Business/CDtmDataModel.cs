using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Reflection;
using IKS.DTM.FDT.Runtime;

namespace IKS.DTM.DeviceDTM.Business
{
    public class CDtmDataModel { }
}
