using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Reflection;

namespace System.GACManagedAccess
{
    public static class AssemblyCache
    {
        public static void InstallAssembly(string a_strAssemblyPath, InstallReference a_reference, AssemblyCommitFlags a_flags) { throw new System.NotImplementedException(); }
        public static void UninstallAssembly(string a_strAssemblyName, InstallReference a_reference, out AssemblyCacheUninstallDisposition a_disposition) { throw new System.NotImplementedException(); }
    }
}
