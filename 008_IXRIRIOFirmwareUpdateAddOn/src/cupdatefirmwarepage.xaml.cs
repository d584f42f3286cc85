using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.ComponentModel;

namespace IXRIRIO.FirmwareUpdateAddOn
{
    using IXRIRIO.TV4Interfaces;

    using IXRIRIO.CommonWPFControls.Wizard;
    using IXRIRIO.BaseResourceManager;
    using IXRIRIO.FLoad2BaseLib;
    using System.Windows.Threading;
    using IXRIRIO.FLoad2Logic;
    using IXRIRIO.CommonWPFControls;
    using IXRIRIO.PureBaseTools;
    using IXRIRIO.CoreObjects;

    /// <summary>
    /// Page for update the device firmware
    /// </summary>
    public partial class CUpdateFirmwarePage : CWizardPage
    {
        /// <summary>
        /// Language resource manager
        /// </summary>
        private CWPFLanguageResourceManager m_rm;

        /// <summary>
        /// Session database
        /// </summary>
        private IBaseDatabase m_database;

        /// <summary>
        /// Message box provider
        /// </summary>
        private IMessageBoxProvider m_messageBoxProvider;

        /// <summary>
        /// The corresponding firmware controller
        /// </summary>
        private CFLoad2ControlManager m_manager = new CFLoad2ControlManager();

        /// <summary>
        /// Page with update results
        /// </summary>
        private CFinishPage m_finishPage;

        /// <summary>
        /// Timer to read progress status from activity in device communication
        /// </summary>
        private System.Windows.Threading.DispatcherTimer m_timer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// A wrapper for protect the usage of UI controls from other threads.
        /// </summary>
        private CWPFInvokeWrapper m_invoker;

        /// <summary>
        /// Application remote control
        /// </summary>
        private IApplicationRemoteControl m_applicationRemoteControl;

        /// <summary>
        /// Indicates if the device reset command is in progress
        /// </summary>
        private bool m_bResetCommand;

        /// <summary>
        /// Indicates if the update has been finished and this page can be closed
        /// </summary>
        private bool m_bAllowClose;

        /// <summary>
        /// Path to firmware to update
        /// </summary>
        public string fileName
        {
            get;
            set;
        }

        /// <summary>
        /// Device address
        /// </summary>
        public string connection
        {
            get;
            set;
        }

        /// <summary>
        /// Indicates if this firmware version needs reading of the device parameters
        /// </summary>
        public bool needsDataBackup
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_rm">Language resource manager</param>
        /// <param name="a_database">Session database</param>
        public CUpdateFirmwarePage(CWPFLanguageResourceManager a_rm, IBaseDatabase a_database)
        {
            this.InitializeComponent();

            this.logoImageSource = this.FindResource("firmwareUpdateImage") as ImageSource;

            this.m_rm = a_rm;
            this.m_rm.translateControl(this);

            this.m_database = a_database;
            // May be null if the session holds no provider under this key; every prompt on this
            // page then throws.
            this.m_messageBoxProvider = this.m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider;

            this.m_applicationRemoteControl = this.m_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;

            this.allowMoveNext = false;
            // Neither direction is allowed while flashing; Next is enabled only by moveFinish or
            // processError.
            this.allowMovePrev = false;
            this.enterPageEvent += this.CUpdateFirmwarePage_enterPageEvent;
            this.leavePageEvent += this.CUpdateFirmwarePage_leavePageEvent;

            this.m_finishPage = new CFinishPage(this.m_rm, this.m_database);
            this.nextPage = this.m_finishPage;

            // The page itself serves as the invoker that marshals device events back to the UI
            // thread.
            this.m_invoker = (CWPFInvokeWrapper)this;
            this.needsDataBackup = false;
        }

