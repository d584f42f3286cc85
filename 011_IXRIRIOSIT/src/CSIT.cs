/*
 * Entry point of the installer executable. Main picks the UI language from the system UI culture,
 * or from a recognised ISO code among the first three arguments. It finds its own folder and
 * handles the "-refDel" and "-dotNetInteropUnreg" helper modes, which return before language
 * resources load. Otherwise it checks admin rights, pending restarts and a second running copy,
 * then runs the removal form, a windowless installation or the main form. Afterwards it removes a
 * leftover Main.dat, deletes its own folder through a generated batch file when no projects
 * remain, and zips the install log into Common Program Files\SIT.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using IXRIRIO.BaseTools;
using IXRIRIO.ResourceManager;
using System.GACManagedAccess;
namespace IXRIRIO.SIT
{
	public class CSIT
	{
		/// <summary>
		/// Exit codes returned from Main; code 3 covers both a pending restart and another running
		/// copy.
		/// </summary>
		internal const int RETURN_CODE_OK = 0;
		internal const int RETURN_CODE_ERROR = 1;
		internal const int RETURN_CODE_NO_ADMIN = 2;
		internal const int RETURN_CODE_REBOOT_REQUIRED = 3;						

		/// <summary>
		/// Set by deleteOnClose; the end of Main checks it to start deleteMySelf.
		/// </summary>
		private static bool m_bDeleteOnClose;
		/// <summary>
		/// Opens HKCU\SOFTWARE for writing, creates the vendor subkey on first use and sets
		/// SITStart to 1; setNotRunning does the same with 0.
		/// </summary>
		public static void setRunning()
		{
			RegistryKey rkSoftware = Registry.CurrentUser.OpenSubKey("SOFTWARE", true);
			RegistryKey rkVRP = rkSoftware.OpenSubKey("IXRIRIO AG", true);
			if(rkVRP == null)
				rkVRP = rkSoftware.CreateSubKey("IXRIRIO AG");
			rkVRP.SetValue("SITStart", 1);
			rkSoftware.Close();
			rkVRP.Close();
		}
		public static void setNotRunning()
		{
			RegistryKey rkSoftware = Registry.CurrentUser.OpenSubKey("SOFTWARE", true);
			RegistryKey rkVRP = rkSoftware.OpenSubKey("IXRIRIO AG", true);
			if(rkVRP == null)
				rkVRP = rkSoftware.CreateSubKey("IXRIRIO AG");
			rkVRP.SetValue("SITStart", 0);
			rkSoftware.Close();
			rkVRP.Close();
		}
		[STAThread]
		public static int Main(string[] a_strArgs)
		{
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            bool bLanguageGivenExplicit = false;
            Application.EnableVisualStyles();
			Application.DoEvents();

			// This default is overwritten at once by the UI culture's three-letter name, e.g.
			// "deu" on a German UI.
			string strLanguage = "eng";
			strLanguage = System.Globalization.CultureInfo.CurrentUICulture.ThreeLetterISOLanguageName;

			// Only the first three arguments are tested, and the last one CISOSupport recognises
			// wins: arguments "fra eng" leave "eng".
			for(int i=0; i<3; ++i)
			{
				if(i>=a_strArgs.Length)
					break;
				if(CISOSupport.getFromISO(a_strArgs[i]) != null)
				{
					strLanguage = a_strArgs[i];
                    bLanguageGivenExplicit = true;
				}
			}
			string strSitPath = Assembly.GetExecutingAssembly().CodeBase;
			if(strSitPath.StartsWith("file:///") == true)
			{
				strSitPath = strSitPath.Substring(8, strSitPath.Length-8);
			}
			strSitPath = strSitPath.Replace("/", "\\");
			strSitPath = strSitPath.Substring(0, strSitPath.LastIndexOf("\\"));
			// In a bin\debug build folder, the 10 characters "\bin\debug" are removed so
			// SIT_Languages.xml is looked up one level higher.
			if(strSitPath.ToLower(System.Globalization.CultureInfo.InvariantCulture).EndsWith("\\bin\\debug"))
				strSitPath = strSitPath.Substring(0, strSitPath.Length-10);
			if(a_strArgs.Length>1)
			{
				// Every argument after "-refDel" is taken as a GAC assembly folder name; the run
				// ends with OK without loading languages or checking admin rights.
				if(a_strArgs[0].StartsWith("-refDel"))
				{
					for(int i=1; i<a_strArgs.Length; ++i)
					{
						deleteIfNoReferences(a_strArgs[i]);
					}
					return CSIT.RETURN_CODE_OK;
				}
				else if((a_strArgs.Length==5) && a_strArgs[0].StartsWith("-dotNetInteropUnreg"))
				{
					// Exactly four values follow "-dotNetInteropUnreg": file name, path, module
					// name and project name.
					string strFileName = a_strArgs[1];
					string strPath = a_strArgs[2];
					string strModuleName = a_strArgs[3];
					string strProjectName = a_strArgs[4];

					CDotNetInteropAction aAction;
					// "GAC" in place of a file name means the assembly is still in the global
					// assembly cache, so the constructor taking module and project is used.
					if(strPath == "GAC")	//then it is still in the gac	GAC is added by CSITForm.cs in deInstaller part
					{
						aAction = new CDotNetInteropAction(strFileName, strModuleName, strProjectName, null, 0);
					}
					else
					{
						aAction = new CDotNetInteropAction(strFileName, strPath, null, 0);
					}
					aAction.uninstallCallbackNT();
					return CSIT.RETURN_CODE_OK;
				}
			}

			CLanguageResourceManager rm = new CLanguageResourceManager(strSitPath + "\\SIT_Languages.xml");
			rm.setLanguage(strLanguage);
			CLoadFile.setLanguageManager(rm);
            bool bNoGui = false;
			bool bSUT = false;
            bool bSharedProjectInstallationMode = false;
            // The scan stops at the first "/noGui" or "/sharedProjectInstall:" argument. A
            // shared-project argument also forces no GUI and sets bSUT, which skips the restart
            // and second-copy checks and resets the running flag at the end.
            for(int i=0; i<a_strArgs.Length; ++i)
			{
				if(a_strArgs[i]=="/noGui")
				{
					bNoGui = true;
					break;
				}
                else if(a_strArgs[i].StartsWith("/sharedProjectInstall:"))
                {
                    bSharedProjectInstallationMode = true;
                    bSUT = true;
                    // 22 is the length of "/sharedProjectInstall:". The rest is the full path of
                    // the dat file, which is split into the file name and the search folder for
                    // CLoadFile.
                    string strPath = a_strArgs[i].Substring(22);
                    CLoadFile.datFileName = Path.GetFileName(strPath);
                    CLoadFile.setAlternateSearchPath(Path.GetDirectoryName(strPath));
                    bNoGui = true;//need this, sorry
                    break;
                }
			}
			// Users without admin rights get exit code 2; the message box appears only when a GUI
			// is allowed.
			if(CAdminTest.isCurrentUserAdmin()==false)
			{
				if(bNoGui==false)
				{
					MessageBox.Show(rm.getString("strNoAdminText"), rm.getString("strError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				CSIT.setNotRunning();
				return CSIT.RETURN_CODE_NO_ADMIN;
			}
			// With a GUI, answering Yes aborts with code 3 and No carries on; without a GUI the
			// run always aborts with code 3.
			if(CMoveFileEx.isRestartPending()==true && !bSUT)
			{
				if(bNoGui==false)
				{
					if(MessageBox.Show(rm.getString("strRestartPending"), rm.getString("strWarning"), MessageBoxButtons.YesNo,  MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1)==DialogResult.Yes)
					{
						CSIT.setNotRunning();
						return RETURN_CODE_REBOOT_REQUIRED;
					}
				}
				else
				{
					return RETURN_CODE_REBOOT_REQUIRED;
				}
			}

			//if running from other process sit.exe(exe file removed not deleted in use)
			if(CSIT.selfRunning() && !bSUT)
			{
				if(bNoGui==false)
				{
					MessageBox.Show(rm.getString("strSelfRunning"), rm.getString("strError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				CSIT.setNotRunning();
				// Another SIT process reports code 3, the same code as a pending restart.
				return CSIT.RETURN_CODE_REBOOT_REQUIRED;
			}
			bool bRem = false;
			// "-rem:" in any argument after the first opens the removal form; index 0 is not
			// checked.
			for(int i=1; i<a_strArgs.Length; ++i)
			{
				if(a_strArgs[i].StartsWith("-rem:"))
				{
					bRem = true;
					break;
				}
			}
			if(bRem==true)
			{
				Application.Run(new CSUTForm(a_strArgs, rm));
			}
			else
			{
				//Form anzeigen
				if(bNoGui==true)
				{
					CNoGuiInstallation ngInst = new CNoGuiInstallation();
					// This path returns early, so it closes the log itself. An OK result becomes
					// code 3 when the installation left a restart pending.
					int iRetCode = ngInst.install(a_strArgs, rm, bLanguageGivenExplicit, bSharedProjectInstallationMode);
					closeLog();
					if(iRetCode == RETURN_CODE_OK && CMoveFileEx.isRestartPending()==true)
						iRetCode = RETURN_CODE_REBOOT_REQUIRED;
					return iRetCode;
				}
				else
				{
					Application.Run(new SITForm(a_strArgs, rm, bLanguageGivenExplicit));
				}
			}

			if(!bSUT)
			{
				// After a run that is not a shared-project child, Main.dat in Common Program
				// Files\SIT is deleted and any failure is ignored.
				string strDataSetPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\SIT";
				if(File.Exists(strDataSetPath + "\\Main.dat"))
				{
					try
					{
						File.Delete(strDataSetPath + "\\Main.dat");
					}
					catch
					{
					}
				}
			}
			// When the registry shows no installed projects, SIT's own folder is marked for
			// removal.
			if(CSITRegistry.anyProjectsInstalled() == false)
			{
				deleteOnClose();
			}
			if(m_bDeleteOnClose == true)
				deleteMySelf();

			if(bSUT)
			{
				CSIT.setNotRunning();
			}
			closeLog();
			return CSIT.RETURN_CODE_OK;
		}

		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// Every unhandled exception in the domain is shown modally in CUnhandeldExceptionForm.
			CUnhandeldExceptionForm form = new CUnhandeldExceptionForm((Exception)e.ExceptionObject);
			form.ShowDialog();
		}


		
		public static void deleteOnClose()
		{
			m_bDeleteOnClose = true;
		}
		/// <summary>
		/// Stores the delete batch under HKLM RunOnce as "SIT_Del" so Windows runs it at the next
		/// start, flushes the log, then calls CNative.ExitSystem.
		/// </summary>
		public static void deleteOnCloseAndRestart()
		{
			string strBat = createDeleteBatFile();
			RegistryKey rkRunOnce = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\RunOnce", true);
			rkRunOnce.SetValue("SIT_Del", strBat);
			rkRunOnce.Close();
			closeLog();
			CNative.ExitSystem(6u, 0x80040002u);

		}
		private static void deleteMySelf()
		{
			// If RunOnce already holds SIT_Restart or SIT_Del, that entry is left to do the
			// deletion and nothing is started here.
			RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\RunOnce");
			if(rk != null)
			{
				if(rk.GetValue("SIT_Restart") != null)
				{
					rk.Close();
					return;
				}
				else if(rk.GetValue("SIT_Del") != null)
				{
					rk.Close();
					return;
				}
				rk.Close();
			}
			// The batch keeps retrying until SIT.EXE and its DLLs are gone, which cannot succeed
			// while this process holds them. So this process runs at high priority and the batch
			// at idle.
			Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.High;
			ProcessStartInfo psi = new ProcessStartInfo(createDeleteBatFile());
			psi.UseShellExecute = false;
			psi.WindowStyle = ProcessWindowStyle.Hidden;
			psi.CreateNoWindow = true;
			Process p = new Process();
			p.StartInfo = psi;
			p.Start();
			try
			{
				// some mirco tweaks to make the install/uninstall stepps more lightweight
				p.PriorityBoostEnabled = false;
				p.PriorityClass = ProcessPriorityClass.Idle;
			}
			catch	// just in case
			{}
		}
		private static string createDeleteBatFile()
		{
			string strDataSetPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\SIT";
			// The batch sits at the root of the drive that holds Common Program Files, e.g.
			// "C:\SITDel.bat", outside the folder it empties.
			string strBatch = strDataSetPath[0] + ":\\SITDel.bat";
			string strBatch98 = strBatch.Replace(".bat", ".pif");
			StreamWriter swDelBat = new StreamWriter(strBatch, false, Encoding.ASCII);
			swDelBat.WriteLine(":Repeat");
			if(Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				swDelBat.WriteLine("del /Q \"" + strDataSetPath + "\\*.*\"");
			}
			else
			{
				swDelBat.WriteLine("deltree /Y \"" + strDataSetPath + "\\*.*\"");
			}
			// Jumps back to :Repeat while any of these four files still exists, then removes the
			// empty folder and finally deletes the batch itself.
			swDelBat.WriteLine("if exist \"" + strDataSetPath + "\\SIT.EXE\" goto Repeat");
			swDelBat.WriteLine("if exist \"" + strDataSetPath + "\\SITEx.dll\" goto Repeat");
			swDelBat.WriteLine("if exist \"" + strDataSetPath + "\\TriStateView.dll\" goto Repeat");
			swDelBat.WriteLine("if exist \"" + strDataSetPath + "\\gacutil.exe\" goto Repeat");
			swDelBat.WriteLine("rd \"" + strDataSetPath + "\"");
			if(Environment.OSVersion.Platform != PlatformID.Win32NT)
			{
				swDelBat.WriteLine("del " + strBatch98);
			}
			swDelBat.WriteLine("del " + strBatch);
			swDelBat.Close();
			// On non-NT systems a .pif file is written beside the batch from the embedded resource
			// "SIT.SITDel.dat" in 4 KB chunks; the batch deletes it as well.
			if(Environment.OSVersion.Platform != PlatformID.Win32NT)
			{
				FileStream fs = File.Create(strBatch98);
				Stream inputStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SIT.SITDel.dat");
				byte[] aBuffer = new byte[4096];
				while(true)
				{
					int iCount = inputStream.Read(aBuffer, 0, 4096);
					if(iCount == 0)
						break;
					fs.Write(aBuffer, 0, iCount);
				}
				fs.Close();
				inputStream.Close();
			}
			return strBatch;
		}
		/// <summary>
		/// Counts processes whose lower-case name, after dropping one ".exe" and then one ".dat"
		/// suffix, is "sit"; more than one means another copy besides this one. Errors from
		/// GetProcesses are logged and count as "not running".
		/// </summary>
		private static bool selfRunning()
		{
			int iCounter = 0;
			try
			{
				Process[] aprocs = Process.GetProcesses();
				foreach(Process p in aprocs)
				{
					string strName = p.ProcessName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
					if(strName.EndsWith(".exe"))
					{
						strName = strName.Substring(0, strName.Length-4);
					}
					if(strName.EndsWith(".dat"))
					{
						strName = strName.Substring(0, strName.Length-4);
					}
					if(strName == "sit")
						++iCounter;
				}
				if(iCounter>1)
					return true;
				else
					return false;
			}
			catch(Exception)
			{
				CInstallLog.writeLogLine("CNative::Exception during GetProcesses(common .net 1.1 problem).");
				return false;
			}
		}
		/// <summary>
		/// Finds the Windows folder from the system directory: "C:\Windows\System32" lower-cases to
		/// "c:\windows\system32", the "system" test does not match, the "system32" test removes 8
		/// characters, and the trailing backslash goes, giving the GAC path
		/// "c:\windows\Assembly\GAC\".
		/// </summary>
		private static void deleteIfNoReferences(string a_strAssemblyName)
		{
			string strWinFolder = Environment.SystemDirectory.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if(strWinFolder.EndsWith("\\"))
				strWinFolder = strWinFolder.Substring(0, strWinFolder.Length-1);
			if(strWinFolder.EndsWith("system"))
				strWinFolder = strWinFolder.Substring(0, strWinFolder.Length-6);
			if(strWinFolder.EndsWith("system32"))
				strWinFolder = strWinFolder.Substring(0, strWinFolder.Length-8);
			if(strWinFolder.EndsWith("\\"))
				strWinFolder = strWinFolder.Substring(0, strWinFolder.Length-1);
			string strGacPath = strWinFolder + "\\Assembly\\GAC\\";
			if(Directory.Exists(strGacPath + a_strAssemblyName))
			{
				int iDeletedVersions = 0;
				string[] aVersions = Directory.GetDirectories(strGacPath + a_strAssemblyName);
				for(int i=0; i<aVersions.Length;++i)
				{
					if(deleteVersion(aVersions[i]))
						++iDeletedVersions;
				}
				// The assembly folder goes only when every version folder was deleted; a folder
				// with no versions also qualifies.
				if(aVersions.Length == iDeletedVersions)
				{
					CMoveFileEx.DeleteFile(strGacPath + a_strAssemblyName);
				}
			}
		}
		/// <summary>
		/// Reads the display name from __AssemblyInfo__.ini: it skips to the [AssemblyInfo] line,
		/// ignoring case, then takes the text after the first '=' on the first line starting with
		/// "displayname". A missing file, section or key returns false and keeps the folder.
		/// </summary>
		private static bool deleteVersion(string a_strVersionPath)
		{
			AssemblyCacheEnum gce = new AssemblyCacheEnum(null);
			string strNextAssembly = gce.GetNextAssembly();
			string strDisplayNameToSearch = "";
			try
			{
				StreamReader srAssemblyInfo = File.OpenText(a_strVersionPath + "\\__AssemblyInfo__.ini");
				string strLine = "";
				//suche [assemblyInfo] bis ende der datei
				while((strLine = srAssemblyInfo.ReadLine())!=null)
				{
					strLine = strLine.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();
					if(strLine == "[assemblyinfo]")
						break;
				}
				if(strLine == null)
				{
					srAssemblyInfo.Close();
					return false;
				}
				//einlesen und displayName such bis ende der datei
				while((strLine = srAssemblyInfo.ReadLine())!=null)
				{
					if(strLine.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("displayname"))
					{
						int tempTrennerPosition = strLine.IndexOf("=");
						strDisplayNameToSearch = strLine.Substring(tempTrennerPosition + 1).Trim();
						break;
					}
				}
				if(strLine == null)
				{
					srAssemblyInfo.Close();
					return false;
				}
				srAssemblyInfo.Close();
			}
			catch(Exception)
			{
				return false;
			}
			AssemblyCacheInstallReferenceEnum gcreEnum = null;
			// Walks the GAC enumeration for an exact, case-sensitive match of the display name and
			// opens that assembly's install-reference enumeration.
			while(strNextAssembly != null)
			{
				if(strNextAssembly == strDisplayNameToSearch)
				{
					gcreEnum = new AssemblyCacheInstallReferenceEnum(strNextAssembly);
					break;
				}
				strNextAssembly = gce.GetNextAssembly();
			}
			bool bRefFound = false;
			// One install reference is enough to keep the version. If the name was never found in
			// the GAC, no references are counted and the folder is deleted.
			if(gcreEnum != null && gcreEnum.GetNextReference() != null)
				bRefFound = true;

			//keine Referenz gefunden löschen
			if(bRefFound == false)
			{
				foreach(string strFile in Directory.GetFiles(a_strVersionPath))
				{
					CMoveFileEx.DeleteFile(strFile);
				}
				CMoveFileEx.DeleteFile(a_strVersionPath);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Takes the buffered log and clears it; null means there is nothing to write. Otherwise
		/// the log is stored as one entry, named after the current tick count, in a zip of the same
		/// name in Common Program Files\SIT, at compression level 7.
		/// </summary>
		internal static void closeLog()
		{
			CInstallLog.writeLogLine("closeLog()");
			string strLog = CInstallLog.getLogString();
			CInstallLog.clearLog();
			if(strLog == null)
			{
				return;
			}
			string strZipName = DateTime.Now.Ticks.ToString();
			FileStream fs = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\SIT\\" + strZipName + ".zip", FileMode.Create);
			ZipOutputStream zipW = new ZipOutputStream(fs);
			zipW.SetLevel(7);
			ZipEntry ze = new ZipEntry(strZipName);
			// The declared size is the log's UTF-8 byte count, which matches the StreamWriter
			// below since it uses UTF-8 by default.
			ze.Size = Encoding.UTF8.GetByteCount(strLog);
			ze.DateTime = DateTime.Now;
			zipW.PutNextEntry(ze);
			StreamWriter sw = new StreamWriter(zipW);
			sw.Write(strLog);
			sw.Flush();
			// Finish runs after the flush so the log data is in the zip before its central
			// directory is written.
			zipW.Finish();
			sw.Close();
			zipW.Close();
			fs.Close();
		}

	}
}
