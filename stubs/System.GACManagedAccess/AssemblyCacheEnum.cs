using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Reflection;

namespace System.GACManagedAccess
{
    public class AssemblyCacheEnum
    {
        public AssemblyCacheEnum(string a_strAssemblyName) { }
        public string GetNextAssembly() { throw new System.NotImplementedException(); }
    }
}