        /// <summary>
        /// Unregisters the Closing event handler
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event data</param>
        private void CUpdateFirmwarePage_leavePageEvent(object sender, EventArgs e)
        {
            Window window = (Window)(((Visual)this).getLogicalParentByType(typeof(System.Windows.Window)));
            // Detached on leaving so the finish page can close the window without the flashing
            // prompt.
            window.Closing -= new CancelEventHandler(this.CUpdateFirmwarePage_Closing);
        }

        /// <summary>
        /// After enter this page, the device update starts, if it allowed by the user
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event data</param>
        private void CUpdateFirmwarePage_enterPageEvent(object sender, EventArgs e)
        {
            // Anything but the first button, including closing the box, cancels; the default
            // button is Cancel.
            if (this.m_messageBoxProvider.Show(
                this.m_rm.getString("strUpdateNowMsg"),
                this.m_rm.getString("strUpdateNowMsgDesc"),
                this.m_rm.getString("strWarning"),
                new string[] { this.m_rm.getString("strUpdateNowButton"), this.m_rm.getString("strCancel") },
                ProviderMessageBoxIcon.Question,
                ProviderMessageBoxDefaultButton.Button2) != ProviderMessageBoxResultEx.Button1)
            {
                this.close();
                return;
            }

            Window window = (Window)(((Visual)this).getLogicalParentByType(typeof(System.Windows.Window)));
            // Hooked only after the user confirms, so cancelling here can close the window freely.
            window.Closing += new CancelEventHandler(this.CUpdateFirmwarePage_Closing);

            if (this.needsDataBackup)
            {
                // The parameters are read first and the firmware update starts from the read
                // callback; a failed read closes the wizard.
                this.startReadParameters();
            }
            else
            {
                this.startFirmwareUpdate();
            }
        }
        
        /// <summary>
        /// Interrupt the Closing event
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event data</param>
        private void CUpdateFirmwarePage_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Until the update has finished, closing asks first; only the second button lets the
            // window close.
            if (!this.m_bAllowClose)
            {
                e.Cancel = true;
                ProviderMessageBoxResultEx result = this.m_messageBoxProvider.Show(
                    this.m_rm.getString("strNotClosingMsg"),
                    this.m_rm.getString("strNotClosingMsgDesc"),
                    this.m_rm.getString("strWarning"),
                    new string[] { this.m_rm.getString("strContinueButton"), this.m_rm.getString("strAbortUpdateButton") },
                    ProviderMessageBoxIcon.Question,
                    ProviderMessageBoxDefaultButton.Button1);

                if (result == ProviderMessageBoxResultEx.Button2)
                {
                    e.Cancel = false;
                }
            }

            if (!e.Cancel)
            {
                if (this.m_manager != null)
                {
                    // On an actual close the flashing manager and the progress timer are stopped.
                    this.m_manager.Dispose();
                }
                this.m_timer.Stop();
            }
        }
        
        /// <summary>
        /// Start the firmware update
        /// </summary>
        private void startFirmwareUpdate()
        {
            try
            {
                this.m_manager.loadFirmwareFiles(new string[]{this.fileName});
                // Handlers are attached before changeCommunication so that events it raises are
                // not lost.
                this.m_manager.currentDeviceManager.communicationErrorEvent += this.currentDeviceManager_communicationErrorEvent;
                this.m_manager.currentDeviceManager.deviceChangedEvent += this.currentDeviceManager_deviceChangedEvent;

                this.m_manager.currentDeviceManager.changeCommunication(this.connection);
                this.m_manager.currentDeviceManager.firmwareUpdateFinishedEvent += this.currentDeviceManager_firmwareUpdateFinishedEvent;

                // Marks the reboot phase, in which a user abort means the device must be restarted
                // by hand.
                this.m_bResetCommand = true;
                this.m_manager.currentDeviceManager.startDeviceRebooting();

                this.m_timer.Interval = TimeSpan.FromSeconds(1);
                // Tick is attached on every call; a second call to this method would run the
                // handler twice per second.
                this.m_timer.Tick += this.m_timer_Tick;
                this.m_timer.Start();
            }
            catch (Exception exc)
            {
                this.processError(exc.Message);
                return;
            }
        }

