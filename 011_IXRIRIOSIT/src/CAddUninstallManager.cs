/*
 * Keeps a per-project list of uninstall actions in an XML table under
 * CommonProgramFiles\SIT\<project>\AddUninstallActions.xml, so the actions outlive the install
 * run. addUninstallActions merges new registry-key and directory actions into the stored table.
 * uninstallPossibleActions rebuilds the actions from the rows and runs them until none succeeds.
 * The remainder is written back while other SIT projects are still installed; once none are,
 * leftover directory actions are handed to CMoveFileEx. readFromDisk deletes the file it reads, so
 * every path that should keep rows must end in saveToDisk.
 */
using System;
using IXRIRIO.TurboDataSet;
using System.IO;

namespace IXRIRIO.SIT
{
    /// <summary>
    /// This class holds information about additional actions that should be
    /// performed at uninstall-time. There are only few classes that implement
    /// the IUninstallAction interface. Each uninstall action should be added
    /// when it was successfully executed.
    /// </summary>
    public class CAddUninstallManager
    {
        /// <summary>
        /// At install-time a list of uninstall actions (a_addUninstallActions)
        /// is added to this class.
        /// </summary>
        /// <param name="a_addUninstallActions">Action to be remembered</param>
        /// <param name="a_strProjectName">Name of the wizard. Must be unique.</param>
        public static void addUninstallActions(
            CIUninstallActionCollection a_addUninstallActions,
            string a_strProjectName)
        {
            // The rows already stored for this project come first, and the new actions are
            // appended after them, so earlier installs are not lost.
            CTurboDataTable table = readFromDisk(a_strProjectName);
            foreach (IUninstallAction action in a_addUninstallActions)
            {
                // Only registry-key and directory actions get a row; any other IUninstallAction in
                // the collection is passed over without being stored.
                if(action is CRegistryKeyCreatedAction)
                {
                    CRegistryKeyCreatedAction registryKeyAction = action as CRegistryKeyCreatedAction;
                    string strPlatform;
                    if(registryKeyAction.platform==TPlatform.x86)
                        strPlatform="x86";
                    else if(registryKeyAction.platform==TPlatform.x64)
                        strPlatform="x64";
                    else if(registryKeyAction.platform==TPlatform.msil)
                        strPlatform="msil";
                    else
                        throw new Exception("Unknown platform!");
                    // Each row is ActionID, Param1, Param2; for example a new key "Software\\X" on
                    // x64 is stored as Param2 "Software\\X:@x64", which uninstallPossibleActions
                    // splits again at the first ":@".
                    table.addRow(new string[]{
                        "CRegistryKeyCreatedAction",
                        registryKeyAction.baseKey,
                        registryKeyAction.newKey+":@"+strPlatform});
                }

                if (action is CDirectoryCreatedAction)
                {
                    // Param1 holds the parent directory and Param2 the single directory name;
                    // uninstallPossibleActions passes them back in the constructor's (directory,
                    // base) order.
                    table.addRow(new string[] { 
                        "CDirectoryCreatedAction", 
                        ((CDirectoryCreatedAction)action).baseDirectroy, 
                        ((CDirectoryCreatedAction)action).direcotry 
                    });
                }
            }

            saveToDisk(table, a_strProjectName);
        }

        /// <summary>
        /// Reads a table from disk. If the project name is not known
        /// an empty (except columns) table is returned.
        /// </summary>
        /// <param name="a_strProjectName">Name of the wizard. Must be unique.</param>
        /// <returns>Table of all known uninstall actions which couldn't be performed since
        /// AddUninstallManager.uninstallPossibleActions(a_strProjectName) was called</returns>
        private static CTurboDataTable readFromDisk(string a_strProjectName)
        {
            // This path is built the same way in saveToDisk and uninstallPossibleActions, and all
            // three must agree for the rows to be found again.
            string strFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles)
                + "\\SIT\\" + a_strProjectName + "\\AddUninstallActions.xml";

            if (!File.Exists(strFile))
            {
                // With no stored file a new table is made with the three columns that every row
                // fills.
                CTurboDataTable table = new CTurboDataTable("_AddUninstallActions");
                table.addColumn("ActionID");
                table.addColumn("Param1");
                table.addColumn("Param2");
                return table;
            }
            CTurboDataSet dataSet = new CTurboDataSet();
            dataSet.readXml(strFile, false);
            // The file is removed as soon as it is read, so the rows exist only in the returned
            // table until saveToDisk writes them again.
            File.Delete(strFile);
            return dataSet.getTable("_AddUninstallActions");
        }

