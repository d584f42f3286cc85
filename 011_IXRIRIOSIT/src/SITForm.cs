/*
 * Runs the interactive install as a wizard. Load builds the CMainInstallation and puts its module
 * tree into the tree view. The welcome radio buttons rewire the page links so a complete install
 * skips the module choice. Showing the install page checks dependencies and starts the install,
 * and progress events drive the two bars. The finished event moves to the finish page, which
 * offers a restart when files wait for one. m_bAllowCancel blocks closing the window while the
 * install runs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Divelements.WizardFramework;
using IXRIRIO.ResourceManager;
using IXRIRIO.TriStateTreeView;
using IXRIRIO.BaseTools;

namespace IXRIRIO.SIT
{
    /// <summary>
    /// Install wizard: welcome page (complete install or module choice), module choice, progress
    /// page and finish page with an optional restart choice.
    /// </summary>
    public class SITForm : System.Windows.Forms.Form
    {
        private Wizard m_ctrlInstallWizzard;
        private WizardPage m_ctrlInstallWelcomeWizardPage;
        private WizardPage m_ctrlInstallModuleWizardPage;
        private WizardPage m_ctrlInstallPage;
        private FinishPage m_ctrlFinishPage;
        private RadioButton m_ctrlCompleteInstallRadioButton;
        private RadioButton m_ctrlModuleInstallRadioButton;
        private GroupBox m_ctrlDescriptionGroupBox;
        private TextBox m_ctrlDescriptionTextBox;
        private CTriStateTreeView m_ctrlTreeView;
        private System.ComponentModel.IContainer components;
        private CLanguageResourceManager m_rm;
        /// <summary>
        /// Created in Load; the rest of the form relies on it, so a failed creation closes the
        /// form.
        /// </summary>
        private CMainInstallation m_Install;
        private Label m_ctrlCompleteInstallLabel;
        private ProgressBar m_ctrlAllProgressBar;
        private Label m_ctrlModulInstall;
        private ProgressBar m_ctrlModulProgressBar;
        private Label m_ctrlWhatDoYouWantLabel;
        private GroupBox m_ctrlRestartGroupBox;
        private Label m_ctrlRestartLabel2;
        private RadioButton m_ctrlRestartLaterRadioButton;
        private RadioButton m_ctrlRestartNowRadioButton;
        private Label m_ctrlRestartLabel1;
        private bool m_bLanguageGivenExplicit;
        /// <summary>
        /// Example: after a module of 10 steps ends it is 10, so step 4 of the next module puts the
        /// overall bar at 14.
        /// </summary>
        private int m_nPosOffset;
        /// <summary>
        /// False from the start of the install until the finished event, or until an empty
        /// selection skips ahead; Closing refuses to close while it is false.
        /// </summary>
        private bool m_bAllowCancel = true;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_strArgs">Command parameter</param>
        /// <param name="a_rm">ResourceManager</param>
        /// <param name="a_bLanguageGivenExplicit">The language was named on the command line</param>
        public SITForm(string[] a_strArgs, CLanguageResourceManager a_rm, bool a_bLanguageGivenExplicit)
        {
            InitializeComponent();
            m_rm = a_rm;
            m_bLanguageGivenExplicit = a_bLanguageGivenExplicit;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Texts set here are resource names; initGUILanguages replaces them with the translated
        /// strings once the installation is loaded.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            // The wizard shares the images of the uninstall wizard.
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CSUTForm));
            this.m_ctrlInstallWizzard = new Divelements.WizardFramework.Wizard();
            this.m_ctrlInstallWelcomeWizardPage = new Divelements.WizardFramework.WizardPage();
            this.m_ctrlWhatDoYouWantLabel = new System.Windows.Forms.Label();
            this.m_ctrlModuleInstallRadioButton = new System.Windows.Forms.RadioButton();
            this.m_ctrlCompleteInstallRadioButton = new System.Windows.Forms.RadioButton();
            this.m_ctrlInstallModuleWizardPage = new Divelements.WizardFramework.WizardPage();
            this.m_ctrlDescriptionGroupBox = new System.Windows.Forms.GroupBox();
            this.m_ctrlDescriptionTextBox = new System.Windows.Forms.TextBox();
            this.m_ctrlTreeView = new IXRIRIO.TriStateTreeView.CTriStateTreeView();
            this.m_ctrlInstallPage = new Divelements.WizardFramework.WizardPage();
            this.m_ctrlCompleteInstallLabel = new System.Windows.Forms.Label();
            this.m_ctrlAllProgressBar = new System.Windows.Forms.ProgressBar();
            this.m_ctrlModulInstall = new System.Windows.Forms.Label();
            this.m_ctrlModulProgressBar = new System.Windows.Forms.ProgressBar();
            this.m_ctrlFinishPage = new Divelements.WizardFramework.FinishPage();
            this.m_ctrlRestartGroupBox = new System.Windows.Forms.GroupBox();
            this.m_ctrlRestartLabel2 = new System.Windows.Forms.Label();
            this.m_ctrlRestartLaterRadioButton = new System.Windows.Forms.RadioButton();
            this.m_ctrlRestartNowRadioButton = new System.Windows.Forms.RadioButton();
            this.m_ctrlRestartLabel1 = new System.Windows.Forms.Label();
            this.m_ctrlInstallWizzard.SuspendLayout();
            this.m_ctrlInstallWelcomeWizardPage.SuspendLayout();
            this.m_ctrlInstallModuleWizardPage.SuspendLayout();
            this.m_ctrlDescriptionGroupBox.SuspendLayout();
            this.m_ctrlInstallPage.SuspendLayout();
            this.m_ctrlFinishPage.SuspendLayout();
            this.m_ctrlRestartGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_ctrlInstallWizzard
            // 
            this.m_ctrlInstallWizzard.BannerImage = ((System.Drawing.Image)(resources.GetObject("m_ctrlUninstallWizzard.BannerImage")));
            this.m_ctrlInstallWizzard.Controls.Add(this.m_ctrlInstallWelcomeWizardPage);
            this.m_ctrlInstallWizzard.Controls.Add(this.m_ctrlFinishPage);
            this.m_ctrlInstallWizzard.Controls.Add(this.m_ctrlInstallModuleWizardPage);
            this.m_ctrlInstallWizzard.Controls.Add(this.m_ctrlInstallPage);
            this.m_ctrlInstallWizzard.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ctrlInstallWizzard.Location = new System.Drawing.Point(0, 0);
            this.m_ctrlInstallWizzard.MarginImage = ((System.Drawing.Image)(resources.GetObject("m_ctrlUninstallWizzard.MarginImage")));
            this.m_ctrlInstallWizzard.Name = "m_ctrlInstallWizzard";
            this.m_ctrlInstallWizzard.SelectedPage = this.m_ctrlInstallWelcomeWizardPage;
            this.m_ctrlInstallWizzard.Size = new System.Drawing.Size(632, 395);
            this.m_ctrlInstallWizzard.TabIndex = 0;
            this.m_ctrlInstallWizzard.Cancel += new System.EventHandler(this.m_ctrlInstallWizzard_Cancel);
            this.m_ctrlInstallWizzard.Finish += new System.EventHandler(this.m_ctrlInstallWizzard_Finish);
            // 
            // m_ctrlInstallWelcomeWizardPage
            // 
            this.m_ctrlInstallWelcomeWizardPage.Controls.Add(this.m_ctrlWhatDoYouWantLabel);
            this.m_ctrlInstallWelcomeWizardPage.Controls.Add(this.m_ctrlModuleInstallRadioButton);
            this.m_ctrlInstallWelcomeWizardPage.Controls.Add(this.m_ctrlCompleteInstallRadioButton);
            this.m_ctrlInstallWelcomeWizardPage.Description = "";
            this.m_ctrlInstallWelcomeWizardPage.Location = new System.Drawing.Point(19, 73);
            this.m_ctrlInstallWelcomeWizardPage.Name = "m_ctrlInstallWelcomeWizardPage";
            this.m_ctrlInstallWelcomeWizardPage.NextPage = this.m_ctrlInstallPage;
            this.m_ctrlInstallWelcomeWizardPage.Size = new System.Drawing.Size(594, 262);
            this.m_ctrlInstallWelcomeWizardPage.TabIndex = 1004;
            this.m_ctrlInstallWelcomeWizardPage.Text = "strWelcomeInstall";
            // 
            // m_ctrlWhatDoYouWantLabel
            // 
            this.m_ctrlWhatDoYouWantLabel.Location = new System.Drawing.Point(48, 48);
            this.m_ctrlWhatDoYouWantLabel.Name = "m_ctrlWhatDoYouWantLabel";
            this.m_ctrlWhatDoYouWantLabel.Size = new System.Drawing.Size(400, 23);
            this.m_ctrlWhatDoYouWantLabel.TabIndex = 2;
            this.m_ctrlWhatDoYouWantLabel.Text = "strWhatDoYouWantInstall";
            // 
            // m_ctrlCompleteInstallRadioButton
            // 
            this.m_ctrlCompleteInstallRadioButton.Checked = true;
            this.m_ctrlCompleteInstallRadioButton.Location = new System.Drawing.Point(48, 72);
            this.m_ctrlCompleteInstallRadioButton.Name = "m_ctrlCompleteInstallRadioButton";
            this.m_ctrlCompleteInstallRadioButton.Size = new System.Drawing.Size(400, 24);
            this.m_ctrlCompleteInstallRadioButton.TabIndex = 0;
            this.m_ctrlCompleteInstallRadioButton.TabStop = true;
            this.m_ctrlCompleteInstallRadioButton.Text = "strCompleteInstall";
            this.m_ctrlCompleteInstallRadioButton.CheckedChanged += new System.EventHandler(this.m_ctrlInstallRadioButton_CheckedChanged);
            // 
            // m_ctrlModuleInstallRadioButton
            // 
            this.m_ctrlModuleInstallRadioButton.Location = new System.Drawing.Point(48, 104);
            this.m_ctrlModuleInstallRadioButton.Name = "m_ctrlModuleInstallRadioButton";
            this.m_ctrlModuleInstallRadioButton.Size = new System.Drawing.Size(400, 24);
            this.m_ctrlModuleInstallRadioButton.TabIndex = 1;
            this.m_ctrlModuleInstallRadioButton.Text = "strModuleInstall";
            this.m_ctrlModuleInstallRadioButton.CheckedChanged += new System.EventHandler(this.m_ctrlInstallRadioButton_CheckedChanged);
            // 
            // m_ctrlInstallModuleWizardPage
            // 
            this.m_ctrlInstallModuleWizardPage.Controls.Add(this.m_ctrlDescriptionGroupBox);
            this.m_ctrlInstallModuleWizardPage.Controls.Add(this.m_ctrlTreeView);
            this.m_ctrlInstallModuleWizardPage.Description = "strSelectInstallModules";
            this.m_ctrlInstallModuleWizardPage.Location = new System.Drawing.Point(19, 73);
            this.m_ctrlInstallModuleWizardPage.Name = "m_ctrlInstallModuleWizardPage";
            this.m_ctrlInstallModuleWizardPage.NextPage = this.m_ctrlInstallPage;
            this.m_ctrlInstallModuleWizardPage.PreviousPage = this.m_ctrlInstallWelcomeWizardPage;
            this.m_ctrlInstallModuleWizardPage.Size = new System.Drawing.Size(594, 262);
            this.m_ctrlInstallModuleWizardPage.TabIndex = 1006;
            this.m_ctrlInstallModuleWizardPage.Text = "strModuleSelection";
            // 
            // m_ctrlDescriptionGroupBox
            // 
            this.m_ctrlDescriptionGroupBox.Controls.Add(this.m_ctrlDescriptionTextBox);
            this.m_ctrlDescriptionGroupBox.Location = new System.Drawing.Point(301, 5);
            this.m_ctrlDescriptionGroupBox.Name = "m_ctrlDescriptionGroupBox";
            this.m_ctrlDescriptionGroupBox.Size = new System.Drawing.Size(264, 141);
            this.m_ctrlDescriptionGroupBox.TabIndex = 3;
            this.m_ctrlDescriptionGroupBox.TabStop = false;
            this.m_ctrlDescriptionGroupBox.Text = "strDescription";
            // 
            // m_ctrlDescriptionTextBox
            // 
            this.m_ctrlDescriptionTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.m_ctrlDescriptionTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_ctrlDescriptionTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ctrlDescriptionTextBox.Multiline = true;
            this.m_ctrlDescriptionTextBox.Name = "m_ctrlDescriptionTextBox";
            this.m_ctrlDescriptionTextBox.ReadOnly = true;
            this.m_ctrlDescriptionTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.m_ctrlDescriptionTextBox.TabIndex = 0;
            // 
            // m_ctrlTreeView
            // 
            this.m_ctrlTreeView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_ctrlTreeView.ImageIndex = 1;
            this.m_ctrlTreeView.Location = new System.Drawing.Point(29, 10);
            this.m_ctrlTreeView.Name = "m_ctrlTreeView";
            this.m_ctrlTreeView.SelectedImageIndex = 1;
            this.m_ctrlTreeView.Size = new System.Drawing.Size(264, 248);
            this.m_ctrlTreeView.TabIndex = 2;
            this.m_ctrlTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.m_ctrlTreeView_AfterCheck);
            this.m_ctrlTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_ctrlTreeView_AfterSelect);
            // 
            // m_ctrlInstallPage
            // 
            this.m_ctrlInstallPage.AllowCancel = false;
            this.m_ctrlInstallPage.AllowMoveNext = false;
            this.m_ctrlInstallPage.AllowMovePrevious = false;
            this.m_ctrlInstallPage.Controls.Add(this.m_ctrlCompleteInstallLabel);
            this.m_ctrlInstallPage.Controls.Add(this.m_ctrlAllProgressBar);
            this.m_ctrlInstallPage.Controls.Add(this.m_ctrlModulInstall);
            this.m_ctrlInstallPage.Controls.Add(this.m_ctrlModulProgressBar);
            this.m_ctrlInstallPage.Description = "";
            this.m_ctrlInstallPage.Location = new System.Drawing.Point(19, 73);
            this.m_ctrlInstallPage.Name = "m_ctrlInstallPage";
            this.m_ctrlInstallPage.NextPage = this.m_ctrlFinishPage;
            this.m_ctrlInstallPage.PreviousPage = this.m_ctrlInstallModuleWizardPage;
            this.m_ctrlInstallPage.Size = new System.Drawing.Size(594, 262);
            this.m_ctrlInstallPage.TabIndex = 1007;
            this.m_ctrlInstallPage.Text = "strInstallRunning";
            this.m_ctrlInstallPage.AfterDisplay += new System.EventHandler(this.m_ctrlInstallPage_AfterDisplay);
            this.m_ctrlInstallPage.BeforeDisplay += new System.EventHandler(this.m_ctrlInstallPage_BeforeDisplay);
            // 
            // m_ctrlCompleteInstallLabel
            // 
            this.m_ctrlCompleteInstallLabel.Location = new System.Drawing.Point(36, 156);
            this.m_ctrlCompleteInstallLabel.Name = "m_ctrlCompleteInstallLabel";
            this.m_ctrlCompleteInstallLabel.Size = new System.Drawing.Size(520, 16);
            this.m_ctrlCompleteInstallLabel.TabIndex = 7;
            // 
            // m_ctrlAllProgressBar
            // 
            this.m_ctrlAllProgressBar.Location = new System.Drawing.Point(36, 172);
            this.m_ctrlAllProgressBar.Name = "m_ctrlAllProgressBar";
            this.m_ctrlAllProgressBar.Size = new System.Drawing.Size(520, 23);
            this.m_ctrlAllProgressBar.Step = 1;
            this.m_ctrlAllProgressBar.TabIndex = 6;
            // 
            // m_ctrlModulInstall
            // 
            this.m_ctrlModulInstall.Location = new System.Drawing.Point(38, 68);
            this.m_ctrlModulInstall.Name = "m_ctrlModulInstall";
            this.m_ctrlModulInstall.Size = new System.Drawing.Size(520, 16);
            this.m_ctrlModulInstall.TabIndex = 5;
            // 
            // m_ctrlModulProgressBar
            // 
            this.m_ctrlModulProgressBar.Location = new System.Drawing.Point(38, 84);
            this.m_ctrlModulProgressBar.Name = "m_ctrlModulProgressBar";
            this.m_ctrlModulProgressBar.Size = new System.Drawing.Size(520, 23);
            this.m_ctrlModulProgressBar.Step = 1;
            this.m_ctrlModulProgressBar.TabIndex = 4;
            // 
            // m_ctrlFinishPage
            // 
            this.m_ctrlFinishPage.AllowMovePrevious = false;
            this.m_ctrlFinishPage.Controls.Add(this.m_ctrlRestartGroupBox);
            this.m_ctrlFinishPage.FinishText = "";
            this.m_ctrlFinishPage.Location = new System.Drawing.Point(177, 66);
            this.m_ctrlFinishPage.Name = "m_ctrlFinishPage";
            this.m_ctrlFinishPage.PreviousPage = this.m_ctrlInstallPage;
            this.m_ctrlFinishPage.ProceedText = "strProceed1";
            this.m_ctrlFinishPage.Size = new System.Drawing.Size(442, 269);
            this.m_ctrlFinishPage.TabIndex = 1005;
            this.m_ctrlFinishPage.Text = "strInstallComplete";
            this.m_ctrlFinishPage.BeforeDisplay += new System.EventHandler(this.m_ctrlFinishPage_BeforeDisplay);
            // 
            // m_ctrlRestartGroupBox
            // 
            this.m_ctrlRestartGroupBox.Controls.Add(this.m_ctrlRestartLabel2);
            this.m_ctrlRestartGroupBox.Controls.Add(this.m_ctrlRestartLaterRadioButton);
            this.m_ctrlRestartGroupBox.Controls.Add(this.m_ctrlRestartNowRadioButton);
            this.m_ctrlRestartGroupBox.Controls.Add(this.m_ctrlRestartLabel1);
            this.m_ctrlRestartGroupBox.Location = new System.Drawing.Point(1, 8);
            this.m_ctrlRestartGroupBox.Name = "m_ctrlRestartGroupBox";
            this.m_ctrlRestartGroupBox.Size = new System.Drawing.Size(440, 240);
            this.m_ctrlRestartGroupBox.TabIndex = 1;
            this.m_ctrlRestartGroupBox.TabStop = false;
            this.m_ctrlRestartGroupBox.Visible = false;
            // 
            // m_ctrlRestartLabel2
            // 
            this.m_ctrlRestartLabel2.Location = new System.Drawing.Point(8, 160);
            this.m_ctrlRestartLabel2.Name = "m_ctrlRestartLabel2";
            this.m_ctrlRestartLabel2.Size = new System.Drawing.Size(424, 72);
            this.m_ctrlRestartLabel2.TabIndex = 3;
            this.m_ctrlRestartLabel2.Text = "strRestartLabel2";
            this.m_ctrlRestartLabel2.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // m_ctrlRestartLaterRadioButton
            // 
            this.m_ctrlRestartLaterRadioButton.Location = new System.Drawing.Point(32, 128);
            this.m_ctrlRestartLaterRadioButton.Name = "m_ctrlRestartLaterRadioButton";
            this.m_ctrlRestartLaterRadioButton.Size = new System.Drawing.Size(392, 24);
            this.m_ctrlRestartLaterRadioButton.TabIndex = 2;
            this.m_ctrlRestartLaterRadioButton.Text = "strRestartLater";
            // 
            // m_ctrlRestartNowRadioButton
            // 
            this.m_ctrlRestartNowRadioButton.Checked = true;
            this.m_ctrlRestartNowRadioButton.Location = new System.Drawing.Point(32, 96);
            this.m_ctrlRestartNowRadioButton.Name = "m_ctrlRestartNowRadioButton";
            this.m_ctrlRestartNowRadioButton.Size = new System.Drawing.Size(392, 24);
            this.m_ctrlRestartNowRadioButton.TabIndex = 1;
            this.m_ctrlRestartNowRadioButton.TabStop = true;
            this.m_ctrlRestartNowRadioButton.Text = "strRestartNow";
            // 
            // m_ctrlRestartLabel1
            // 
            this.m_ctrlRestartLabel1.Location = new System.Drawing.Point(8, 8);
            this.m_ctrlRestartLabel1.Name = "m_ctrlRestartLabel1";
            this.m_ctrlRestartLabel1.Size = new System.Drawing.Size(424, 72);
            this.m_ctrlRestartLabel1.TabIndex = 0;
            this.m_ctrlRestartLabel1.Text = "strRestartLabelInstall";
            // 
            // SITForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(632, 395);
            this.Controls.Add(this.m_ctrlInstallWizzard);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SITForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.SITForm_Closing);
            this.Load += new System.EventHandler(this.SITForm_Load);
            this.m_ctrlInstallWizzard.ResumeLayout(false);
            this.m_ctrlInstallWelcomeWizardPage.ResumeLayout(false);
            this.m_ctrlInstallModuleWizardPage.ResumeLayout(false);
            this.m_ctrlDescriptionGroupBox.ResumeLayout(false);
            this.m_ctrlDescriptionGroupBox.PerformLayout();
            this.m_ctrlInstallPage.ResumeLayout(false);
            this.m_ctrlFinishPage.ResumeLayout(false);
            this.m_ctrlRestartGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        private void SITForm_Load(object sender, System.EventArgs e)
        {
            try
            {
                // The form itself and false are passed where the window-less install passes null
                // and true.
                m_Install = new CMainInstallation(this, m_rm, m_bLanguageGivenExplicit, false);
                m_Install.moduleInstallationEvent += new CInstallObject.ModuleInstallationProgressDelegate(m_Install_moduleInstallationEvent);
                m_Install.installationFinishedEvent += new EventHandler(m_Install_installationFinishedEvent);
                m_ctrlTreeView.Nodes.Add(m_Install.rootNode);
                m_Install.rootNode.ExpandAll();
                initGUILanguages();
            }
            catch (Exception a_e)
            {
                // Without a readable package there is nothing to install: the error is shown and
                // the wizard closes.
                CInstallLog.writeLogLine("SITForm_Load exception:" + a_e.ToString());
                CUnhandeldExceptionForm uef = new CUnhandeldExceptionForm(a_e);
                uef.ShowDialog();
                // Close is posted so it runs after Load has returned.
                BeginInvoke(new MethodInvoker(Close));
            }
        }

        private void m_ctrlInstallPage_BeforeDisplay(object sender, System.EventArgs e)
        {
            if (m_ctrlCompleteInstallRadioButton.Checked)
            {
                // A complete install overrides any choice made earlier in the tree.
                m_Install.selectAll();
            }
            string[] astrMissing = m_Install.getMissingDependencies();
            if (astrMissing.Length > 0)
            {
                // Back to the module choice: the install cannot start, and the tree's choice counts from now on.
                MessageBox.Show(m_rm.getString("strDependencyMissing") + "\r\n\r\n" + string.Join("\r\n", astrMissing), m_rm.getString("strError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                m_ctrlModuleInstallRadioButton.Checked = true;
                m_ctrlInstallWizzard.SelectedPage = m_ctrlInstallModuleWizardPage;
                return;
            }
            // From here the window cannot be closed until installationFinishedEvent arrives.
            m_bAllowCancel = false;
            m_ctrlAllProgressBar.Maximum = m_Install.getInstallActionCount();
            m_nPosOffset = 0;
            // With nothing selected the install is not started, and AfterDisplay then goes
            // straight to the finish page.
            if (m_ctrlAllProgressBar.Maximum > 0)
            {
                m_Install.install(this);
            }
        }

        private void m_ctrlInstallPage_AfterDisplay(object sender, System.EventArgs e)
        {
            // Nothing chosen: straight to the final page.
            if (m_ctrlInstallWizzard.SelectedPage == m_ctrlInstallPage && m_Install.getInstallActionCount() == 0)
            {
                // No install ran, so no finished event will allow closing again.
                m_bAllowCancel = true;
                m_ctrlInstallWizzard.SelectedPage = m_ctrlFinishPage;
            }
        }

        private void m_Install_moduleInstallationEvent(object a_sender, CInstallObject.CModuleInstallationProgressEventArgs a_args)
        {
            int nPercent = 0;
            if (a_args.maxValue > 0)
            {
                // Example: step 3 of 12 gives 25; a module with no steps shows 0.
                nPercent = a_args.Value * 100 / a_args.maxValue;
            }
            m_ctrlModulProgressBar.Value = nPercent;
            // m_nPosOffset holds the steps of the modules already installed.
            m_ctrlAllProgressBar.Value = Math.Min(m_nPosOffset + a_args.Value, m_ctrlAllProgressBar.Maximum);
            // Math.Min above keeps the value within Maximum, which ProgressBar would otherwise
            // reject with an exception. Maximum is above zero here because install only starts
            // then; 10 of 40 gives 25.
            int nPercentAll = m_ctrlAllProgressBar.Value * 100 / m_ctrlAllProgressBar.Maximum;
            m_ctrlCompleteInstallLabel.Text = m_rm.getString("strCompleteInstallationProgress").Replace("$nPercent$", nPercentAll.ToString());
            m_ctrlModulInstall.Text = a_args.text;
            // A module's last step adds its total to the offset so the next module continues from
            // there.
            if (a_args.Value == a_args.maxValue)
            {
                m_nPosOffset += a_args.maxValue;
            }
        }

        /// <summary>
        /// The install thread has ended: a failure is shown, then the finish page.
        /// </summary>
        private void m_Install_installationFinishedEvent(object sender, EventArgs e)
        {
            m_bAllowCancel = true;
            if (m_Install.installException != null)
            {
                // The title is set before the page is shown, so the finish page reports the
                // failure.
                m_ctrlFinishPage.Text = m_rm.getString("strInstallFailed");
                MessageBox.Show(m_Install.installException.Message, m_rm.getString("strError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            m_ctrlInstallWizzard.SelectedPage = m_ctrlFinishPage;
        }

        private void SITForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Also cancels the Close from the wizard's Cancel button while an install runs.
            e.Cancel = !m_bAllowCancel;
        }

        private void m_ctrlInstallWizzard_Cancel(object sender, System.EventArgs e)
        {
            Close();
        }

        private void m_ctrlInstallWizzard_Finish(object sender, System.EventArgs e)
        {
            // The group is visible only when a restart is pending, so otherwise Finish just
            // closes.
            if (m_ctrlRestartGroupBox.Visible && m_ctrlRestartNowRadioButton.Checked)
            {
                CSIT.closeLog();
                // forced reboot, reason: planned application installation
                CNative.ExitSystem(6u, 0x80040002u);
            }
            // Runs after ExitSystem returns, whether or not the session end was accepted.
            Close();
        }

        /// <summary>
        /// Both radio buttons raise this on a switch; reading the complete button's state gives the
        /// same links either time.
        /// </summary>
        private void m_ctrlInstallRadioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            // The complete install skips the module choice.
            if (m_ctrlCompleteInstallRadioButton.Checked)
            {
                m_ctrlInstallWelcomeWizardPage.NextPage = m_ctrlInstallPage;
                m_ctrlInstallPage.PreviousPage = m_ctrlInstallWelcomeWizardPage;
            }
            else
            {
                m_ctrlInstallWelcomeWizardPage.NextPage = m_ctrlInstallModuleWizardPage;
                m_ctrlInstallPage.PreviousPage = m_ctrlInstallModuleWizardPage;
            }
        }

        /// <summary>
        /// Replaces the designer's resource names with translated texts; it reads displayName, so
        /// m_Install has to be created first.
        /// </summary>
        private void initGUILanguages()
        {
            Text = m_Install.displayName;

            m_ctrlInstallWizzard.NextText = m_rm.getString("strNext");
            m_ctrlInstallWizzard.PreviousText = m_rm.getString("strPrevious");
            m_ctrlInstallWizzard.FinishText = m_rm.getString("strFinish");
            m_ctrlInstallWizzard.CancelText = m_rm.getString("strCancel");

            // $INSTALLATION_NAME$ in the welcome title takes the package's display name.
            m_ctrlInstallWelcomeWizardPage.Text = m_rm.getString("strWelcomeInstall").Replace("$INSTALLATION_NAME$", m_Install.displayName);
            m_ctrlWhatDoYouWantLabel.Text = m_rm.getString("strWhatDoYouWantInstall");
            m_ctrlCompleteInstallRadioButton.Text = m_rm.getString("strCompleteInstall");
            m_ctrlModuleInstallRadioButton.Text = m_rm.getString("strModuleInstall");

            m_ctrlInstallModuleWizardPage.Text = m_rm.getString("strModuleSelection");
            m_ctrlInstallModuleWizardPage.Description = m_rm.getString("strSelectInstallModules");
            m_ctrlDescriptionGroupBox.Text = m_rm.getString("strDescription");

            m_ctrlInstallPage.Text = m_rm.getString("strInstallRunning");

            m_ctrlFinishPage.Text = m_rm.getString("strInstallComplete");
            m_ctrlFinishPage.ProceedText = m_rm.getString("strProceed1");

            m_ctrlRestartLabel1.Text = m_rm.getString("strRestartLabelInstall");
            m_ctrlRestartLabel2.Text = m_rm.getString("strRestartLabel2");
            m_ctrlRestartNowRadioButton.Text = m_rm.getString("strRestartNow");
            m_ctrlRestartLaterRadioButton.Text = m_rm.getString("strRestartLater");
        }

        private void m_ctrlTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // A chosen module brings the modules it needs, a dropped one drops the modules that
            // need it.
            m_Install.readTreeState();
            // readTreeState has already taken the new checks. The check state is read from
            // ImageIndex, and any state other than checked, a partial one included, drops the
            // dependent modules.
            if (e.Node.ImageIndex == CTriStateTreeView.STATE_CHECKED)
            {
                m_Install.checkNeededModules();
            }
            else
            {
                m_Install.uncheckDependentModules();
            }
            m_Install.afterModuleCheck();
        }

        private void m_ctrlTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Module nodes carry their CInstallationModule in Tag and show its long text. Any
            // other node lists its children: node X with children A and B gives X:, then - A and -
            // B, each followed by a blank line.
            if (m_ctrlTreeView.SelectedNode.Tag is CInstallationModule)
            {
                m_ctrlDescriptionTextBox.Text = ((CInstallationModule)m_ctrlTreeView.SelectedNode.Tag).longText;
            }
            else
            {
                string strText = m_ctrlTreeView.SelectedNode.Text + ":\r\n\r\n";
                foreach (TreeNode childNode in m_ctrlTreeView.SelectedNode.Nodes)
                {
                    strText = strText + " - " + childNode.Text + "\r\n\r\n";
                }
                m_ctrlDescriptionTextBox.Text = strText;
            }
        }

        /// <summary>
        /// Runs each time the page shows, so the restart choice reflects the state after the
        /// install.
        /// </summary>
        private void m_ctrlFinishPage_BeforeDisplay(object sender, System.EventArgs e)
        {
            // The restart choice is shown only when files wait to be moved at reboot.
            m_ctrlRestartGroupBox.Visible = CMoveFileEx.isRestartPending();
        }
    }
}
