using System;
using System.Reflection;
using System.Runtime.InteropServices;
using IKS.DTM.FDT.Runtime;
using IXRIRIO.CDTM3730_4;
using Microsoft.Win32;

namespace DtmHost
{
    /// <summary>
    /// Does the FDT frame's part for the device DTM: registers its COM classes (as the installer's
    /// registration does, through their COM register functions), creates the DTM, reports it, and
    /// unregisters the classes again.
    /// </summary>
    public static class CProgram
    {
        public static int Main(string[] a_args)
        {
            Type[] comTypes = { typeof(CDTM3730_4), typeof(CDtmGUIControl) };
            foreach (Type comType in comTypes)
            {
                callComFunction(comType, typeof(ComRegisterFunctionAttribute));
                Console.WriteLine("registered   " + comType.FullName + ": " + describeCatalogueEntry(comType));
            }

            CDTM3730_4 dtm = (CDTM3730_4)Activator.CreateInstance(typeof(CDTM3730_4));
            Console.WriteLine("created      " + dtm.GetType().FullName + " in " + dtm.InstallationPath + ", data model " + dtm.DataModel.GetType().FullName);

            foreach (Type comType in comTypes)
            {
                callComFunction(comType, typeof(ComUnregisterFunctionAttribute));
                Console.WriteLine("unregistered " + comType.FullName + ": " + describeCatalogueEntry(comType));
            }
            return 0;
        }

        /// <summary>Calls the static method of the type that carries the given COM attribute.</summary>
        private static void callComFunction(Type a_type, Type a_attributeType)
        {
            foreach (MethodInfo method in a_type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
            {
                if (method.IsDefined(a_attributeType, false))
                {
                    method.Invoke(null, new object[] { a_type });
                }
            }
        }

        private static string describeCatalogueEntry(Type a_type)
        {
            using (RegistryKey entry = Registry.CurrentUser.OpenSubKey(CRTRegisterServices.catalogueKeyPath + @"\" + a_type.GUID.ToString("B")))
            {
                return entry == null ? "no catalogue entry" : "catalogue entry with protocol " + entry.GetValue("ProtocolId");
            }
        }
    }
}
