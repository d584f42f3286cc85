/*
 * Runs an uninstall as a four-page wizard. On load, the form builds a CMainUninstallation, stops
 * if applications are still running, fills the tree with its module nodes and sets the localized
 * texts. The radio buttons on the welcome page decide whether the module-selection page is shown
 * or skipped. Showing the uninstall page starts the run, and progress events from the uninstaller
 * move both progress bars and open the finish page when all work is done. The flag m_bAllowCancel
 * is shared by the page handlers, the progress handler and the Closing handler, so the form cannot
 * be closed between the start of the uninstall and its completion.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Divelements.WizardFramework;
using IXRIRIO.ResourceManager;
using System.Resources;
using Microsoft.Win32;
using IXRIRIO.TriStateTreeView;
using IXRIRIO.BaseTools;

namespace IXRIRIO.SIT
{
	public class CSUTForm : System.Windows.Forms.Form
	{
		private Wizard m_ctrlUninstallWizzard;
		private WizardPage m_ctrlUninstallWelcomeWizardPage;
		private WizardPage m_ctrlUninstallModuleWizardPage;
		private WizardPage m_ctrlUninstallPage;
		private FinishPage m_ctrlFinishPage;
		private RadioButton m_ctrlCompleteUninstallRadioButton;
		private RadioButton m_ctrlModuleUninstallRadioButton;
		private GroupBox m_ctrlDescriptionGroupBox;
		private TextBox m_ctrlDescriptionTextBox;
		private CTriStateTreeView m_ctrlTreeView;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private CLanguageResourceManager m_rm;
		private CMainUninstallation m_Uninstall;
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
		/// <summary>
		/// Project name from the second command argument with its first five characters removed;
		/// stays empty when fewer than two arguments are given.
		/// </summary>
		private string m_strProjectName = "";
		/// <summary>
		/// Sum of the maxValue of every module already finished; it is added to the current
		/// module's value to give the overall bar position.
		/// </summary>
		private int m_nPosOffset;
		/// <summary>
		/// Read by CSUTForm_Closing; while false, every attempt to close the form is cancelled.
		/// </summary>
		private bool m_bAllowCancel = true;
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="a_strArgs">Command parameter</param>
		/// <param name="a_rm">ResourceManager</param>
		public CSUTForm( string[] a_strArgs, CLanguageResourceManager a_rm )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			if (a_strArgs.Length > 1)
			{
				// Substring(5) throws ArgumentOutOfRangeException if the argument is shorter than
				// five characters; for example, "XXXXXname" gives "name".
				m_strProjectName = a_strArgs[1].Substring(5);
			}
			m_rm = a_rm;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{ 
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CSUTForm));
			this.m_ctrlUninstallWizzard = new Divelements.WizardFramework.Wizard();
			this.m_ctrlUninstallWelcomeWizardPage = new Divelements.WizardFramework.WizardPage();
			this.m_ctrlWhatDoYouWantLabel = new System.Windows.Forms.Label();
			this.m_ctrlModuleUninstallRadioButton = new System.Windows.Forms.RadioButton();
			this.m_ctrlCompleteUninstallRadioButton = new System.Windows.Forms.RadioButton();
			this.m_ctrlUninstallModuleWizardPage = new Divelements.WizardFramework.WizardPage();
			this.m_ctrlDescriptionGroupBox = new System.Windows.Forms.GroupBox();
			this.m_ctrlDescriptionTextBox = new System.Windows.Forms.TextBox();
			this.m_ctrlTreeView = new IXRIRIO.TriStateTreeView.CTriStateTreeView();
			this.m_ctrlUninstallPage = new Divelements.WizardFramework.WizardPage();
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
			this.m_ctrlUninstallWizzard.SuspendLayout();
			this.m_ctrlUninstallWelcomeWizardPage.SuspendLayout();
			this.m_ctrlUninstallModuleWizardPage.SuspendLayout();
			this.m_ctrlDescriptionGroupBox.SuspendLayout();
			this.m_ctrlUninstallPage.SuspendLayout();
			this.m_ctrlFinishPage.SuspendLayout();
			this.m_ctrlRestartGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_ctrlUninstallWizzard
			// 
			this.m_ctrlUninstallWizzard.BannerImage = ((System.Drawing.Image)(resources.GetObject("m_ctrlUninstallWizzard.BannerImage")));
			this.m_ctrlUninstallWizzard.Controls.Add(this.m_ctrlUninstallWelcomeWizardPage);
			this.m_ctrlUninstallWizzard.Controls.Add(this.m_ctrlFinishPage);
			this.m_ctrlUninstallWizzard.Controls.Add(this.m_ctrlUninstallModuleWizardPage);
			this.m_ctrlUninstallWizzard.Controls.Add(this.m_ctrlUninstallPage);
			this.m_ctrlUninstallWizzard.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_ctrlUninstallWizzard.Location = new System.Drawing.Point(0, 0);
			this.m_ctrlUninstallWizzard.MarginImage = ((System.Drawing.Image)(resources.GetObject("m_ctrlUninstallWizzard.MarginImage")));
			this.m_ctrlUninstallWizzard.Name = "m_ctrlUninstallWizzard";
			this.m_ctrlUninstallWizzard.SelectedPage = this.m_ctrlUninstallWelcomeWizardPage;
			this.m_ctrlUninstallWizzard.Size = new System.Drawing.Size(632, 395);
			this.m_ctrlUninstallWizzard.TabIndex = 0;
			this.m_ctrlUninstallWizzard.Cancel += new System.EventHandler(this.m_ctrlUninstallWizzard_Cancel);
			this.m_ctrlUninstallWizzard.Finish += new System.EventHandler(this.m_ctrlUninstallWizzard_Finish);
			// 
			// m_ctrlUninstallWelcomeWizardPage
			// 
			this.m_ctrlUninstallWelcomeWizardPage.Controls.Add(this.m_ctrlWhatDoYouWantLabel);
			this.m_ctrlUninstallWelcomeWizardPage.Controls.Add(this.m_ctrlModuleUninstallRadioButton);
			this.m_ctrlUninstallWelcomeWizardPage.Controls.Add(this.m_ctrlCompleteUninstallRadioButton);
			this.m_ctrlUninstallWelcomeWizardPage.Description = "";
			this.m_ctrlUninstallWelcomeWizardPage.Location = new System.Drawing.Point(19, 73);
			this.m_ctrlUninstallWelcomeWizardPage.Name = "m_ctrlUninstallWelcomeWizardPage";
			this.m_ctrlUninstallWelcomeWizardPage.NextPage = this.m_ctrlUninstallModuleWizardPage;
			this.m_ctrlUninstallWelcomeWizardPage.Size = new System.Drawing.Size(594, 262);
			this.m_ctrlUninstallWelcomeWizardPage.TabIndex = 1004;
			this.m_ctrlUninstallWelcomeWizardPage.Text = "strWelcomeUninstall";
			this.m_ctrlUninstallWelcomeWizardPage.BeforeDisplay += new System.EventHandler(this.m_ctrlUninstallWelcomeWizardPage_BeforeDisplay);
			// 
			// m_ctrlWhatDoYouWantLabel
			// 
			this.m_ctrlWhatDoYouWantLabel.Location = new System.Drawing.Point(48, 48);
			this.m_ctrlWhatDoYouWantLabel.Name = "m_ctrlWhatDoYouWantLabel";
			this.m_ctrlWhatDoYouWantLabel.Size = new System.Drawing.Size(400, 23);
			this.m_ctrlWhatDoYouWantLabel.TabIndex = 2;
			this.m_ctrlWhatDoYouWantLabel.Text = "strWhatDoYouWant";
			// 
			// m_ctrlModuleUninstallRadioButton
			// 
			this.m_ctrlModuleUninstallRadioButton.Checked = true;
			this.m_ctrlModuleUninstallRadioButton.Location = new System.Drawing.Point(48, 104);
			this.m_ctrlModuleUninstallRadioButton.Name = "m_ctrlModuleUninstallRadioButton";
			this.m_ctrlModuleUninstallRadioButton.Size = new System.Drawing.Size(400, 24);
			this.m_ctrlModuleUninstallRadioButton.TabIndex = 1;
			this.m_ctrlModuleUninstallRadioButton.TabStop = true;
			this.m_ctrlModuleUninstallRadioButton.Text = "strModuleUninstall";
			this.m_ctrlModuleUninstallRadioButton.CheckedChanged += new System.EventHandler(this.m_ctrlModuleUninstallRadioButton_CheckedChanged);
			// 
			// m_ctrlCompleteUninstallRadioButton
			// 
			this.m_ctrlCompleteUninstallRadioButton.Location = new System.Drawing.Point(48, 72);
			this.m_ctrlCompleteUninstallRadioButton.Name = "m_ctrlCompleteUninstallRadioButton";
			this.m_ctrlCompleteUninstallRadioButton.Size = new System.Drawing.Size(400, 24);
			this.m_ctrlCompleteUninstallRadioButton.TabIndex = 0;
			this.m_ctrlCompleteUninstallRadioButton.Text = "strCompleteUninstall";
			this.m_ctrlCompleteUninstallRadioButton.CheckedChanged += new System.EventHandler(this.m_ctrlCompleteUninstallRadioButton_CheckedChanged);
			// 
			// m_ctrlUninstallModuleWizardPage
			// 
			this.m_ctrlUninstallModuleWizardPage.Controls.Add(this.m_ctrlDescriptionGroupBox);
			this.m_ctrlUninstallModuleWizardPage.Controls.Add(this.m_ctrlTreeView);
			this.m_ctrlUninstallModuleWizardPage.Description = "strSelectUninstallModules";
			this.m_ctrlUninstallModuleWizardPage.Location = new System.Drawing.Point(19, 73);
			this.m_ctrlUninstallModuleWizardPage.Name = "m_ctrlUninstallModuleWizardPage";
			this.m_ctrlUninstallModuleWizardPage.NextPage = this.m_ctrlUninstallPage;
			this.m_ctrlUninstallModuleWizardPage.PreviousPage = this.m_ctrlUninstallWelcomeWizardPage;
			this.m_ctrlUninstallModuleWizardPage.Size = new System.Drawing.Size(594, 262);
			this.m_ctrlUninstallModuleWizardPage.TabIndex = 1006;
			this.m_ctrlUninstallModuleWizardPage.Text = "strModuleSelection";
			this.m_ctrlUninstallModuleWizardPage.BeforeDisplay += new System.EventHandler(this.m_ctrlUninstallModuleWizardPage_BeforeDisplay);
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
			this.m_ctrlDescriptionTextBox.Location = new System.Drawing.Point(3, 16);
			this.m_ctrlDescriptionTextBox.Multiline = true;
			this.m_ctrlDescriptionTextBox.Name = "m_ctrlDescriptionTextBox";
			this.m_ctrlDescriptionTextBox.ReadOnly = true;
			this.m_ctrlDescriptionTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.m_ctrlDescriptionTextBox.Size = new System.Drawing.Size(258, 122);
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
			// m_ctrlUninstallPage
			// 
			this.m_ctrlUninstallPage.AllowCancel = false;
			this.m_ctrlUninstallPage.AllowMoveNext = false;
			this.m_ctrlUninstallPage.AllowMovePrevious = false;
			this.m_ctrlUninstallPage.Controls.Add(this.m_ctrlCompleteInstallLabel);
			this.m_ctrlUninstallPage.Controls.Add(this.m_ctrlAllProgressBar);
			this.m_ctrlUninstallPage.Controls.Add(this.m_ctrlModulInstall);
			this.m_ctrlUninstallPage.Controls.Add(this.m_ctrlModulProgressBar);
			this.m_ctrlUninstallPage.Description = "";
			this.m_ctrlUninstallPage.Location = new System.Drawing.Point(19, 73);
			this.m_ctrlUninstallPage.Name = "m_ctrlUninstallPage";
			this.m_ctrlUninstallPage.NextPage = this.m_ctrlFinishPage;
			this.m_ctrlUninstallPage.PreviousPage = this.m_ctrlUninstallModuleWizardPage;
			this.m_ctrlUninstallPage.Size = new System.Drawing.Size(594, 262);
			this.m_ctrlUninstallPage.TabIndex = 1007;
			this.m_ctrlUninstallPage.Text = "strUninstallRunning";
			this.m_ctrlUninstallPage.AfterDisplay += new System.EventHandler(this.m_ctrlUninstallPage_AfterDisplay);
			this.m_ctrlUninstallPage.BeforeDisplay += new System.EventHandler(this.m_ctrlUninstallPage_BeforeDisplay);
			// 
			// m_ctrlCompleteInstallLabel
			// 
			this.m_ctrlCompleteInstallLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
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
			this.m_ctrlModulInstall.FlatStyle = System.Windows.Forms.FlatStyle.System;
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
			this.m_ctrlFinishPage.PreviousPage = this.m_ctrlUninstallPage;
			this.m_ctrlFinishPage.ProceedText = "strProceed3";
			this.m_ctrlFinishPage.Size = new System.Drawing.Size(442, 269);
			this.m_ctrlFinishPage.TabIndex = 1005;
			this.m_ctrlFinishPage.Text = "strUninstallComplete";
			this.m_ctrlFinishPage.BeforeDisplay += new System.EventHandler(this.m_ctrlFinishPage_BeforeDisplay);
			// 
			// m_ctrlRestartGroupBox
			// 
			this.m_ctrlRestartGroupBox.Controls.Add(this.m_ctrlRestartLabel2);
			this.m_ctrlRestartGroupBox.Controls.Add(this.m_ctrlRestartLaterRadioButton);
			this.m_ctrlRestartGroupBox.Controls.Add(this.m_ctrlRestartNowRadioButton);
			this.m_ctrlRestartGroupBox.Controls.Add(this.m_ctrlRestartLabel1);
			this.m_ctrlRestartGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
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
			this.m_ctrlRestartLaterRadioButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_ctrlRestartLaterRadioButton.Location = new System.Drawing.Point(32, 128);
			this.m_ctrlRestartLaterRadioButton.Name = "m_ctrlRestartLaterRadioButton";
			this.m_ctrlRestartLaterRadioButton.Size = new System.Drawing.Size(392, 24);
			this.m_ctrlRestartLaterRadioButton.TabIndex = 2;
			this.m_ctrlRestartLaterRadioButton.Text = "strRestartLater";
			// 
			// m_ctrlRestartNowRadioButton
			// 
			this.m_ctrlRestartNowRadioButton.Checked = true;
			this.m_ctrlRestartNowRadioButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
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
			this.m_ctrlRestartLabel1.Text = "strRestartLabelUninstall";
			// 
			// CSUTForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(632, 395);
			this.Controls.Add(this.m_ctrlUninstallWizzard);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CSUTForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.CSUTForm_Closing);
			this.Load += new System.EventHandler(this.CSUTForm_Load);
			this.m_ctrlUninstallWizzard.ResumeLayout(false);
			this.m_ctrlUninstallWelcomeWizardPage.ResumeLayout(false);
			this.m_ctrlUninstallModuleWizardPage.ResumeLayout(false);
			this.m_ctrlDescriptionGroupBox.ResumeLayout(false);
			this.m_ctrlDescriptionGroupBox.PerformLayout();
			this.m_ctrlUninstallPage.ResumeLayout(false);
			this.m_ctrlFinishPage.ResumeLayout(false);
			this.m_ctrlRestartGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void CSUTForm_Load(object sender, System.EventArgs e)
		{
			try
			{
				m_Uninstall = new CMainUninstallation(this, m_strProjectName, m_rm);

				// 1c) Check if an application is running
				if (m_Uninstall.checkForRunningApplications())
				{
					// no installation possible
					MessageBox.Show(m_rm.getString("strRunningApplication"), m_rm.getString("strError"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					// The log is closed before Application.Exit, and the return skips filling the
					// tree.
					CSIT.closeLog();
					Application.Exit();
					return;
				}
				
				// 3) fill checkboxes
				m_ctrlTreeView.Nodes.Add(m_Uninstall.rootNode);
				m_Uninstall.rootNode.Expand();

				// With a single uninstall the module choice is disabled; setting Checked raises
				// CheckedChanged, so setNextPage points the welcome page straight at the uninstall
				// page.
				if (m_Uninstall.isSingleUninstall())
				{
					m_ctrlModuleUninstallRadioButton.Checked = false;
					m_ctrlModuleUninstallRadioButton.Enabled = false;
					m_ctrlCompleteUninstallRadioButton.Checked = true;
				}

				// Runs after m_Uninstall exists because it reads displayName from it.
				initGUILanguages();
			}
			catch(Exception a_e)
			{
				// Any exception during loading is shown in a dialog, and the form stays open in
				// whatever state it reached.
				CUnhandeldExceptionForm uef = new CUnhandeldExceptionForm(a_e);
				uef.ShowDialog();
			}
		}

		private void m_ctrlUninstallPage_BeforeDisplay(object sender, System.EventArgs e)
		{
			// A complete uninstall selects every module before the action count is read below.
			if (m_ctrlCompleteUninstallRadioButton.Checked)
			{
				m_Uninstall.selectAll();
			}

			//check for running processes again
			if (m_Uninstall.checkForRunningApplications())
			{
				// The running-application check is repeated because time may have passed since
				// loading.
				MessageBox.Show(m_rm.getString("strRunningApplication"), m_rm.getString("strError"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				CSIT.closeLog();
				Application.Exit();
				return;
			}

			// Cancel is the default button, so any answer other than OK, including closing the
			// box, exits without uninstalling.
			if (MessageBox.Show(m_rm.getString("strUninstallMessageBox"), m_rm.getString("strUninstallMessageBoxCaption"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.OK)
			{
				CSIT.closeLog();
				Application.Exit();
				return;
			}
			
			// From here on the form refuses to close until the progress handler or the
			// AfterDisplay handler sets the flag back.
			m_bAllowCancel = false;
			m_Uninstall.moduleInstallationEvent += new CInstallObject.ModuleInstallationProgressDelegate(m_Uninstall_moduleInstallationEvent);
			
			// The maximum is the total action count, so the overall position can be built as
			// offset plus the current module's value.
			m_ctrlAllProgressBar.Maximum = m_Uninstall.getUninstallActionCount();
			m_nPosOffset = 0;
			
			//start the uninstallation process
			m_Uninstall.uninstall(this);
		}

		private void m_Uninstall_moduleInstallationEvent(object a_sender, CInstallObject.CModuleInstallationProgressEventArgs a_args)
		{
			int nPercent = 0;
			if (a_args.maxValue > 0)
			{
				// For example, Value 3 with maxValue 4 gives 75; when maxValue is 0 the module bar
				// stays at 0.
				nPercent = a_args.Value * 100 / a_args.maxValue;
			}

			m_ctrlModulProgressBar.Value = nPercent;
			m_ctrlAllProgressBar.Value = m_nPosOffset + a_args.Value;
			// For example, Maximum 10, offset 4 and Value 3 set the bar to 7, which shows as 70
			// percent.
			int nPercentAll = m_ctrlAllProgressBar.Value * 100 / m_ctrlAllProgressBar.Maximum;
			m_ctrlCompleteInstallLabel.Text = m_rm.getString("strCompleteInstallationProgress").Replace("$nPercent$", nPercentAll.ToString());

			m_ctrlModulInstall.Text = a_args.text;
			// A module counts as finished when its value reaches its maximum; its size is then
			// added to the offset for the next module.
			if (a_args.Value == a_args.maxValue)
			{
				m_nPosOffset += a_args.maxValue;

				//is uninstall complete
				if (m_nPosOffset == m_ctrlAllProgressBar.Maximum)
				{
					m_ctrlUninstallWizzard.SelectedPage = m_ctrlFinishPage;
					m_bAllowCancel = true;
					if (CMoveFileEx.isRestartPending())
					{
						m_ctrlRestartGroupBox.Visible = true;
					}
					else
					{
						m_ctrlRestartGroupBox.Visible = false;
					}
				}
			}
		}

		private void CSUTForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Cancelling the event keeps the form open; the wizard's Cancel and Finish buttons
			// both go through Close and reach this check.
			e.Cancel = !m_bAllowCancel;
		}
		
		private void m_ctrlUninstallModuleWizardPage_BeforeDisplay(object sender, System.EventArgs e)
		{
		}

		private void m_ctrlUninstallPage_AfterDisplay(object sender, System.EventArgs e)
		{
			//if no modules are selected or only one, switch directly to the final page
			if (m_Uninstall.getUninstallActionCount() <= 1)
			{
				//now it is allowed to close the wizard
				m_bAllowCancel = true;
				// With at most one action, this jump to the finish page happens here rather than
				// in the progress handler.
				m_ctrlUninstallWizzard.SelectedPage = m_ctrlFinishPage;
			}
		}

		private void m_ctrlUninstallWizzard_Cancel(object sender, System.EventArgs e)
		{
			Close();
		}

		private void m_ctrlUninstallWizzard_Finish(object sender, System.EventArgs e)
		{
			// restart if needed
			if (m_ctrlRestartGroupBox.Visible && m_ctrlRestartNowRadioButton.Checked)
			{
				CSIT.closeLog();
				// If projects are still registered, CNative.ExitSystem is called; otherwise
				// CSIT.deleteOnCloseAndRestart is used.
				if (CSITRegistry.anyProjectsInstalled())
				{
					// forced reboot, reason: planned application installation
					CNative.ExitSystem(6u, 0x80040002u);
				}
				else
				{
					CSIT.deleteOnCloseAndRestart();
				}
			}
			Close();
		}

		private void m_ctrlModuleUninstallRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			setNextPage();
		}

		private void m_ctrlCompleteUninstallRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			setNextPage();
		}

		/// <summary>
		/// Called on every checked change of either radio button, so the page order always follows
		/// the current choice.
		/// </summary>
		private void setNextPage()
		{
			if (m_ctrlCompleteUninstallRadioButton.Checked)
			{
				m_ctrlUninstallWelcomeWizardPage.NextPage = m_ctrlUninstallPage;
			}
			else
			{
				m_ctrlUninstallWelcomeWizardPage.NextPage = m_ctrlUninstallModuleWizardPage;
			}
		}

		/// <summary>
		/// Replaces the placeholder key names set in the designer with strings from m_rm; the
		/// welcome title also has $INSTALLATION_NAME$ replaced by the display name.
		/// </summary>
		private void initGUILanguages()
		{
			//Text
			Text = m_Uninstall.displayName;

			m_ctrlUninstallWizzard.NextText = m_rm.getString("strNext");
			m_ctrlUninstallWizzard.PreviousText = m_rm.getString("strPrevious");
			m_ctrlUninstallWizzard.FinishText = m_rm.getString("strFinish");
			m_ctrlUninstallWizzard.CancelText = m_rm.getString("strCancel");

			m_ctrlUninstallWelcomeWizardPage.Text = m_rm.getString("strWelcomeUninstall").Replace("$INSTALLATION_NAME$", m_Uninstall.displayName);
			m_ctrlWhatDoYouWantLabel.Text = m_rm.getString("strWhatDoYouWant");
			m_ctrlCompleteUninstallRadioButton.Text = m_rm.getString("strCompleteUninstall");
			m_ctrlModuleUninstallRadioButton.Text = m_rm.getString("strModuleUninstall");

			m_ctrlUninstallModuleWizardPage.Text = m_rm.getString("strModuleSelection");
			m_ctrlUninstallModuleWizardPage.Description = m_rm.getString("strSelectUninstallModules");
			m_ctrlDescriptionGroupBox.Text = m_rm.getString("strDescription");

			m_ctrlUninstallPage.Text = m_rm.getString("strUninstallRunning");

			m_ctrlFinishPage.Text = m_rm.getString("strUninstallComplete");
			m_ctrlFinishPage.ProceedText = m_rm.getString("strProceed3");

			//Restart
			m_ctrlRestartLabel1.Text = m_rm.getString("strRestartLabelUninstall");
			m_ctrlRestartLabel2.Text = m_rm.getString("strRestartLabel2");
			m_ctrlRestartNowRadioButton.Text = m_rm.getString("strRestartNow");
			m_ctrlRestartLaterRadioButton.Text = m_rm.getString("strRestartLater");
		}

		private void m_ctrlUninstallWelcomeWizardPage_BeforeDisplay(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// A node left in the checked state triggers checkUnusedModules, and any other state
		/// triggers uncheckNeededModules; afterModuleCheck then runs in both cases.
		/// </summary>
		private void m_ctrlTreeView_AfterCheck(object sender, TreeViewEventArgs e)
		{
			//Remove/Insert linked modules
			if (e.Node.ImageIndex == CTriStateTreeView.STATE_CHECKED)
			{
				m_Uninstall.checkUnusedModules();
			}
			else
			{
				m_Uninstall.uncheckNeededModules();
			}

			//Update Tree
			m_Uninstall.afterModuleCheck();
		}

		private void m_ctrlTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// A module node shows its long text. Any other node lists its children; for example,
			// node A with children B and C gives "A:", then " - B" and " - C", each followed by a
			// blank line.
			if (m_ctrlTreeView.SelectedNode.Tag is CUninstallModule)
			{
				m_ctrlDescriptionTextBox.Text = ((CUninstallModule) m_ctrlTreeView.SelectedNode.Tag).longText;
			}
			else
			{
				string strText = m_ctrlTreeView.SelectedNode.Text + ":\r\n\r\n";
				foreach(TreeNode childNode in m_ctrlTreeView.SelectedNode.Nodes)
				{
					strText = strText + " - " + childNode.Text + "\r\n\r\n";
				}
				m_ctrlDescriptionTextBox.Text = strText;
			}
		}

		private void m_ctrlFinishPage_BeforeDisplay(object sender, System.EventArgs e)
		{
			// Restart visibility is checked again on every display, because the finish page can
			// also be reached through AfterDisplay without the progress handler setting it.
			if (CMoveFileEx.isRestartPending())
			{
				m_ctrlRestartGroupBox.Visible = true;
			}
			else
			{
				m_ctrlRestartGroupBox.Visible = false;
			}
		}
	}
}
