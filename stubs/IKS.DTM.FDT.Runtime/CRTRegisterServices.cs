using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Reflection;

namespace IKS.DTM.FDT.Runtime
{
    public static class CRTRegisterServices
    {
        public static void Register(Type a_type, CRTRegisterServices.RTCommProtocolId a_protocolId) { throw new System.NotImplementedException(); }
        public static void Unregister(Type a_type) { throw new System.NotImplementedException(); }
        public enum RTCommProtocolId
        {
            cPRBusDTM = 0,
        }
    }
}