        /// <summary>
        /// Every second this method reads the communication status and updates the UI
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event data</param>
        private void m_timer_Tick(object sender, EventArgs e)
        {
            if (this.m_manager.currentDeviceManager == null)
            {
                return;
            }

            CDeviceFunctionStatusInfo statusInfo = this.m_manager.currentDeviceManager.getDeviceFunctionStatus();
            if (statusInfo == null)
            {
                return;
            }

            if (statusInfo.errorEnum != EDeviceFunctionErrorEnum.Success)
            {
                // The timer stops on the first error so the error is reported only once.
                this.m_timer.Stop();

                if (this.m_bResetCommand && statusInfo.errorEnum == EDeviceFunctionErrorEnum.UserAbort)
                {
                    ProviderMessageBoxResultEx ret = this.m_messageBoxProvider.Show(
                        this.m_rm.getString("strRestartMsg"),
                        this.m_rm.getString("strRestartMsgDesc"),
                        this.m_rm.getString("strInformation"),
                        ProviderMessageBoxButtons.OK_Cancel,
                        ProviderMessageBoxIcon.Info,
                        ProviderMessageBoxDefaultButton.Button1);

                    // The error page follows only on OK; on Cancel the timer stays stopped and the
                    // page remains.
                    if (ret == ProviderMessageBoxResultEx.OK)
                    {
                        this.processError(this.m_rm.getString("strUserAbort"));
                    }
                }
                else
                {
                    this.processError(statusInfo.errorText);
                }
                return;
            }

            // An empty sub-function name is shown as a preparing message.
            if (statusInfo.subFunctionName == "")
            {
                this.m_ctrlSubFunctionNameTextBlock.Text = this.m_rm.getString("strPreparingUpdate");
            }
            else
            {
                this.m_ctrlSubFunctionNameTextBlock.Text = statusInfo.subFunctionName;
            }
            this.m_ctrlProgressBar.Value = statusInfo.progress;
        }

        /// <summary>
        /// In case of any error this method ends the updating process
        /// </summary>
        /// <param name="a_strError">Error message</param>
        private void processError(string a_strError)
        {
            this.m_finishPage.setErrorText(a_strError);
            // The manager is disposed before moving on so the device connection is released.
            this.m_manager.Dispose();

            this.allowMoveNext = true;
            ((CWizardControl)(((Visual)this).getLogicalParentByType(typeof(CWizardControl)))).moveNext();
        }
        
        /// <summary>
        /// Communication with device has changed.
        /// Observe CMD_START_FIRMWARE_UPDATE response, if necessary.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event data</param>
        private void currentDeviceManager_deviceChangedEvent(object sender, EventArgs e)
        {
            // This event can come from a communication thread, so errors are passed to the UI
            // thread through the invoker.
            if (this.m_manager.currentDeviceManager == null)
            {
                MethodInvoker method = new MethodInvoker(() =>
                {
                    this.processError(this.m_rm.getString("strCommunicationError"));
                });
                this.m_invoker.invoke(method);
                return;
            }

            if (!this.m_manager.currentDeviceManager.isBootloaderConnected)
            {
                MethodInvoker method = new MethodInvoker(() =>
                {
                    this.processError("Kein Gerät da bzw. kurz weg.");
                });
                this.m_invoker.invoke(method);
                return;
            }

            // Once the bootloader answers, the reboot phase is over and a user abort is no longer
            // taken as a restart request.
            this.m_bResetCommand = false;
            this.m_timer.Start();

            this.m_manager.currentDeviceManager.startFirmwareUpdate();
        }

        /// <summary>
        /// Communication error is detected.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event data</param>
        private void currentDeviceManager_communicationErrorEvent(object sender, EventArgs e)
        {
            MethodInvoker method = new MethodInvoker(() =>
            {
                this.m_timer.Stop();
                this.processError(this.m_rm.getString("strCommunicationError"));
            });
            // Queued without waiting, so the communication thread is not blocked.
            this.m_invoker.beginInvoke(method);
        }

