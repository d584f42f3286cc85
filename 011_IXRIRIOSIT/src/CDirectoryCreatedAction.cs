using System;
using System.IO;
using IXRIRIO.ResourceManager;

namespace IXRIRIO.SIT
{
    /// <summary>
    /// This class is used to store information about which directories
    /// have been added (need to be removed on uninstall)
    /// </summary>
    public class CDirectoryCreatedAction:IUninstallAction
    {
        private CLanguageResourceManager m_rm;
        /// <summary>
        /// Names that hold a single folder name: no backslash is allowed, as the constructor
        /// enforces.
        /// </summary>
        private string m_strDirecotry = "";
        private string m_strBaseDirectory = "";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_strDirectory">The newly created directory</param>
        /// <param name="a_strBaseDirectory">Base directory for a_strDirectory</param>
        /// <param name="a_rm">LanguageResourceManager (used to display text)</param>
        public CDirectoryCreatedAction(string a_strDirectory,
            string a_strBaseDirectory,CLanguageResourceManager a_rm)
        {
            CInstallLog.writeLogLine("CDirectoryCreatedAction created:" + a_strBaseDirectory + " , " + a_strDirectory);
            m_rm = a_rm;
            m_strDirecotry = a_strDirectory;
            m_strBaseDirectory = a_strBaseDirectory;
            if (m_strDirecotry.EndsWith("\\"))
            {
                m_strDirecotry = m_strDirecotry.Substring(0, m_strDirecotry.Length - 1);
            }
            if (m_strBaseDirectory.EndsWith("\\"))
            {
                m_strBaseDirectory = m_strBaseDirectory.Substring(0, m_strBaseDirectory.Length - 1);
            }
            if (m_strDirecotry.IndexOf("\\") >= 0)
            {
                throw new ArgumentException("Im Directory sind keine \\ erlaubt.");
            }
        }

        public virtual void setUninstallPath(string a_strUninstallPath)
        {

        }



        /// <summary>
        /// Deletes the created directory and its empty parent directories
        /// (also called by 'CAddUninstallManager.uninstallPossibleActions').
        /// </summary>
        /// <returns>'true' if this action could be performed and
        /// should not be remembered anymore</returns>
        public bool uninstall()
        {
            // Starting at the created folder, each empty parent folder up the chain is removed in
            // turn. The loop stops at the first folder that is missing or not empty, or at the
            // root.
            string strDir = Path.Combine(m_strBaseDirectory, m_strDirecotry);
            bool bRet = false;
            bool bRepeat;
            do
            {
                bRepeat = false;
                if (!Directory.Exists(strDir))
                {
                    break;
                }
                if (!isDirectoryEmpty(strDir))
                {
                    CInstallLog.writeLogLine("unable to delete directory:" + strDir + ". It is not empty.");
                    break;
                }
                CInstallLog.writeLogLine("deleting directory:" + strDir);
                try
                {
                    Directory.Delete(strDir, false);
                }
                catch (Exception e)
                {
                    CInstallLog.writeLogLine("deleting directory exception:" + e.Message);
                    CMoveFileEx.DeleteFile(strDir);
                    System.Windows.Forms.MessageBox.Show("CDirectoryCreated uninstall" + strDir+"\r\nException:\r\n"+e.ToString());
                }
                // The loop continues upward even when Directory.Delete failed and the delete was
                // only scheduled.
                bRepeat = true;
                bRet = true;
                DirectoryInfo parent = Directory.GetParent(strDir);
                if (parent == null)
                {
                    break;
                }
                strDir = parent.FullName;
            } while (bRepeat);

            // Returns true if at least one folder was deleted or scheduled. Returns false if the
            // folder is already gone or not empty, so that case stays remembered.
            return bRet;
        }

        /// <param name="a_strDirectory">Directory to check, whether or not it is
        /// empty</param>
        /// <returns>true if the directory is empty, false otherwise</returns>
        public bool isDirectoryEmpty(string a_strDirectory)
        {
            if (Directory.GetFiles(a_strDirectory).Length != 0)
            {
                return false;
            }
            if (Directory.GetDirectories(a_strDirectory).Length != 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks whether the created directory is empty or will be empty after rebooting.
        /// </summary>
        /// <returns>true if the directory is empty or will be empty after rebooting, false otherwise</returns>
        public bool isOrWillBeDirectoryEmpty()
        {
            // A missing folder gives false, so it is not scheduled for deletion.
            if (!Directory.Exists(m_strBaseDirectory + "\\" + m_strDirecotry))
            {
                return false;
            }
            foreach (string strFile in Directory.GetFiles(m_strBaseDirectory + "\\" + m_strDirecotry))
            {
                if (!CMoveFileEx.willBeDeleted(strFile))
                {
                    return false;
                }
            }
            foreach (string strSubDir in Directory.GetDirectories(m_strBaseDirectory + "\\" + m_strDirecotry))
            {
                if (!CMoveFileEx.willBeDeleted(strSubDir))
                {
                    return false;
                }
            }
            return true;
        }

        public virtual int uninstallSortId
        {
            get
            {
                return 10000;
            }
        }

        public virtual string getUninstallText()
        {
            return m_rm.getString("strDeleteDirectory").Replace("$dir$", m_strDirecotry);
        }

        public string baseDirectroy
        {
            get
            {
                return m_strBaseDirectory;
            }
        }

        public string direcotry
        {
            get
            {
                return m_strDirecotry;
            }
        }

    }
}
