/*
 * Handles a data file flagged with the TURBODATASET option. At install time, if the file is larger
 * than 128 KB, it parses the file through CTurboDataSet.readXml with its second argument true; the
 * log calls this step creating the temp file. At uninstall time it deletes the ".tmp" sibling of
 * the data file. The destination may still hold %...% placeholders when the action is constructed,
 * so setInstallPath or setUninstallPath must run before install or uninstall, because both build
 * their paths from m_strDestination. Both hooks return fixed sort ids that order this action among
 * the other actions.
 */
using IXRIRIO.TurboDataSet;
using System;
using System.IO;
using System.Windows.Forms;

namespace IXRIRIO.SIT
{
    public class CTurboDataSetAction : CCopyFileActionBase, IUninstallAction, IInstallAction
    {
        /// <summary>
        /// 128 * 1024 = 131072 bytes. A file of this size or smaller is only opened and closed,
        /// never parsed.
        /// </summary>
        private const int SIZE_LIMIT = 128 * 1024;

        private TPlatform m_platform;
        private IXRIRIO.ResourceManager.CLanguageResourceManager m_rm;
        /// <summary>
        /// Kept without a trailing backslash so that appending "\\" + fileName gives a single
        /// separator.
        /// </summary>
        protected string m_strDestination = "";
        protected string m_strModuleName = "";

        public CTurboDataSetAction(string a_strFilename, string a_strDest, string a_strModuleName, IXRIRIO.ResourceManager.CLanguageResourceManager a_rm, TPlatform a_platform)
        {
            m_rm = a_rm;
            m_platform = a_platform;
            m_strModuleName = a_strModuleName;
            fileName = a_strFilename;
            m_strDestination = a_strDest;

            // Only one trailing backslash is removed. "C:\\App\\\\" becomes "C:\\App\\", not
            // "C:\\App".
            if (m_strDestination.EndsWith("\\"))
            {
                m_strDestination = m_strDestination.Substring(0, m_strDestination.Length - 1);
            }

            // The file name must be a bare name, because every path here is built as destination +
            // "\\" + fileName. This check runs after the fields are already assigned.
            if (a_strFilename.IndexOf("\\") >= 0)
            {
                throw (new System.ArgumentException("Filename should not contain \\."));
            }
        }

        /// <summary>
        /// Each Replace swaps every occurrence of its placeholder. Example: "%INSTALL_PATH%\\Data"
        /// with "C:\\App\\" gives "C:\\App\\Data". Once a placeholder is replaced it is gone, so a
        /// later call to this method or setUninstallPath leaves the path unchanged.
        /// </summary>
        public virtual void setInstallPath(string a_strInstallPath)
        {
            if (a_strInstallPath.EndsWith("\\"))
            {
                a_strInstallPath = a_strInstallPath.Substring(0, a_strInstallPath.Length - 1);
            }
            m_strDestination = m_strDestination.Replace("%INSTALL_PATH%", a_strInstallPath);
            // Program Files is looked up through CNative for this action's platform. %SYSTEM% and
            // %COMMON_PROGRAMM_FILES% come straight from Environment.
            m_strDestination = m_strDestination.Replace("%PROGRAM_FILES%", CNative.getFolderPath(System.Environment.SpecialFolder.ProgramFiles, m_platform));
            m_strDestination = m_strDestination.Replace("%SYSTEM%", System.Environment.GetFolderPath(System.Environment.SpecialFolder.System)); ;
            m_strDestination = m_strDestination.Replace("%COMMON_PROGRAMM_FILES%", System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles));
        }

        /// <summary>
        /// Does the same substitution as setInstallPath, with the uninstall path taking the place
        /// of %INSTALL_PATH%.
        /// </summary>
        public virtual void setUninstallPath(string a_strUninstallPath)
        {
            if (a_strUninstallPath.EndsWith("\\"))
            {
                a_strUninstallPath = a_strUninstallPath.Substring(0, a_strUninstallPath.Length - 1);
            }
            m_strDestination = m_strDestination.Replace("%INSTALL_PATH%", a_strUninstallPath);
            m_strDestination = m_strDestination.Replace("%PROGRAM_FILES%", CNative.getFolderPath(System.Environment.SpecialFolder.ProgramFiles, m_platform));
            m_strDestination = m_strDestination.Replace("%SYSTEM%", System.Environment.GetFolderPath(System.Environment.SpecialFolder.System)); ;
            m_strDestination = m_strDestination.Replace("%COMMON_PROGRAMM_FILES%", System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles));
        }

        /// <summary>
        /// Every exception, including a missing file or a parse error, is logged and swallowed, so
        /// a failure here never stops the installation.
        /// </summary>
        public virtual void install(CIUninstallActionCollection a_AddUninstallActions)
        {
            try
            {
                // The stream is opened only to read Length. FileShare.Read lets readXml open the
                // same file for reading while this handle is still held.
                FileStream stream = File.Open(m_strDestination + "\\" + fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                if (stream.Length > SIZE_LIMIT)
                {
                    CInstallLog.writeLogLine("creating TurboDataSet temp file:" + m_strDestination + "\\" + fileName);
                    CTurboDataSet dataset = new CTurboDataSet();
                    dataset.readXml(m_strDestination + "\\" + fileName, true);
                }
                stream.Close();
            }
            catch (Exception e)
            {
                    CInstallLog.writeLogLine("creating TurboDataSet temp file exception:" + e.Message);
            }
        }

        /// <summary>
        /// The temp name replaces the text after the last dot. "data.xml" becomes "data.tmp", and
        /// "data.v1.xml" becomes "data.v1.tmp". A name without a dot makes Substring throw
        /// ArgumentOutOfRangeException, because LastIndexOf returns -1.
        /// </summary>
        public virtual bool uninstall()
        {
            string strTempFileName = fileName.Substring(0, fileName.LastIndexOf(".")) + ".tmp";
            if (File.Exists(m_strDestination + "\\" + strTempFileName))
            {
                try
                {
                    CInstallLog.writeLogLine("deleting TurboDataSet temp file:" + m_strDestination + "\\" + strTempFileName);
                    File.Delete(m_strDestination + "\\" + strTempFileName);
                }
                catch (Exception e)
                {
                    CInstallLog.writeLogLine("deleting TurboDataSet temp file exception:" + e.Message);
                    // If File.Delete throws, for example because the file is in use, the path is
                    // handed to CMoveFileEx.DeleteFile as a second attempt. The method returns
                    // true either way.
                    CMoveFileEx.DeleteFile(m_strDestination + "\\" + strTempFileName);
                }
            }
            return true;
        }

        public virtual string getInstallText()
        {
            // Inserts the file name into the main application's resource text at the $fileName$
            // token.
            return m_rm.getString("strTurboDataSetCreate").Replace("$fileName$", fileName);
        }

        public virtual string getUninstallText()
        {
            return m_rm.getString("strTurboDataSetDelete").Replace("$fileName$", fileName);
        }

        /// <summary>
        /// A fixed ordering key for this action when installing. The uninstall key of 102 is
        /// separate.
        /// </summary>
        public virtual int installSortId
        {
            get
            {
                return 2;
            }
        }

        public virtual int uninstallSortId
        {
            get
            {
                return 102;
            }
        }
    }
}
