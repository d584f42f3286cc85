/*
 * Registers and unregisters one COM server file by running RegSvr32 silently, as a step in the
 * installer's install and uninstall action lists. The directory is stored with placeholder tokens
 * such as %INSTALL_PATH%, which setInstallPath or setUninstallPath must replace before install or
 * uninstall builds the command line from directory, backslash and file name. Both directions block
 * until RegSvr32 exits. The action reports sort id 500 for installing and 100 for uninstalling,
 * and its progress texts come from the language resource manager with $fileName$ filled in.
 */
using System;
using System.Diagnostics;
using IXRIRIO.ResourceManager;
namespace IXRIRIO.SIT
{
	public class CRegsiterComServerAction : IInstallAction, IUninstallAction
	{
		private string m_strFileName;
		/// <summary>
		/// May still contain placeholder tokens until a set…Path call rewrites it in place; once a
		/// token is replaced, later calls find nothing left to replace.
		/// </summary>
		private string m_strDirectory;
		private CLanguageResourceManager m_rm;
		private TPlatform m_platform;
		public CRegsiterComServerAction(string a_strFilename, string a_strDirectory, CLanguageResourceManager a_rm, TPlatform a_platform)
		{
			m_rm = a_rm;
			m_strFileName = a_strFilename;
			m_strDirectory = a_strDirectory;
			m_platform = a_platform;
		}
		public void install(CIUninstallActionCollection a_UninstallActions)
		{
			CInstallLog.writeLogLine("register COM server:" + m_strDirectory + "\\" + m_strFileName);
			// "/s" keeps RegSvr32 from showing message boxes, and the quotes keep spaces intact:
			// directory "C:\Program Files\App" and file "a.dll" give /s "C:\Program
			// Files\App\a.dll".
			ProcessStartInfo psi = new ProcessStartInfo("RegSvr32.exe", "/s \"" + m_strDirectory + "\\" + m_strFileName + "\"");
			psi.CreateNoWindow = true;
			psi.UseShellExecute = true;							//sonst falsches directory gesetzt
			psi.WorkingDirectory = m_strDirectory;
			psi.WindowStyle = ProcessWindowStyle.Hidden;
			Process p = Process.Start(psi);
			p.WaitForExit();
		}
		public void setInstallPath(string a_strInstallPath)
		{
			// Dropping one trailing backslash keeps a template such as "%INSTALL_PATH%\bin" from
			// turning into "C:\App\\bin".
			if(a_strInstallPath.EndsWith("\\"))
				a_strInstallPath = a_strInstallPath.Substring(0, a_strInstallPath.Length-1);
			m_strDirectory = m_strDirectory.Replace("%INSTALL_PATH%", a_strInstallPath);
			// Only the Program Files token goes through CNative with the stored platform; the
			// other tokens use Environment.GetFolderPath directly.
			m_strDirectory = m_strDirectory.Replace("%PROGRAM_FILES%", CNative.getFolderPath(Environment.SpecialFolder.ProgramFiles, m_platform));
			m_strDirectory = m_strDirectory.Replace("%SYSTEM%", Environment.GetFolderPath(Environment.SpecialFolder.System));
			m_strDirectory = m_strDirectory.Replace("%COMMON_PROGRAMM_FILES%", Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles));
			
		}
		/// <summary>
		/// Same substitution as setInstallPath, using the uninstall path for %INSTALL_PATH%.
		/// </summary>
		public virtual void setUninstallPath(string a_strUninstallPath)
		{
			if(a_strUninstallPath.EndsWith("\\"))
				a_strUninstallPath = a_strUninstallPath.Substring(0, a_strUninstallPath.Length-1);
			m_strDirectory = m_strDirectory.Replace("%INSTALL_PATH%", a_strUninstallPath);
			m_strDirectory = m_strDirectory.Replace("%PROGRAM_FILES%", CNative.getFolderPath(Environment.SpecialFolder.ProgramFiles, m_platform));
			m_strDirectory = m_strDirectory.Replace("%SYSTEM%", Environment.GetFolderPath(Environment.SpecialFolder.System));
			m_strDirectory = m_strDirectory.Replace("%COMMON_PROGRAMM_FILES%", Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles));
			
		}
		public string getInstallText()
		{
			return m_rm.getString("strInstallCOM").Replace("$fileName$", m_strFileName);
		}
		public int installSortId
		{
			get
			{
				return 500;
			}
		}
		public bool uninstall()
		{
			CInstallLog.writeLogLine("unregister COM server:" + m_strDirectory + "\\" + m_strFileName);
			// "/u" switches RegSvr32 to unregistering; the method returns true whatever RegSvr32
			// does.
			ProcessStartInfo psi = new ProcessStartInfo("RegSvr32.exe", "/s /u \"" + m_strDirectory + "\\" + m_strFileName + "\"");
			psi.CreateNoWindow = true;
			psi.UseShellExecute = true;							//sonst falsches directory gesetzt
			psi.WorkingDirectory = m_strDirectory;
			psi.WindowStyle = ProcessWindowStyle.Hidden;
			Process p = Process.Start(psi);
			p.WaitForExit();
			return true;
		}
		public virtual int uninstallSortId
		{
			get
			{
				return 100;
			}
		}
		public virtual string getUninstallText()
		{
			return m_rm.getString("strUninstallCOM").Replace("$fileName$", m_strFileName);
		}
	}
}
