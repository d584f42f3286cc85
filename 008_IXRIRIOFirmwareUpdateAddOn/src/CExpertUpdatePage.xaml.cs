/*
 * Implements a wizard page where the user picks a firmware file while the page checks that the
 * device connection is suitable for an update. Each time the page is entered, it starts an
 * asynchronous connect under its own GUID. The callback accepts only local connections whose
 * string starts with "com" or "usb". On success it disconnects again so the next page can open its
 * own connection, and it sets m_bValidConnection. updateFileInfo runs from the constructor, the
 * text-changed handler and the callback; it reads the file's metadata and passes the file name to
 * the next page. Next is enabled only when both the file and the connection are valid.
 */
using System;
using IXRIRIO.CoreObjects;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TV4Interfaces;

using IXRIRIO.CommonWPFControls.Wizard;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.FLoad2Logic;
using IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common;

namespace IXRIRIO.FirmwareUpdateAddOn
{
	/// <summary>
	/// This class represents the expert update page
	/// </summary>
	public partial class CExpertUpdatePage : CWizardPage
	{
		#region private members
		private CWPFLanguageResourceManager m_rm;
		private CUpdateFirmwarePage m_updateFirmwarePage;
		private IApplicationRemoteControl m_applicationRemoteControl;
		private IBaseDatabase m_database;
		private bool m_bValidConnection;
		/// <summary>
		/// Identifies this page's connect and disconnect requests to the remote control, so the
		/// disconnect refers to the connection opened on entering the page.
		/// </summary>
		private Guid m_connectGUID = Guid.NewGuid();
		#endregion

		public CExpertUpdatePage(CWPFLanguageResourceManager a_rm, IBaseDatabase a_database)
		{
			InitializeComponent();

			logoImageSource = FindResource("firmwareUpdateImage") as ImageSource;

			m_rm = a_rm;
			m_rm.translateControl(this);

			m_database = a_database;

			// The remote control is fetched by key from the database's additional values, and
			// every connect and disconnect goes through it.
			m_applicationRemoteControl = m_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;

			updateFileInfo();

			// Next stays disabled until the connection callback has set m_bValidConnection and a
			// readable file is chosen.
			allowMoveNext = false;

			// Created once; this page later writes the validated connection string and file name
			// into it.
			m_updateFirmwarePage = new CUpdateFirmwarePage(m_rm, m_database);
			nextPage = m_updateFirmwarePage;

			// The connection check runs on every entry to the page, not at construction.
			enterPageEvent += new EventHandler(CExpertUpdatePage_enterPageEvent);
		}

		#region private methods
		/// <summary>
		/// Used on every rejected connection: it disconnects first, then closes the hosting window
		/// found by walking the logical parents.
		/// </summary>
		private void close()
		{
			disconnect();
			(CVisualExtention.getLogicalParentByType(this, typeof(Window)) as Window).Close();
		}

		private void connectToDeviceCallback(bool a_bSuccessful, bool a_bVersionConverted, bool a_bAbortedByUser, bool a_bAbortedByOtherCommand, object a_tag)
		{
			// Non-short-circuit OR: a failed or user-aborted connect closes the wizard, while
			// a_bAbortedByOtherCommand is not checked here.
			if (!a_bSuccessful | a_bAbortedByUser)
			{
				close();
				return;
			}

			//check if a connection could be established using a SAM onboard COM communication
			IEasyCommunicationAdapter l_easyCommunicationAdapter = m_database.getAdditionalValue("EasyCommunicationAdapter") as IEasyCommunicationAdapter;
			// The finally block disposes the adapter on every path, including the early returns
			// after an error message.
			try
			{

				IMessageBoxProvider l_messageBox = m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider;

				IRemoteClientConnection l_remoteClientConnection = l_easyCommunicationAdapter.getRemoteClientConnection();
				string l_strConnection = l_remoteClientConnection.connection;
				// The test runs on the trimmed, lower-cased string, so " USB1 " passes but
				// "tcp:..." shows the wrong-type message and closes.
				if (!(l_strConnection.ToLowerInvariant().Trim().StartsWith("com")
					|| l_strConnection.ToLowerInvariant().Trim().StartsWith("usb")))
				{
					l_messageBox.Show(
						m_rm.getString("strWrongConnectionTypeMsg"),
						m_rm.getString("strWrongConnectionTypeMsgDesc"),
						m_rm.getString("strError"),
						ProviderMessageBoxButtons.OK,
						ProviderMessageBoxIcon.Error,
						ProviderMessageBoxDefaultButton.Button1);
					close();
					return;
				}

				// The connection is handed on before the locality check; if that check fails, the
				// window closes anyway.
				m_updateFirmwarePage.connection = l_strConnection;

				if (!l_remoteClientConnection.isLocalConnection)
				{
					l_messageBox.Show(
						m_rm.getString("strNotLocalConnectionMsg"),
						m_rm.getString("strNotLocalConnectionMsgDesc"),
						m_rm.getString("strError"),
						ProviderMessageBoxButtons.OK,
						ProviderMessageBoxIcon.Error,
						ProviderMessageBoxDefaultButton.Button1);
					close();
					return;
				}

				//disconnect the used connection so the updateWizard can use it's own connection
				disconnect();
				// Set only after both checks pass; the following updateFileInfo call re-evaluates
				// allowMoveNext, so a file that was already chosen now enables Next.
				m_bValidConnection = true;

				updateFileInfo();
			}
			finally
			{
				l_easyCommunicationAdapter.Dispose();
			}
		}

