/*
 * Installs a shared project by starting another copy of SIT.EXE from this assembly's folder with
 * "/sharedProjectInstall:<path>", which Main treats as a windowless child run. install waits for
 * that process in 100 ms steps. After more than 3 seconds it shows a CWaitingForm and pumps window
 * messages until the child exits. Only setInstallPath fills in placeholders in the path, and both
 * uninstall methods throw NotSupportedException.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using IXRIRIO.ResourceManager;
namespace IXRIRIO.SIT
{
	internal class CSharedProjectInstallAction : IInstallAction, IUninstallAction
	{
		private string m_strPath;
		private string m_strFilename;
		private CLanguageResourceManager m_rm;
		private TPlatform m_platform;
		
		public CSharedProjectInstallAction(string a_strPath, string a_strFilename, TPlatform a_platform, CLanguageResourceManager a_rm)
		{
			m_rm = a_rm;
			m_strPath = a_strPath;
			m_platform = a_platform;
			m_strFilename = a_strFilename;
		}
		/// <summary>
		/// Sort id 601 in the install order.
		/// </summary>
		public int installSortId{get{return 601;}}

		public void install(CIUninstallActionCollection a_UninstallActions)
		{
			CInstallLog.writeLogLine("Executing shared project installation:" + m_strFilename);
			
			//executeable path
			string strSitPath = Assembly.GetExecutingAssembly().CodeBase;
			if(strSitPath.StartsWith("file:///") == true)
			{
				strSitPath = strSitPath.Substring(8, strSitPath.Length-8);
			}
			strSitPath = strSitPath.Replace("/", "\\");
			strSitPath = strSitPath.Substring(0, strSitPath.LastIndexOf("\\"));
			ProcessStartInfo psi = new ProcessStartInfo(strSitPath + "\\SIT.EXE");
			// The whole switch is quoted as one argument so spaces survive, e.g.
			// "/sharedProjectInstall:C:\Shared\proj.dat"; Main cuts the 22-character prefix off
			// again.
			psi.Arguments = "\"/sharedProjectInstall:" + Path.Combine(m_strPath, m_strFilename) + "\"";
			psi.UseShellExecute = false;
			psi.WindowStyle = ProcessWindowStyle.Hidden;
			Process p = Process.Start(psi);
			DateTime dtNow = DateTime.Now;
			//a waiting form is shown if the installation takes longer than 3 seconds
			CWaitingForm wf = null;
			while(!p.HasExited)
			{
				p.WaitForExit(100);
				// The waiting form is created only once; on later passes DoEvents keeps it
				// responsive while the loop blocks the UI thread.
				if(wf == null)
				{
					if((DateTime.Now - dtNow).TotalSeconds>3)
					{
						wf = new CWaitingForm(getInstallText());
						wf.Show();
					}
				}
				else
				{
					System.Windows.Forms.Application.DoEvents();
				}
			}
			if(wf != null)
			{
				wf.Close();
				wf.Dispose();
			}
			
		}
		public void setInstallPath(string a_strInstallPath)
		{
			if(a_strInstallPath.EndsWith("\\"))
				a_strInstallPath = a_strInstallPath.Substring(0, a_strInstallPath.Length-1);
			m_strPath = m_strPath.Replace("%INSTALL_PATH%", a_strInstallPath);
			m_strPath = m_strPath.Replace("%PROGRAM_FILES%", CNative.getFolderPath(Environment.SpecialFolder.ProgramFiles, m_platform));
			// Unlike the COM registration action, %SYSTEM% is not replaced here.
			m_strPath = m_strPath.Replace("%COMMON_PROGRAMM_FILES%", Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles));
		}
		public string getInstallText()
		{
			return m_rm.getString("strAddModuleSteps");
		}
		public int uninstallSortId
		{
			get
			{
				return 49;
			}
		}
		public string getUninstallText()
		{
			return m_rm.getString("strAddModuleSteps");
		}
		public void setUninstallPath(string a_strUninstallPath)
		{
			// Uninstalling is not supported, although a sort id and a text are still given.
			throw new NotSupportedException();
		}
		public bool uninstall()
		{
			throw new NotSupportedException();
		}
	}
}
