/*
 * Creates and removes one Start Menu shortcut (.lnk) as an install and uninstall action. The
 * constructor stores the shortcut path and the templates for the target, arguments and icon.
 * setInstallPath then fills in placeholders such as %INSTALL_PATH% and %WINDOWS% in the target
 * directory, icon path and arguments, so it must run before install. install resolves %PROGRAMS%
 * through getPath, creates any missing folders and records one CDirectoryCreatedAction for each
 * new folder. It then writes the shortcut, on a UI control's thread when a control is given.
 * uninstall and the two text methods resolve the same path again through getPath.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Text;
using SIT;
using IXRIRIO.ResourceManager;

using MSjogren.Samples.ShellLink;

namespace IXRIRIO.SIT
{    
    public class CStartMenuEntry : IInstallAction, IUninstallAction
    {        
        /// <summary>
        /// Has the same signature as createShortCut, so that method can be handed to
        /// Control.Invoke.
        /// </summary>
        private delegate void createShortCutDelegate(string a_strFilename);
        public CStartMenuEntry(Control a_InvokeControl, string a_strShortCutPath, string a_strTargetDirectory, string a_strTargetFile, string a_strParams, string a_strIconTargetPath, int a_nIconIndex, CLanguageResourceManager a_rm, TPlatform a_platform)
        {
            m_rm = a_rm;
            m_strShortCutPath = a_strShortCutPath;
            m_strTargetDirectory = a_strTargetDirectory;
            m_strTargetFile = a_strTargetFile;
            m_strParams = a_strParams;
            m_platform = a_platform;
            m_strIconTargetPath = a_strIconTargetPath;
            // With no icon path given, the icon comes from the target file itself. For example,
            // directory "%INSTALL_PATH%" and file "app.exe" give "%INSTALL_PATH%\app.exe", and
            // setInstallPath later resolves that placeholder.
            if (m_strIconTargetPath==null || m_strIconTargetPath == "")
            {                
                m_strIconTargetPath = m_strTargetDirectory + "\\" + m_strTargetFile;
            }
            m_nIconIndex = a_nIconIndex;
            m_InvokeControl = a_InvokeControl;
        }
        
        public void install(CIUninstallActionCollection a_AddUninstallActions)
        {
            string strPath = getPath();
            
            // A path without any backslash has no folder part, so no folder is created and no
            // shortcut is written.
            int nLastIndex = strPath.LastIndexOf("\\");
            if (nLastIndex < 0)
                return;
            string strFilename = strPath.Substring(nLastIndex+1);
            
            strPath = strPath.Substring(0, nLastIndex);
           
            // Walks the folder part one segment at a time: "C:\Menu\Tools" gives "C:\", then
            // "C:\Menu\", then "C:\Menu\Tools\". Only segments that do not exist yet are recorded
            // and created, outermost first, each with its parent path as built so far.
            string[] directories = strPath.Split('\\');
            strPath = "";
            foreach (string directory in directories)
            {
                string strParent = strPath;
                strPath = strPath + directory + "\\";
                if (!Directory.Exists(strPath)) 
                {
                    // The uninstall record is added before CreateDirectory runs, so it is already
                    // in the collection if creating the folder throws.
                    a_AddUninstallActions.Add(new CDirectoryCreatedAction(directory, strParent, m_rm));
                    Directory.CreateDirectory(strPath);
                }
            }
            
            string strFilepath = strPath + "\\" + strFilename + ".lnk";

            // Without a control, the shortcut is written on the calling thread. With one,
            // Control.Invoke runs createShortCut on the control's thread and blocks until it
            // returns.
            if (m_InvokeControl == null)
            {
                createShortCut(strFilepath);
            }
            else
            {
                m_InvokeControl.Invoke(new createShortCutDelegate(createShortCut), new object[] { strFilepath });
            }                       
        }

        private void createShortCut(string a_strFilename)
        {
            CInstallLog.writeLogLine("creating start menu link:" + a_strFilename + " Arguments=" + m_strParams + " WorkingDirectory=" + m_strTargetDirectory + " Path=" + m_strTargetDirectory + "\\" + m_strTargetFile + " IconTargetPath=" + m_strIconTargetPath + " IconIndex="+m_nIconIndex.ToString());
            // Only InvalidCastException is caught here; it is logged and shown to the user instead
            // of stopping the install. Any other exception from the shell link reaches the caller.
            try
            {
                ShellShortcut scStartMenuEntry = new ShellShortcut(a_strFilename);
                scStartMenuEntry.Arguments        = m_strParams;
                scStartMenuEntry.WorkingDirectory = m_strTargetDirectory;
                scStartMenuEntry.Path      = m_strTargetDirectory + "\\" + m_strTargetFile;
                scStartMenuEntry.IconIndex = m_nIconIndex;
                scStartMenuEntry.IconPath  = m_strIconTargetPath;
                scStartMenuEntry.Save();
            }
            catch (InvalidCastException)
            {
                //dirty workaround for a cutomer with Win2000
                CInstallLog.writeLogLine("dirty workaround for a cutomer with Win2000, InvalidCastException at creating start menu link.");
                MessageBox.Show("Failed to create Start Menu Shortcut:" + a_strFilename, "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }            
        }
      
        public void setInstallPath(string a_strInstallPath)
        {
            // Trims one trailing separator so that "%INSTALL_PATH%\app.exe" does not get a doubled
            // backslash. For example, "C:\Prog\" becomes "C:\Prog".
            if (a_strInstallPath.EndsWith("\\"))
            {
                a_strInstallPath = a_strInstallPath.Substring(0, a_strInstallPath.Length - 1);
            }
            
            //there are some anymore params and this gets (hopefully) more generic
            string windowsPath       = System.Environment.GetFolderPath(Environment.SpecialFolder.System);
            // Drops the last 9 characters of the System folder path, so a value like
            // "C:\Windows\system32" becomes "C:\Windows"; this assumes the System folder name is
            // exactly 8 characters plus its separator. An empty System folder (Mono) stays empty.
            windowsPath              = windowsPath.Substring(0, Math.Max(0, windowsPath.Length - 9));
            
            // The placeholders are replaced in a fixed order. %PROGRAM_FILES% comes from
            // CNative.getFolderPath for the stored platform, and the others come from
            // Environment.GetFolderPath. The shortcut path and target file name are left unchanged
            // here.
            m_strTargetDirectory = 
                m_strTargetDirectory.Replace("%INSTALL_PATH%", a_strInstallPath).Replace(
                    "%PROGRAM_FILES%", CNative.getFolderPath(System.Environment.SpecialFolder.ProgramFiles, m_platform)).Replace(
                        "%COMMON_PROGRAMM_FILES%", System.Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles)).Replace(
                            "%SYSTEM%", System.Environment.GetFolderPath(Environment.SpecialFolder.System)).Replace(
                                "%WINDOWS%", windowsPath);
            
            m_strIconTargetPath = 
                m_strIconTargetPath.Replace("%INSTALL_PATH%", a_strInstallPath).Replace(
                    "%PROGRAM_FILES%", CNative.getFolderPath(System.Environment.SpecialFolder.ProgramFiles, m_platform)).Replace(
                        "%COMMON_PROGRAMM_FILES%", System.Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles)).Replace(
                            "%SYSTEM%", System.Environment.GetFolderPath(Environment.SpecialFolder.System)).Replace(
                                "%WINDOWS%", windowsPath);
            
            // Arguments get the same substitutions, so "/dir=%INSTALL_PATH%" becomes
            // "/dir=C:\Prog" when the trimmed install path is "C:\Prog".
            m_strParams = 
                m_strParams.Replace("%INSTALL_PATH%", a_strInstallPath).Replace(
                    "%PROGRAM_FILES%", CNative.getFolderPath(System.Environment.SpecialFolder.ProgramFiles, m_platform)).Replace(
                        "%COMMON_PROGRAMM_FILES%", System.Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles)).Replace(
                            "%SYSTEM%", System.Environment.GetFolderPath(Environment.SpecialFolder.System)).Replace(
                                "%WINDOWS%", windowsPath);                    
        }
        
        /// <summary>
        /// Does nothing, because uninstall finds the shortcut from m_strShortCutPath alone.
        /// </summary>
        public virtual void setUninstallPath(string a_strUninstallPath)
        {            
            return;
        }
        
        public string getInstallText()
        {
            string strPath = getPath();
            
            // With no backslash, LastIndexOf returns -1 and Substring(0) yields the whole path.
            // Otherwise only the last segment, such as "Tools" from "...\Menu\Tools", replaces
            // $menu$ in the localized text.
            int nLastIndex = strPath.LastIndexOf("\\");
            string strMenu = strPath.Substring(nLastIndex+1);
            
            return m_rm.getString("strInstallStartMenu").Replace("$menu$", strMenu);
        }

        /// <summary>
        /// A fixed ordering value for this action among install actions; the uninstall counterpart
        /// returns 500.
        /// </summary>
        public int installSortId { get { return 300; } }
        
        public bool uninstall()
        {  
            // Only the .lnk file is deleted, and only if it exists; the method returns true in
            // every case. Folders made during install are covered by the CDirectoryCreatedAction
            // entries recorded at that time.
            string path = getPath() + ".lnk";
            if (File.Exists(path))
            {
                CInstallLog.writeLogLine("deleting start menu entry:" + path);
                File.Delete(path);                
            }
            return true;
        }
       
        public virtual string getUninstallText()
        {
            string strPath = getPath();
       
            int nLastIndex = strPath.LastIndexOf("\\");
            string strMenu = strPath.Substring(nLastIndex+1);
            
            return m_rm.getString("strUninstallStartMenu").Replace("$menu$",strMenu);            
        }
        
        private string getPath()
        {
            string strPath = m_strShortCutPath;
            
            // On platforms other than NT, %PROGRAMS% becomes the current user's Programs folder.
            // On NT it becomes the all-users Programs folder, read through SHGetFolderPathW into a
            // 512-character buffer.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                strPath = strPath.Replace("%PROGRAMS%",System.Environment.GetFolderPath(Environment.SpecialFolder.Programs));
            }
            else
            {
                StringBuilder value = new StringBuilder(512);               
                SHGetFolderPathW(IntPtr.Zero, CSIDL_COMMON_PROGRAMS, IntPtr.Zero, SHGFP_TYPE_CURRENT, value);                
                strPath = strPath.Replace("%PROGRAMS%", value.ToString());
            }
            
            return strPath;
        }

        public virtual int uninstallSortId { get { return 500; } }

        const int CSIDL_COMMON_PROGRAMS = 0x0017; //used to render Common Start Menu path
        const int CSIDL_PROGRAMS = 0x0002; //used to render Start Menu path
        const uint SHGFP_TYPE_CURRENT = 0;  //current path, not just default path
        [DllImport("Shfolder.dll", CharSet = CharSet.Unicode)]
        private static extern int SHGetFolderPathW(IntPtr owner, int nFolder, IntPtr hTolken, uint dwFlags, [Out] StringBuilder pszPath);
                
        /// <summary>
        /// Still holds %PROGRAMS% after setInstallPath, since getPath resolves it again on every
        /// call.
        /// </summary>
        private string   m_strShortCutPath;
        private string   m_strTargetDirectory;
        private string   m_strTargetFile;
        private string   m_strParams;
        private string   m_strIconTargetPath = "";
        private int      m_nIconIndex;
        private CLanguageResourceManager m_rm;
        private Control  m_InvokeControl;
        private TPlatform m_platform;
    }
}