        /// <summary>
        /// Firmware downloading was complete.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event data</param>
        void currentDeviceManager_firmwareUpdateFinishedEvent(object sender, EventArgs e)
        {
            MethodInvoker method = new MethodInvoker(() =>
            {
                this.m_timer.Stop();

                CDeviceFunctionStatusInfo deviceFunctionStatus = this.m_manager.currentDeviceManager.getDeviceFunctionStatus();
                // A failed download is still passed on to the finish page; the parameters are then
                // written back anyway when a backup was taken.
                if (deviceFunctionStatus.errorEnum != EDeviceFunctionErrorEnum.Success)
                {
                    this.m_finishPage.setErrorText(deviceFunctionStatus.errorText);
                }

                this.m_manager.Dispose();

                if (this.needsDataBackup)
                {
                    // The backed-up parameters are written to the freshly flashed device; the
                    // wizard finishes only if that works.
                    this.startWriteParameters();
                }
                else
                {
                    this.moveFinish();
                }
            });
            this.m_invoker.beginInvoke(method);
        }

        /// <summary>
        /// Successfully finish the page and move to the next page
        /// </summary>
        private void moveFinish()
        {
            this.allowMoveNext = true;
            ((CWizardControl)(((Visual)this).getLogicalParentByType(typeof(CWizardControl)))).moveNext();
        }

        /// <summary>
        /// Device parameters reading callback for firmware update preparation
        /// </summary>
        /// <param name="a_bSuccessful">True if successful.</param>
        /// <param name="a_bVersionConverted">True if VarSig has been converted.</param>
        /// <param name="a_bAbortedByuser">True if communication has been aborted by user.</param>
        /// <param name="a_bAbortedByOtherCommand">True if user intervention is based on starting an other command in TV4</param>
        /// <param name="a_tag">Free transportable object.</param>
        private void readParametersCallback(bool a_bSuccessful, bool a_bVersionConverted, bool a_bAbortedByuser, bool a_bAbortedByOtherCommand, object a_tag)
        {
            if (a_bSuccessful)
            {
                this.startFirmwareUpdate();
            }
            else
            {
                // A failed read closes the wizard before anything is flashed.
                this.close();
            }
        }

        /// <summary>
        /// Device parameters writing callback for update process
        /// </summary>
        /// <param name="a_bSuccessful">True if successful.</param>
        /// <param name="a_bVersionConverted">True if VarSig has been converted.</param>
        /// <param name="a_bAbortedByUser">True if communication has been aborted by user.</param>
        /// <param name="a_bAbortedByOtherCommand">True if user intervention is based on starting an other command in TV4</param>
        /// <param name="a_tag">Free transportable object.</param>
        void writeParametersCallback(bool a_bSuccessful, bool a_bVersionConverted, bool a_bAbortedByUser, bool a_bAbortedByOtherCommand, object a_tag)
        {
            if (a_bSuccessful)
            {
                this.moveFinish();
            }
            else
            {
                // A failed write closes the wizard instead of showing the finish page.
                this.close();
            }
        }

        /// <summary>
        /// Start reading of device parameters
        /// </summary>
        private void startReadParameters()
        {
            this.m_applicationRemoteControl.beginReadCompleteDevice(this.readParametersCallback, null);
        }

        /// <summary>
        /// Start writing of device parameters
        /// </summary>
        private void startWriteParameters()
        {
            this.m_applicationRemoteControl.beginWriteCompleteDevice(this.writeParametersCallback, null,false);
        }

        /// <summary>
        /// Close this page and leave the wizard
        /// </summary>
        private void close()
        {
            // Set before Close so the Closing handler does not ask again.
            this.m_bAllowClose = true;

            this.m_timer.Stop();

            Window window = (Window)(((Visual)this).getLogicalParentByType(typeof(System.Windows.Window)));
            window.Close();
        }
    }
}
