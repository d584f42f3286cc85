/*
 * Checks that the COM registration functions of both DTM types write and then remove their
 * catalogue entry under the current user's registry hive. Also checks that a new DTM reports its
 * assembly folder as installation path and carries a Profibus data model.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using IKS.DTM.FDT.DtmPb;
using IKS.DTM.FDT.Runtime;
using IXRIRIO.CDTM3730_4;
using Microsoft.Win32;
using Xunit;

namespace DtmTests
{
    public class CDtmTests
    {
        private static string readCatalogueProtocol(Type a_type)
        {
            // The entry's subkey is named by the type's GUID in braces format; a missing subkey
            // gives null rather than an exception.
            using (RegistryKey entry = Registry.CurrentUser.OpenSubKey(CRTRegisterServices.catalogueKeyPath + @"\" + a_type.GUID.ToString("B")))
            {
                return entry == null ? null : (string)entry.GetValue("ProtocolId");
            }
        }

        [Theory]
        [InlineData(typeof(CDTM3730_4))]
        [InlineData(typeof(CDtmGUIControl))]
        public void comRegisterFunctionsAddAndRemoveTheProfibusCatalogueEntry(Type a_type)
        {
            // The functions are static and are invoked by reflection with the type, the way COM
            // registration calls them.
            Assert.True(a_type.GetMethod("RegisterFunction").IsDefined(typeof(ComRegisterFunctionAttribute), false));
            a_type.GetMethod("RegisterFunction").Invoke(null, new object[] { a_type });
            Assert.Equal("cPRBusDTM", readCatalogueProtocol(a_type));

            // Unregistering removes the whole subkey, not just the value.
            a_type.GetMethod("UnregisterFunction").Invoke(null, new object[] { a_type });
            Assert.Null(readCatalogueProtocol(a_type));
        }

        [Fact]
        public void createdDtmLivesInTheAssemblyFolderWithAProfibusDataModel()
        {
            CDTM3730_4 dtm = new CDTM3730_4();

            // CodeBase is a file URI, so it is turned into a local path before its folder is
            // taken.
            Assert.Equal(Path.GetDirectoryName(new Uri(typeof(CDTM3730_4).Assembly.CodeBase).LocalPath), dtm.InstallationPath);
            Assert.IsType<CProfibusDtmDataModel>(dtm.DataModel);
        }
    }
}