        /// <summary>
        /// Write the table to disk so it can be later accessed
        /// by AddUninstallManager.uninstallPossibleActions(a_strProjectName).
        /// In case the table rowcount is 0 no file is written.
        /// </summary>
        /// <param name="a_table">Table which should be stored on disk.</param>
        /// <param name="a_strProjectName">Name of the wizard. Must be unique.</param>
        private static void saveToDisk(CTurboDataTable a_table, string a_strProjectName)
        {
            CTurboDataSet dataSet = new CTurboDataSet(a_strProjectName);

            string strFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles)
                + "\\SIT\\" + a_strProjectName + "\\AddUninstallActions.xml";
            // The old file is removed first, so an empty table leaves no file behind at all.
            if (File.Exists(strFile))
            {
                File.Delete(strFile);
            }
            if (a_table.getRowCount() > 0)
            {
                // If the SIT folder has to be created here, that creation is itself added to the
                // table before it is saved, so a later uninstall can remove the folder too.
                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\SIT"))
                {
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\SIT");
                    a_table.addRow(new string[] { 
                        "CDirectoryCreatedAction",
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles),
                        "SIT"
                    });
                }
                // The project folder is recorded the same way, with the SIT folder as its base.
                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\SIT\\" + a_strProjectName))
                {
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\SIT\\" + a_strProjectName);
                    a_table.addRow(new string[] { 
                        "CDirectoryCreatedAction",
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\SIT",
                        a_strProjectName
                    });
                }

                dataSet.addTable(a_table);
                dataSet.saveXml(strFile);
            }
        }

        /// <summary>
        /// Performs all remembered uninstall actions (till the last known project
        /// (AddUninstallManager.addUninstallActions(a_strProjectName)) was uninstalled.
        /// </summary>
        /// <param name="a_strProjectName">Name of the wizard. Must be unique.</param>
        public static void uninstallPossibleActions(string a_strProjectName)
        {
            // Without a stored file there is nothing remembered to undo.
            if (!File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles)
                + "\\SIT\\" + a_strProjectName + "\\AddUninstallActions.xml"))
            {
                return;
            }
            CTurboDataTable table = readFromDisk(a_strProjectName);
            CIUninstallActionCollection actionColl = new CIUninstallActionCollection();

            // Each row becomes exactly one action, in row order, or an exception is thrown; this
            // keeps index i of actionColl matching row i of table, which deleteRow below relies
            // on.
            for (int i = 0; i < table.getRowCount(); i++)
            {
                string[] row = table.getRow(i);
                IUninstallAction uninstallAction;

                switch(row[0])
                {
                    case "CRegistryKeyCreatedAction":
                        {
                            string strNewKey=row[2];
                            TPlatform platform = TPlatform.x86;
                            // A key with no ":@" suffix keeps the x86 default.
                            if(strNewKey.IndexOf(":@")>=0)
                            {
                                switch (strNewKey.Substring(strNewKey.IndexOf(":@") + 2).ToLower(System.Globalization.CultureInfo.InvariantCulture))
                                {
                                    case "x86":
                                        platform=TPlatform.x86;
                                        break;
                                    case "x64":
                                        platform=TPlatform.x64;
                                        break;
                                    case "msil":
                                        platform=TPlatform.msil;
                                        break;
                                    default:
                                        throw new Exception("Unknown platform!");
                                }
                                // Only the part before the first ":@" is the real key name;
                                // "Software\\X:@x64" becomes "Software\\X".
                                strNewKey=strNewKey.Substring(0,strNewKey.IndexOf(":@"));
                            }
                            uninstallAction = 
                                new CRegistryKeyCreatedAction(
                                    row[1],
                                    strNewKey,
                                    null,
                                    platform);
                            break;
                        }
                    case "CDirectoryCreatedAction":
                        uninstallAction = new CDirectoryCreatedAction(row[2], row[1], null);
                        break;
                    default:
                        throw new Exception("Unknown Action");
                }
                actionColl.Add(uninstallAction);
            }

            // Passes repeat because one success can let another action succeed, such as a parent
            // directory that becomes empty once its child is removed. The loop ends when a whole
            // pass removes nothing or the list is empty.
            bool bAnyRemoved = true;
            while (bAnyRemoved && actionColl.Count > 0)
            {
                bAnyRemoved = false;
                for (int i = 0; i < actionColl.Count; i++)
                {
                    if (actionColl[i].uninstall())
                    {
                        bAnyRemoved = true;
                        // The action and its row are removed together to keep the indexes aligned,
                        // and i is stepped back so the element that moved into slot i is tried as
                        // well.
                        actionColl.RemoveAt(i);
                        table.deleteRow(i);
                        i--;
                    }
                }
            }
            // While other SIT projects remain installed, the actions that could not be performed
            // are written back for a later call.
            if (CSITRegistry.anyProjectsInstalled())
            {
                saveToDisk(table, a_strProjectName);
                return;
            }

            //all SIT-Projects are uninstalled:

            for (int i = actionColl.Count - 1; i >= 0; i-- )
            {
                IUninstallAction ia = actionColl[i];
                if (ia is CDirectoryCreatedAction)
                {
                    CDirectoryCreatedAction dca = (CDirectoryCreatedAction)ia;
                    // With no projects left nothing is saved, so the stored file stays deleted.
                    // Remaining directory actions, walked from last to first, are passed to
                    // CMoveFileEx.DeleteFile when the directory is empty now or holds only entries
                    // that CMoveFileEx.willBeDeleted reports. Remaining registry actions are
                    // dropped.
                    if (dca.isOrWillBeDirectoryEmpty())
                    {
                        CMoveFileEx.DeleteFile(dca.baseDirectroy + "\\" + dca.direcotry);
                    }
                }
            }
        }

    }
}
