using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace IXRIRIO.FirmwareUpdateAddOn
{
    using IXRIRIO.BaseInterfacesAndTypes;
    using IXRIRIO.BaseResourceManager;
    using IXRIRIO.CommonWPFControls;
    using IXRIRIO.CommonWPFControls.Wizard;
    using IXRIRIO.CoreObjects;
    using IXRIRIO.TurboDataSet;
    using IXRIRIO.TV4Interfaces;

    /// <summary>
    /// Interaction logic for CNormalUpdatePage.xaml
    /// </summary>
    public partial class CNormalUpdatePage : CWizardPage
    {
        /// <summary>
        /// Language resource manager
        /// </summary>
        private CWPFLanguageResourceManager m_rm;

        /// <summary>
        /// Application remote control
        /// </summary>
        private IApplicationRemoteControl m_applicationRemoteControl;

        /// <summary>
        /// Session database
        /// </summary>
        private IBaseDatabase m_database;

        /// <summary>
        /// Giud for connecting to the device.
        /// </summary>
        private Guid m_connectGUID = Guid.NewGuid();

        /// <summary>
        /// Contains the firmware update informations
        /// </summary>
        private CTurboDataSet m_firmwareUpdateDataSet;

        /// <summary>
        /// Page for update firmware
        /// </summary>
        private CUpdateFirmwarePage m_updateFirmwarePage;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_rm">Language resource manager</param>
        /// <param name="a_database">Session database</param>
        public CNormalUpdatePage(CWPFLanguageResourceManager a_rm, IBaseDatabase a_database)
        {
            // Controls must exist before translateControl and the later Text assignments can reach
            // them.
            this.InitializeComponent();

            this.logoImageSource = this.FindResource("firmwareUpdateImage") as ImageSource;

            this.m_rm = a_rm;
            this.m_database = a_database;

            // Null if the session holds no remote control under this key; every later connect,
            // read and disconnect call then throws.
            this.m_applicationRemoteControl = this.m_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;

            this.m_rm.translateControl(this);  
            this.enterPageEvent += this.CNormalUpdatePage_enterPageEvent;
            // Stays false until the firmware version has been read back from the device, so the
            // user cannot skip to the update page early.
            this.allowMoveNext = false;

            // The update page is built here so the connection, file name and backup flag can be
            // handed to it before the wizard moves on.
            this.m_updateFirmwarePage = new CUpdateFirmwarePage(this.m_rm, this.m_database);
            this.nextPage = this.m_updateFirmwarePage;

            // The catalogue is read once per page; every lookup below goes to this data set and
            // assumes the SETTINGS, FIRMWARE_UPDATES and LANGUAGES tables exist.
            this.loadXML();
        }

        /// <summary>
        /// Loads the xml file with firmware update informations
        /// </summary>
        private void loadXML()
        {
            this.m_firmwareUpdateDataSet = new CTurboDataSet();
            string strDirectory = this.m_database.getAdditionalValue("ModuleDirectory") as string;
            // The catalogue must sit beside the module as FirmwareUpdates.xml; a null module
            // directory makes Path.Combine throw.
            this.m_firmwareUpdateDataSet.readXml(System.IO.Path.Combine(strDirectory, "FirmwareUpdates.xml"), false);
        }

        /// <summary>
        /// Provides the current connection to the device.
        /// </summary>
        /// <param name="a_bSuccessful">True if successful.</param>
        /// <param name="a_bVersionConverted">True if VarSig has been converted.</param>
        /// <param name="a_bAbortedByUser">True if communication has been aborted by user.</param>
        /// <param name="a_bAbortedByOtherCommand">True if user intervention is based on starting an other command in TV4</param>
        /// <param name="a_tag">Free transportable object.</param>
        private void connectToDeviceCallback(bool a_bSuccessful, bool a_bVersionConverted, bool a_bAbortedByUser, bool a_bAbortedByOtherCommand, object a_tag)
        {
            // An abort by another command is not handled here and falls through to the connection
            // checks.
            if (!a_bSuccessful || a_bAbortedByUser)
            {
                this.close();
                return;
            }

            IEasyCommunicationAdapter communicationAdapter = this.m_database.getAdditionalValue("EasyCommunicationAdapter") as IEasyCommunicationAdapter;
            try
            {
                IMessageBoxProvider messageBoxProvider = this.m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider;

                IRemoteClientConnection remoteClientConnection = communicationAdapter.getRemoteClientConnection();
                string strConnection = remoteClientConnection.connection;
                // Only connections whose text starts with "com" or "usb" are accepted, ignoring
                // case and surrounding blanks; the bootloader is driven over this same connection
                // string.
                if (!(strConnection.ToLowerInvariant().Trim().StartsWith("com")) && !(strConnection.ToLowerInvariant().Trim().StartsWith("usb")))
                {
                    messageBoxProvider.Show(
                    this.m_rm.getString("strWrongConnectionTypeMsg"),
                    this.m_rm.getString("strWrongConnectionTypeMsgDesc"),
                    this.m_rm.getString("strError"),
                    ProviderMessageBoxButtons.OK,
                    ProviderMessageBoxIcon.Warning,
                    ProviderMessageBoxDefaultButton.Button1);

                    this.close();
                    return;
                }
                // Stored before the local check; if that check fails the window closes anyway, so
                // the value is never used.
                this.m_updateFirmwarePage.connection = strConnection;

                // Flashing is refused over a remote connection even when the type is COM or USB.
                if (!remoteClientConnection.isLocalConnection)
                {
                    messageBoxProvider.Show(
                    this.m_rm.getString("strNotLocalConnectionMsg"),
                    this.m_rm.getString("strNotLocalConnectionMsgDesc"),
                    this.m_rm.getString("strError"),
                    ProviderMessageBoxButtons.OK,
                    ProviderMessageBoxIcon.Warning,
                    ProviderMessageBoxDefaultButton.Button1);

                    this.close();
                    return;
                }

                IBaseParameter fwParam = this.getFirmwareParameter();
                IList<IBaseTreeNode> nodes = this.m_database.currentTreeTable.getParameterTreeNodes(fwParam);
                // Reads only the firmware parameter's tree nodes, not the whole device, to get the
                // current version quickly.
                this.m_applicationRemoteControl.beginReadTreeNodes(nodes, false, false, false, false, this.firmwareReadedCallback, null);
            }
            finally
            {
                // Runs on every path, including the early returns after a message box.
                communicationAdapter.Dispose();
            }  
        }

        /// <summary>
        /// Provides the old firmware callback.
        /// </summary>
        /// <param name="a_bSuccessful">True if successful.</param>
        /// <param name="a_bVersionConverted">True if VarSig has been converted.</param>
        /// <param name="a_bAbortedByUser">True if communication has been aborted by user.</param>
        /// <param name="a_bAbortedByOtherCommand">True if user intervention is based on starting an other command in TV4</param>
        /// <param name="a_tag">Free transportable object.</param>
        private void firmwareReadedCallback(bool a_bSuccessful, bool a_bVersionConverted, bool a_bAbortedByUser, bool a_bAbortedByOtherCommand, object a_tag)
        {
            if (!a_bSuccessful || a_bAbortedByUser)
            {
                this.close();
                return;
            }

            // The connection is dropped before the update page runs, since that page opens its own
            // connection.
            this.disconnect();

            // Enabled before the check, so Next stays allowed even when no update is found; in
            // that case nextPage is null.
            this.allowMoveNext = true;
            this.checkUpdatePossibilities();
        }

        /// <summary>
        /// Checks if an update to a newer firmware version is possible
        /// </summary>
        private void checkUpdatePossibilities()
        {
            IBaseParameter fwParam = this.getFirmwareParameter();
            IList<IBaseTreeNode> nodes = this.m_database.currentTreeTable.getParameterTreeNodes(fwParam);
            string strCurrentVersion = fwParam.Value;

            // The raw parameter value must match a Version cell exactly; a negative result means
            // the catalogue does not know this firmware.
            int nUpdateLine = this.getUpdateLine(strCurrentVersion);
            if (nUpdateLine < 0)
            {
                this.showNoUpdateContent(this.m_rm.getString("strNormalUpdateTextBlockNoUpdateUnknown").Replace("$readedVersion$", fwParam.getProcessed()));
                return;
            }

            string strFile = this.getFirmwareFile(nUpdateLine);
            // A known version with an empty File cell means it is already the newest, so the
            // display version is shown instead.
            if (string.IsNullOrEmpty(strFile))
            {
                this.showNoUpdateContent(this.m_rm.getString("strNormalUpdateTextBlockNoUpdate").Replace("$currentVersion$", this.getDisplayCurrentVersion(nUpdateLine)));
                return;
            }

            this.m_ctrlUpdateReadmeGroupBox.Visibility = System.Windows.Visibility.Visible;

            this.m_ctrlUpdateToInfoTextBlock.Visibility = System.Windows.Visibility.Visible;

            this.m_ctrlUpdateFromInfoTextBlock.Text = 
                this.m_rm.getString("strNormalUpdateFromTextBlock").Replace("$currentVersion$", this.getDisplayCurrentVersion(nUpdateLine));

            this.m_ctrlUpdateToInfoTextBlock.Text =
                this.m_rm.getString("strNormalUpdateToTextBlock").Replace("$newVersion$", this.getDisplayUpdatedVersion(nUpdateLine));

            this.m_ctrlUpdateReadmeTextBlock.Text = this.getReadme(nUpdateLine);

            // Copied before the variant branch so it applies to both the single-file and the
            // variant case.
            this.m_updateFirmwarePage.needsDataBackup = this.getNeedsDataBackup(nUpdateLine);

            // The File cell may instead name a table of variants; when no such table exists it is
            // taken as a file name relative to the module directory.
            CTurboDataTable variantTable = this.m_firmwareUpdateDataSet.getTable(strFile);
            if (variantTable == null)
            {
                this.m_updateFirmwarePage.fileName = System.IO.Path.Combine(this.m_database.getAdditionalValue("ModuleDirectory") as string, strFile);
                return;
            }

            this.m_ctrlVariantStackPanel.Visibility = System.Windows.Visibility.Visible;

            int nDefaultIndex = 0;

            // Items are cleared first because this method can run again when the page is
            // re-entered.
            this.m_ctrlVariantCombobBox.Items.Clear();
            for (int i = 0; i < variantTable.rowCount; i++)
            {  
                this.m_ctrlVariantCombobBox.Items.Add(new CFileVariantEntry()
                {
                    file = variantTable.getItem("File", i),
                    description = this.getTranslatedString(variantTable.getItem("Description", i))
                });

                // The last row marked true wins; with none marked, the first row is preselected.
                if (this.getTranslatedString(variantTable.getItem("Default", i)).ToLowerInvariant().Trim() == "true")
                {
                    nDefaultIndex = i;
                }
            }
            // Setting the index raises SelectionChanged, which sets the update page's file name.
            this.m_ctrlVariantCombobBox.SelectedIndex = nDefaultIndex;
        }

        /// <summary>
        /// Sets the no update content in UI
        /// </summary>
        /// <param name="a_strText">UI text</param>
        private void showNoUpdateContent(string a_strText)
        {
            this.m_ctrlUpdateFromInfoTextBlock.Text = a_strText;
            // With nextPage null there is nothing to move on to.
            this.bottomText = "";

            this.nextPage = null;
        }

        /// <summary>
        /// Provides the firmware parameter
        /// </summary>
        /// <returns>Firmware parameter</returns>
        private IBaseParameter getFirmwareParameter()
        {
            // The SETTINGS row with ID FirmwareParameter holds the parameter index in Value after
            // one leading character.
            int nRow = this.m_firmwareUpdateDataSet.getTable("SETTINGS").findRowIndex("ID", "FirmwareParameter");
            // For example a Value of "P12" yields index 12; a missing row or a non-numeric rest
            // makes this throw.
            return this.m_database.currentParameterTable.parameters[int.Parse(this.m_firmwareUpdateDataSet.getTable("SETTINGS").getItem("Value", nRow).Substring(1))];
        }

        /// <summary>
        /// Provides the line with update information
        /// </summary>
        /// <param name="a_strRawCurrentVersion">Raw firmware version in the device</param>
        /// <returns>Line with update information</returns>
        private int getUpdateLine(string a_strRawCurrentVersion)
        {
            return this.m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").findRowIndex("Version", a_strRawCurrentVersion);
        }

        /// <summary>
        /// Provides the firmware, that contains the update
        /// </summary>
        /// <param name="a_nUpdateLine">Line with update informations</param>
        /// <returns>File, that contains the update</returns>
        private string getFirmwareFile(int a_nUpdateLine)
        {
            return this.getTranslatedString(this.m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("File", a_nUpdateLine));
        }

        /// <summary>
        /// Provides the current firmware version to display
        /// </summary>
        /// <param name="a_nUpdateLine">Line with update informations</param>
        /// <returns>Firmware version to display</returns>
        private string getDisplayCurrentVersion(int a_nUpdateLine)
        {
            return this.getTranslatedString(this.m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("DisplayCurrentVersion", a_nUpdateLine));
        }

        /// <summary>
        /// Provides the updated firmware version to display
        /// </summary>
        /// <param name="a_nUpdateLine">Line with update informations</param>
        /// <returns>Firmware version to display</returns>
        private string getDisplayUpdatedVersion(int a_nUpdateLine)
        {
            return this.getTranslatedString(this.m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("DisplayUpdatedVersion", a_nUpdateLine));
        }

        /// <summary>
        /// Provides the readme for this firmware version
        /// </summary>
        /// <param name="a_nUpdateLine">Line with update informations</param>
        /// <returns>Readme</returns>
        private string getReadme(int a_nUpdateLine)
        {
            return this.getTranslatedString(this.m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("Readme", a_nUpdateLine));
        }

        /// <summary>
        /// Returns True if this device should be read before update
        /// </summary>
        /// <param name="a_nUpdateLine">Line with update informations</param>
        /// <returns>True if this device should be read before update</returns>
        private bool getNeedsDataBackup(int a_nUpdateLine)
        {
            // Only the text "true", ignoring case and surrounding blanks, enables the backup;
            // anything else, including an empty cell, means no backup.
            return this.m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("NeedsDataBackup", a_nUpdateLine).ToLowerInvariant().Trim() == "true";
        }

        /// <summary>
        /// Provides the translated string for the current language
        /// </summary>
        /// <param name="a_strText">TurboDataSet text</param>
        /// <returns>Translated text</returns>
        private string getTranslatedString(string a_strText)
        {
            // Only texts starting with "$" are keys into the LANGUAGES table; all others are
            // returned as they are.
            if (!a_strText.StartsWith("$"))
            {
                return a_strText;
            }

            CTurboDataTable languageTable = this.m_firmwareUpdateDataSet.getTable("LANGUAGES");
            // Falls back from the current language to the "eng" column and then to column 1;
            // column 0 holds the keys.
            int nIndex = languageTable.indexOfColumn(this.m_rm.currentLanguage);
            if (nIndex < 0)
            {
                nIndex = languageTable.indexOfColumn("eng");
                if (nIndex < 0)
                {
                    nIndex = 1;
                }
            }

            // The key is looked up without its "$"; an unknown key returns the text with the "$"
            // kept.
            int nLineIndex = languageTable.findRowIndex(0, a_strText.Substring(1));
            if (nLineIndex < 0)
            {
                return a_strText;
            }

            return languageTable.getItem(nIndex, nLineIndex);
        }

        /// <summary>
        /// Closes the page
        /// </summary>
        private void close()
        {
            // Disconnects before the window closes so the device is not left connected to this
            // session.
            this.disconnect();

            Window window = (Window)(((Visual)this).getLogicalParentByType(typeof(System.Windows.Window)));
            window.Close();
        }

        /// <summary>
        /// Disconnect the device, if its connected
        /// </summary>
        private void disconnect()
        {
            // Uses the same GUID as the connect call so that exactly this connection is released.
            this.m_applicationRemoteControl.beginDisconnectFromDevice(this.m_connectGUID, null, null);
        }

        /// <summary>
        /// Enter the page
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event data</param>
        private void CNormalUpdatePage_enterPageEvent(object sender, EventArgs e)
        {
            // Connects every time the page is entered; the version read and update check follow
            // from the callbacks.
            this.m_applicationRemoteControl.beginConnectToDevice(this.m_connectGUID, this.connectToDeviceCallback, true, null);
        }

        /// <summary>
        /// Sets the hex file name in case of changing the variant
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event data</param>
        private void m_ctrlVariantCombobBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the items raises this event with no selection.
            if (this.m_ctrlVariantCombobBox.SelectedItem == null)
	        {
		        return;
	        }

            CFileVariantEntry variantEntry = (CFileVariantEntry)this.m_ctrlVariantCombobBox.SelectedItem;
            // The variant file is, like the single file, relative to the module directory.
            this.m_updateFirmwarePage.fileName = System.IO.Path.Combine(this.m_database.getAdditionalValue("ModuleDirectory") as string, variantEntry.file);
        }
    }
}