		private void disconnect()
		{
			m_applicationRemoteControl.beginDisconnectFromDevice(m_connectGUID, null, null);
		}
		#endregion

		#region event handler
		private void CExpertUpdatePage_enterPageEvent(object sender, EventArgs e)
		{
			// Completion is reported to connectToDeviceCallback under the same GUID that
			// disconnect later uses.
			m_applicationRemoteControl.beginConnectToDevice(
				m_connectGUID,
				new asyncCommunicationDelegate(connectToDeviceCallback),
				false,
				null);
		}

		private void m_ctrlFileName_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			updateFileInfo();
		}
		#endregion

		#region private methods
		/// <summary>
		/// This method reads the filename from textbox and displays the file information, if it is a valid SAM firmware file
		/// </summary>
		private void updateFileInfo()
		{
			// An empty or nonexistent path hides the info box, which alone keeps allowMoveNext
			// false.
			if (m_ctrlFileNameTextBox.Text == "" || !System.IO.File.Exists(m_ctrlFileNameTextBox.Text))
			{
				m_ctrlFileInfoGroupBox.Visibility = Visibility.Hidden;
			}
			else
			{
				m_ctrlFileInfoGroupBox.Visibility = Visibility.Visible;
				m_ctrlFileErrorTextBlock.Text = "";
				// A new manager is created for each check and disposed in finally, whether or not
				// loading fails.
				CFLoad2ControlManager l_CFLoad2ControlManager = new CFLoad2ControlManager();
				try
				{
					l_CFLoad2ControlManager.loadFirmwareFiles(new String[] { m_ctrlFileNameTextBox.Text });

					// Index 0 is the single file just loaded. A missing "APP_DESC" or "FW_VER" key
					// throws; the catch block shows that message and hides the info grid, which
					// disables Next.
					System.Collections.Generic.SortedDictionary<string, IBaseMetaDataItem> l_sortedDictionaryMetaDatas = l_CFLoad2ControlManager.currentDeviceManager.loadedFirmwareFiles[0].metaDataDic;
					CBootloaderStringsMetaDataItem l_CBootloaderStringsMetaDataItem = l_sortedDictionaryMetaDatas["APP_DESC"] as CBootloaderStringsMetaDataItem;
					CVersionMetaDataItem l_CVersionMetaDataItem = l_sortedDictionaryMetaDatas["FW_VER"] as CVersionMetaDataItem;
					m_ctrlBootLoaderStringTextBlock.Text = l_CBootloaderStringsMetaDataItem.ToString();
					m_ctrlFirmwareVersionTextBlock.Text = l_CVersionMetaDataItem.ToString();
					m_updateFirmwarePage.fileName = m_ctrlFileNameTextBox.Text;
					m_ctrlInfoGrid.Visibility = Visibility.Visible;
				}
				catch (Exception exception)
				{
					m_ctrlInfoGrid.Visibility = Visibility.Hidden;
					m_ctrlFileErrorTextBlock.Text = exception.Message;
				}
				finally 
				{
					l_CFLoad2ControlManager.Dispose();
				}
			}

			// All three conditions are required; for example, a valid file with the connection not
			// yet confirmed gives false.
			allowMoveNext = m_ctrlFileInfoGroupBox.Visibility == Visibility.Visible && m_ctrlInfoGrid.Visibility == Visibility.Visible && m_bValidConnection;
		}
		#endregion

		#region event handler
		private void m_ctrlChooseSAMFileButton_Click(object sender, RoutedEventArgs e)
		{
			Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
			openFileDialog.Filter = m_rm.getString("strFileFilter");
			Nullable<bool> dialogResult = openFileDialog.ShowDialog();
			// ShowDialog returns a nullable bool, and only true replaces the text, so cancelling
			// keeps the current path.
			if (dialogResult == true)
			{
				m_ctrlFileNameTextBox.Text = openFileDialog.FileName;
			}
		}
		#endregion
	}
}
