using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Reflection;

namespace System.GACManagedAccess
{
    public class AssemblyCacheInstallReferenceEnum
    {
        public AssemblyCacheInstallReferenceEnum(string a_strAssemblyName) { }
        public InstallReference GetNextReference() { throw new System.NotImplementedException(); }
    }
}
