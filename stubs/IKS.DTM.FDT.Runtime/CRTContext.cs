using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Reflection;

namespace IKS.DTM.FDT.Runtime
{
    public class CRTContext { }
}
