/*
 * Saves a project module's TurboDataSet as XML in Common Program Files\SIT\<project>\<module>.xml
 * during installation and deletes that file during uninstallation. In normal mode it creates each
 * missing folder on the path and adds a CDirectoryCreatedAction for it to the uninstall
 * collection, then writes the dataset as it is. In patch mode it loads the existing XML, copies
 * the VERSION value from the new dataset's _Info table into it, merges the _CopyFiles, _Startmenu
 * and _RegKeys rows, and saves the result back. The path setters do nothing, because the location
 * depends only on the project and module names.
 */
using System;
using System.IO;
using IXRIRIO.ResourceManager;
using IXRIRIO.TurboDataSet;
namespace IXRIRIO.SIT
{
	public class CSaveDataSetAction : IInstallAction, IUninstallAction
	{
		private CLanguageResourceManager m_rm;
		private CTurboDataSet m_dataSet;
		private string m_strModuleName;
		private string m_strProjectName;
		/// <summary>
		/// Chooses between merging into the existing XML (true) and writing a fresh file (false).
		/// </summary>
		private bool m_bPatch;
		public CSaveDataSetAction(CTurboDataSet a_DataSet, string a_strModuleName, string a_strProjectName, CLanguageResourceManager a_rm, bool a_bPatch)
		{
			m_rm = a_rm;
			m_dataSet = a_DataSet;
			m_strModuleName = a_strModuleName;
			m_strProjectName = a_strProjectName;
			m_bPatch = a_bPatch;
		}
		public void setInstallPath(string a_strInstallPath)
		{
		}
		public virtual void setUninstallPath(string a_strUninstallPath)
		{
		}
		public void install(CIUninstallActionCollection a_UninstallActions)
		{
			//Verzeichnis anlegen
			string strDataSetDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\SIT";
			if(m_bPatch == true)
			{
				strDataSetDir = strDataSetDir + "\\" + m_strProjectName;
				CTurboDataSet existing_DataSet = new CTurboDataSet();
				existing_DataSet.readXml(strDataSetDir + "\\" + m_strModuleName + ".xml", false);
				CInstallLog.writeLogLine("saveing patch dataset:" + strDataSetDir + "\\" + m_strModuleName + ".xml");
				
				//Version aus Hauptdatensatz in die Daten einpflegen
				CTurboDataTable dt = m_dataSet.getTable("_Info");
				int iRow;
				// The VERSION row is found through the "Typ" column in both datasets, so both must
				// have an _Info table with that row.
				iRow = dt.findRowIndex(dt.indexOfColumn("Typ"), "VERSION");
				string strVersion = dt.getItem("Value", iRow);
				dt = existing_DataSet.getTable("_Info");
				iRow = dt.findRowIndex(dt.indexOfColumn("Typ"), "VERSION");
				dt.setItem("Value", iRow, strVersion);

				//Copyfiles Tabelle
				CTurboDataTable dtCpFiles = m_dataSet.getTable("_CopyFiles");
				if(dtCpFiles != null)
				{
					CTurboDataTable dt2 = existing_DataSet.getTable("_CopyFiles");
					// If the existing dataset has no such table, one is created with the same four
					// columns before rows are merged.
					if(dt2 == null)
					{
						dt2 = new CTurboDataTable("_CopyFiles");
						dt2.addColumn("FileName");
						dt2.addColumn("Dest");
						dt2.addColumn("Options");
						dt2.addColumn("Source");
						existing_DataSet.addTable(dt2);
					}
					for(iRow = 0; iRow<dtCpFiles.getRowCount(); iRow++)
					{
						string strFilename = dtCpFiles.getItem("FileName", iRow);
						string strDest = dtCpFiles.getItem("Dest", iRow);
						int iRow1 = dt2.findRowIndex(dt2.indexOfColumn("FileName"), strFilename);
						int iRow2 = dt2.findRowIndex(dt2.indexOfColumn("Dest"), strDest);
						// The new row replaces an existing one only when the FileName lookup and
						// the Dest lookup return the same non-negative row index; otherwise it is
						// appended.
						if(iRow1 >= 0 && iRow1 == iRow2)			//überschreiben
						{
							dt2.setRow(dtCpFiles.getRow(iRow), iRow1);
						}
						else
						{
							dt2.addRow(dtCpFiles.getRow(iRow));	//neue Zeile anfügen
						}
					}
				}

				//Startmenu
				CTurboDataTable dtStartmenu = m_dataSet.getTable("_Startmenu");
				if(dtStartmenu != null)
				{
					CTurboDataTable dt2 = existing_DataSet.getTable("_Startmenu");
					if(dt2 == null)
					{
						dt2 = new CTurboDataTable("_Startmenu");
						dt2.addColumn("Path");
						dt2.addColumn("Directory");
						dt2.addColumn("LinkTo");
						dt2.addColumn("Params");
						existing_DataSet.addTable(dt2);
					}
					for(iRow = 0; iRow<dtStartmenu.getRowCount(); iRow++)
					{
						string strPath = dtStartmenu.getItem("Path", iRow);
						string strDirectory = dtStartmenu.getItem("Directory", iRow);
						string strLinkTo = dtStartmenu.getItem("LinkTo", iRow);
						string strParams = dtStartmenu.getItem("Params", iRow);
						int iRow1 = dt2.findRowIndex(dt2.indexOfColumn("Path"), strPath);
						int iRow2 = dt2.findRowIndex(dt2.indexOfColumn("Directory"), strDirectory);
						int iRow3 = dt2.findRowIndex(dt2.indexOfColumn("LinkTo"), strLinkTo);
						int iRow4 = dt2.findRowIndex(dt2.indexOfColumn("Params"), strParams);
						// A start menu row is replaced only when the lookups for all four columns
						// return the same non-negative index; otherwise it is appended.
						if(iRow1>=0 && iRow1==iRow2 && iRow1==iRow3 && iRow1==iRow4)			//überschreiben
						{
							dt2.setRow(dtStartmenu.getRow(iRow), iRow1);
						}
						else
						{
							dt2.addRow(dtStartmenu.getRow(iRow));	//neue Zeile anfügen
						}
					}
				}

				//RegKeys
				CTurboDataTable dtRegKeys = m_dataSet.getTable("_RegKeys");
				if(dtRegKeys != null)
				{
					CTurboDataTable dt2 = existing_DataSet.getTable("_RegKeys");
					if(dt2 == null)
					{
						dt2 = new CTurboDataTable("_RegKeys");
						dt2.addColumn("Key");
						dt2.addColumn("Type");
						dt2.addColumn("Value");
						existing_DataSet.addTable(dt2);
					}
					for(iRow = 0; iRow<dtRegKeys.getRowCount(); iRow++)
					{
						string strKey = dtRegKeys.getItem("Key", iRow);
						int iRow1 = dt2.findRowIndex(dt2.indexOfColumn("Key"), strKey);
						// Registry rows are matched on Key alone, so a patch row with a known key
						// replaces that row.
						if(iRow1 >= 0)			//überschreiben
						{
							dt2.setRow(dtRegKeys.getRow(iRow), iRow1);
						}
						else
						{
							dt2.addRow(dtRegKeys.getRow(iRow));	//neue Zeile anfügen
						}
					}
				}
				existing_DataSet.saveXml(strDataSetDir + "\\" + m_strModuleName + ".xml");
			}
			else
			{
				// Splitting "C:\Program Files\Common Files\SIT" gives "C:", "Program Files" and so
				// on. Each step builds "C:\", then "C:\Program Files\", and every missing level is
				// recorded together with its parent before it is created.
				string[] subDirs = strDataSetDir.Split('\\');
				string actualDir = "";
				foreach (string s in subDirs)
				{
					string parent = actualDir;
					actualDir += s + "\\";
					if(!Directory.Exists(actualDir))
					{
						a_UninstallActions.Add(new CDirectoryCreatedAction(s, parent, m_rm));
						Directory.CreateDirectory(actualDir);
					}

				}

				if(!Directory.Exists(strDataSetDir + "\\" + m_strProjectName))
				{
					CInstallLog.writeLogLine("creating directory:" + strDataSetDir + "\\" + m_strProjectName);
					Directory.CreateDirectory(strDataSetDir + "\\" + m_strProjectName);
					// The project folder is recorded right after it is created, so uninstalling
					// can remove it again.
					a_UninstallActions.Add(new CDirectoryCreatedAction(m_strProjectName, strDataSetDir, m_rm));
				}
				strDataSetDir = strDataSetDir + "\\" + m_strProjectName;
				CInstallLog.writeLogLine("saveing nonpatch dataset:" + strDataSetDir + "\\" + m_strModuleName + ".xml");
				m_dataSet.saveXml(strDataSetDir + "\\" + m_strModuleName + ".xml");
			}
		}

		public string getInstallText()
		{
			return m_rm.getString("strAddingUninstallInfo");
		}
		public int installSortId
		{
			get
			{
				// Install sort id 0; the uninstall sort id further down is 12000.
				return 0;
			}
		}
		public bool uninstall()
		{
			// Only the XML file is deleted here; the folders are left to the recorded
			// CDirectoryCreatedAction entries, and the method always returns true.
			string strDataSetDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\SIT\\" + m_strProjectName;
			if(File.Exists(strDataSetDir + "\\" + m_strModuleName + ".xml") == true)
			{
				CInstallLog.writeLogLine("deleting dataset:" + strDataSetDir + "\\" + m_strModuleName + ".xml");
				File.Delete(strDataSetDir + "\\" + m_strModuleName + ".xml");
			}
			return true;
		}
		public virtual int uninstallSortId
		{
			get
			{
				return 12000;
			}
		}
		public virtual string getUninstallText()
		{
			return m_rm.getString("strRemovingUninstallInfo");
		}
	}
}
