// Sets up the installed project "SITDemo" for the uninstall wizard, as an install leaves it, through
// SIT's own install actions: the module data sets in <CommonProgramFiles>\SIT\SITDemo, the module files
// and the start-menu link, the SIT registry values of both modules and the module's registry value, and
// the created keys and folders in AddUninstallActions.xml. Run from this folder (see README):
//   csharp -r:../src/bin/Debug/SIT.exe -r:../src/bin/Debug/IXRIRIOCommon.dll -r:../src/bin/Debug/Stubs.dll setup.csx
using System.IO;
using IXRIRIO.SIT;
using IXRIRIO.TurboDataSet;

string strInstallPath = "/tmp/SITDemo";
string strProject = "SITDemo";
CIUninstallActionCollection created = new CIUninstallActionCollection();
string[] astrModules = { "DemoApp", "DemoTools" };
string[] astrTreePos = { "", "$strExtras$" };
for (int i = 0; i < 2; i++)
{
    string strKey = "HKLM\\SOFTWARE\\IXRIRIO AG\\SIT\\" + strProject + "\\" + astrModules[i] + "\\";
    new CRegistryInstallAction(strKey + "VERSION", "1", "REG_DWORD", TPlatform.x86, 1, null).install(created);
    new CRegistryInstallAction(strKey + "INSTALL_PATH", strInstallPath, "REG_SZ", TPlatform.x86, 1, null).install(created);
    new CRegistryInstallAction(strKey + "HIDDEN", "0", "REG_DWORD", TPlatform.x86, 1, null).install(created);
    new CRegistryInstallAction(strKey + "ID", (i + 1).ToString(), "REG_DWORD", TPlatform.x86, 1, null).install(created);
    new CRegistryInstallAction(strKey + "TREE_POS", astrTreePos[i], "REG_SZ", TPlatform.x86, 1, null).install(created);
    new CRegistryInstallAction(strKey + "LANGUAGE", "eng", "REG_SZ", TPlatform.x86, 1, null).install(created);
    CTurboDataSet dataSet = new CTurboDataSet();
    dataSet.readXml("SITDemo/" + astrModules[i] + ".xml");
    new CSaveDataSetAction(dataSet, astrModules[i], strProject, null, false).install(created);
}
new CRegistryInstallAction("HKLM\\SOFTWARE\\IXRIRIO AG\\SITDemo\\Settings\\Greeting", "Hello", "REG_SZ", TPlatform.msil, 1, null).install(created);
if (!Directory.Exists(strInstallPath))
{
    created.Add(new CDirectoryCreatedAction("SITDemo", "/tmp", null));
}
if (!Directory.Exists(strInstallPath + "/Tools"))
{
    created.Add(new CDirectoryCreatedAction("Tools", strInstallPath, null));
}
Directory.CreateDirectory(strInstallPath + "/Tools");
File.WriteAllText(strInstallPath + "/demo.txt", "SIT demo");
File.WriteAllText(strInstallPath + "/demo.cfg", "greeting=Hello");
File.WriteAllText(strInstallPath + "/Tools/tool.txt", "SIT demo tool");
// %PROGRAMS% is "" under Mono, so the link lies in \SITDemo
if (!Directory.Exists("/SITDemo"))
{
    created.Add(new CDirectoryCreatedAction("SITDemo", "\\", null));
}
Directory.CreateDirectory("/SITDemo");
MSjogren.Samples.ShellLink.ShellShortcut link = new MSjogren.Samples.ShellLink.ShellShortcut("/SITDemo/Demo.lnk");
link.Path = strInstallPath + "\\demo.txt";
link.WorkingDirectory = strInstallPath;
link.Save();
CAddUninstallManager.addUninstallActions(created, strProject);
print("SITDemo set up: " + created.Count + " created keys and folders remembered");
