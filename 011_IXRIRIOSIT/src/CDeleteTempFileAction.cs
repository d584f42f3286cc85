/*
 * Deletes a file from the SITTemp folder under Program Files, the folder that CCopyFileActionTemp
 * copies into, as an install step. It then removes the folder once no files remain in it. When a
 * normal delete throws, the work is passed to CMoveFileEx.DeleteFile.
 */
using System;
using IXRIRIO.ResourceManager;
using System.IO;

namespace IXRIRIO.SIT
{
    /// <summary>
    /// This class can be used to delete a temporary created file (after
    /// uninstalling the SIT_Wizard framework from before).
    /// </summary>
    public class CDeleteTempFileAction : IInstallAction
    {
        private string m_strFilename;
        private CLanguageResourceManager m_rm;

        public string fileName
        {
            get
            {
                return m_strFilename;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_strFilename">File which should be deleted at install-time</param>
        /// <param name="a_rm">LanguageResourceManager (used to display text)</param>
        public CDeleteTempFileAction(string a_strFilename, CLanguageResourceManager a_rm)
        {
            m_rm = a_rm;
            m_strFilename = a_strFilename;
        }


        public void setInstallPath(string a_strInstallPath)
        {
            //do nothing
        }

        public void install(CIUninstallActionCollection a_addUninstallActions)
        {
            // This path must match the destination built in CCopyFileActionTemp's constructor.
            string strTempDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)+"\\SITTemp";
            if (File.Exists(strTempDir + "\\" + m_strFilename))
            {
                try
                {
                    CInstallLog.writeLogLine("deleting file:" + strTempDir + "\\" + fileName);
                    File.Delete(strTempDir + "\\" + m_strFilename);
                }
                catch (Exception e)
                {
                    CInstallLog.writeLogLine("deleting file exception:" + e.Message);
                    CMoveFileEx.DeleteFile(strTempDir + "\\" + m_strFilename);
                }
            }
            // Only files are counted here, so the folder is removed once its last file is gone. A
            // failed Directory.Delete is passed on to CMoveFileEx.DeleteFile.
            if (Directory.GetFiles(strTempDir).Length == 0)
            {
                try
                {
                    CInstallLog.writeLogLine("deleting directory:" + strTempDir);
                    Directory.Delete(strTempDir);
                }
                catch (Exception e)
                {
                    CInstallLog.writeLogLine("deleting directory exception:" + e.Message);
                    CMoveFileEx.DeleteFile(strTempDir);
                }
            }
        }

        public virtual string getInstallText()
        {
            return m_rm.getString("strDeleteTempFile").Replace("$fileName$", fileName);
        }



        public virtual int installSortId
        {
            get
            {
                // int.MaxValue is the largest possible sort id, above every other install sort id
                // shown here.
                return int.MaxValue;
            }
        }
    }
}
