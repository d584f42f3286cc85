/*
 * Installs one file by copying it from a module into a destination directory, whose path may
 * contain placeholders resolved by setInstallPath or setUninstallPath. install creates every
 * missing directory on the way, reporting each new one to the caller as a CDirectoryCreatedAction
 * unless the file is marked to keep. It then copies the file and its date. If the direct copy
 * throws, it writes a uniquely named temporary copy beside the target and hands it to
 * CMoveFileEx.MoveFileEx. uninstall deletes the file and always reports success.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using IXRIRIO.ResourceManager;

namespace IXRIRIO.SIT
{
    /// <summary>
    /// This class can be used to move files there location. It is also used
    /// in conjuntion with the class CLoadFile.
    /// </summary>
    public class CCopyFileAction : CCopyFileActionBase, IUninstallAction, IInstallAction
    {
        /// <summary>
        /// The target directory is stored without a trailing backslash, and the file name is
        /// appended with a single "\\".
        /// </summary>
        protected string m_strDestination = "";
        protected string m_strModuleName = "";
        /// <summary>
        /// When set, install records no directory-created actions, so the directories it creates
        /// are not listed for removal.
        /// </summary>
        private bool m_bKeep;
        private TPlatform m_platform;

        protected IXRIRIO.ResourceManager.CLanguageResourceManager m_rm;

        protected CCopyFileAction()
        {

        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_strFilename">Filename to be moved.</param>
        /// <param name="a_strDest">Directory where to move the file</param>
        /// <param name="a_strModuleName">Module where file was loaded from</param>
        /// <param name="a_rm">LanguageResourceManager (used to display text)</param>
        /// <param name="a_bKeep">Keep this file even after uninstalling</param>
        public CCopyFileAction(string a_strFilename,
            string a_strDest,
            string a_strModuleName,
            CLanguageResourceManager a_rm,
            bool a_bKeep,
            TPlatform a_platform)
        {
            m_bKeep = a_bKeep;
            m_rm = a_rm;
            m_strModuleName = a_strModuleName;
            fileName = a_strFilename;
            m_strDestination = a_strDest;
            // The trailing backslash is stripped, so "C:\\Dir\\" and "C:\\Dir" end in the same
            // path.
            if (m_strDestination.EndsWith("\\"))
            {
                m_strDestination = m_strDestination.Substring(0, m_strDestination.Length - 1);
            }
            // The file name must be a bare name; a subfolder belongs in a_strDest.
            if (a_strFilename.IndexOf("\\") >= 0)
            {
                throw new ArgumentException("Filename should not contain \\.");
            }
            this.m_platform = a_platform;
        }

        public virtual void setInstallPath(string a_strInstallPath)
        {
            if (a_strInstallPath.EndsWith("\\"))
            {
                a_strInstallPath = a_strInstallPath.Substring(0, a_strInstallPath.Length - 1);
            }
            // Replace only changes tokens still present, so once a placeholder is resolved by this
            // method or setUninstallPath, later calls leave it as it is.
            m_strDestination = m_strDestination.Replace("%INSTALL_PATH%",
                a_strInstallPath);
            m_strDestination = m_strDestination.Replace("%PROGRAM_FILES%",
                CNative.getFolderPath(Environment.SpecialFolder.ProgramFiles, this.m_platform));
            m_strDestination = m_strDestination.Replace("%SYSTEM%",
                Environment.GetFolderPath(Environment.SpecialFolder.System));
            // The placeholder is spelled %COMMON_PROGRAMM_FILES%, with a double M, and destination
            // strings must use that exact spelling.
            m_strDestination = m_strDestination.Replace("%COMMON_PROGRAMM_FILES%",
                Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles));
        }
        /// <summary>
        /// Resolves the same placeholders as setInstallPath, so an action rebuilt for uninstall
        /// points at the same file.
        /// </summary>
        public virtual void setUninstallPath(string a_strUninstallPath)
        {
            if (a_strUninstallPath.EndsWith("\\"))
            {
                a_strUninstallPath = a_strUninstallPath.Substring(0, 
                    a_strUninstallPath.Length - 1);
            }
            m_strDestination = m_strDestination.Replace("%INSTALL_PATH%",
                a_strUninstallPath);
            m_strDestination = m_strDestination.Replace("%PROGRAM_FILES%",
                CNative.getFolderPath(Environment.SpecialFolder.ProgramFiles, this.m_platform));
            m_strDestination = m_strDestination.Replace("%SYSTEM%",
                Environment.GetFolderPath(Environment.SpecialFolder.System));
            m_strDestination = m_strDestination.Replace("%COMMON_PROGRAMM_FILES%",
                Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles));
        }

        /// <summary>
        /// The 64 KB buffer is static, so every instance shares it, and its length also sets the
        /// FileStream buffer size.
        /// </summary>
        static byte[] m_copyBuffer = new byte[65536];


        public virtual void install(CIUninstallActionCollection a_AddUninstallActions)
        {
            // For "C:\\A\\B" the parts are "C:", "A" and "B", so strName grows to "C:\\",
            // "C:\\A\\" and then "C:\\A\\B\\". If only A is missing, the recorded action is (A,
            // "C:\\").
            string[] astrParts = m_strDestination.Split(new char[] { '\\' });

            string strName = "";

            foreach (string strPart in astrParts)
            {
                string strParent = strName;
                strName += strPart + "\\";
                if (!Directory.Exists(strName))
                {
                    if (!m_bKeep)
                    {
                        a_AddUninstallActions.Add(new CDirectoryCreatedAction(strPart,
                        strParent, m_rm));
                    }
                    // The action is recorded just before the directory is created, and only for
                    // directories that did not already exist.
                    Directory.CreateDirectory(strName);
                    CInstallLog.writeLogLine("creating Directory:" + strName);
                }
            }

            Stream stream = null;
            FileStream targetStream = null;
            try
            {
                DateTime dtDate;
                // dtDate receives the date from the module and is later applied to the copied
                // file.
                stream = CLoadFile.loadFile(fileName, m_strModuleName, out dtDate);

                // FileMode.Create overwrites an existing target, and FileShare.None keeps it
                // locked while the copy runs.
                targetStream = new FileStream(Path.Combine(m_strDestination,
                        fileName),
                        FileMode.Create,
                        FileAccess.Write,
                        FileShare.None,
                        m_copyBuffer.Length);
                CInstallLog.writeLogLine("copy file:" + fileName + "," + m_strModuleName + " to " + m_strDestination + "\\" + fileName);
                while (true)
                {
                    int iSize = m_copyBuffer.Length;
                    if (iSize == 0)
                    {
                        break;
                    }
                    // Reads run until Read returns 0, which marks the end of the source stream.
                    int iReadSize = stream.Read(
                        m_copyBuffer, 0, iSize);
                    if (iReadSize == 0)
                    {
                        break;
                    }
                    if (iReadSize < 0)
                    {
                        throw new IOException("Datei " + fileName + " konnte nicht gelesen werden.");
                    }
                    targetStream.Write(m_copyBuffer, 0, iReadSize);
                }

                stream.Close();
                targetStream.Close();

                // Failing to set the timestamps is only logged; the copied file stays in place.
                try
                {
                    File.SetLastWriteTime(Path.Combine(m_strDestination,
                        fileName), dtDate);

                    File.SetLastAccessTime(Path.Combine(m_strDestination,
                        fileName), dtDate);

                    File.SetCreationTime(Path.Combine(m_strDestination,
                        fileName), dtDate);
                }
                catch (Exception e)
                {
                    //don't worry if there is an exception (for example: Vista: no admin priveliges)
                    CInstallLog.writeLogLine("copy file exception while setting File-Date/Time:" + e.Message);
                }
            }
            catch (Exception e)
            {
                // Any failure in the direct copy lands here, for example when the target cannot be
                // opened. The source is loaded again because the first stream may already be
                // partly read or closed.
                CInstallLog.writeLogLine("copy file exception:" + e.Message);
                if (targetStream != null)
                {
                    targetStream.Close();
                }
                if (stream != null)
                {
                    stream.Close();
                }

                // A GUID suffix gives a temporary name in the same directory that cannot clash
                // with the target, for example "a.dll_<guid>".
                string strTempFileName = m_strDestination + "\\" + fileName 
                    + "_" + Guid.NewGuid().ToString();

                DateTime dtDate;
                stream = CLoadFile.loadFile(fileName, m_strModuleName, out dtDate);

                targetStream = new FileStream(strTempFileName,
                        FileMode.Create,
                        FileAccess.Write,
                        FileShare.None,
                        m_copyBuffer.Length);
                CInstallLog.writeLogLine("copy file to temp (in exception):" + strTempFileName);
                while (true)
                {
                    int iSize = m_copyBuffer.Length;
                    if (iSize == 0)
                    {
                        break;
                    }
                    int iReadSize = stream.Read(
                        m_copyBuffer, 0, iSize);
                    if (iReadSize == 0)
                    {
                        break;
                    }
                    if (iReadSize < 0)
                    {
                        throw new IOException("Datei " + fileName + " konnte nicht gelesen werden.");
                    }
                    targetStream.Write(m_copyBuffer, 0, iReadSize);
                }

                stream.Close();
                targetStream.Close();
                File.SetLastWriteTime(strTempFileName, dtDate);

                File.SetLastAccessTime(strTempFileName, dtDate);

                File.SetCreationTime(strTempFileName, dtDate);

                // The temporary copy is handed to CMoveFileEx.MoveFileEx to take the target's
                // name; an exception on this fallback path leaves install.
                CMoveFileEx.MoveFileEx(strTempFileName, m_strDestination + "\\" + fileName);
            }
        }



        /// <summary>
        /// Returns true even when the delete had to go through CMoveFileEx.DeleteFile, so
        /// CAddUninstallManager never keeps this action for a later pass.
        /// </summary>
        public virtual bool uninstall()
        {
            if (File.Exists(m_strDestination + "\\" + fileName))
            {
                try
                {
                    CInstallLog.writeLogLine("deleting file:" + m_strDestination + "\\" + fileName);
                    File.Delete(m_strDestination + "\\" + fileName);
                }
                catch (Exception e)
                {
                    CInstallLog.writeLogLine("deleting file exception:" + e.Message);
                    CMoveFileEx.DeleteFile(m_strDestination + "\\" + fileName);
                }
            }
            return true;
        }
        public virtual string getInstallText()
        {
            // The localized text must contain the $fileName$ token for the name to appear.
            return m_rm.getString("strFileCopy").Replace("$fileName$", fileName);
        }

        public virtual string getUninstallText()
        {
            return m_rm.getString("strFileDelete").Replace("$fileName$", fileName);
        }
        public virtual int installSortId
        {
            // Install sort id 1; CDeleteTempFileAction uses int.MaxValue.
            get
            {
                return 1;
            }
        }

        public virtual int uninstallSortId
        {
            // Uninstall sort id 1000, lower than the 10000 used by CDirectoryCreatedAction.
            get
            {
                return 1000;
            }
        }
    }

    /// <summary>
    /// This class is just there to store the filename only they are furher
    /// used in class CCopyFileAction.
    /// </summary>
    public abstract class CCopyFileActionBase
    {
        string m_strFileName;
        public string fileName
        {
            get
            {
                return m_strFileName;
            }
            set
            {
                m_strFileName = value;
            }
        }
    }
}
