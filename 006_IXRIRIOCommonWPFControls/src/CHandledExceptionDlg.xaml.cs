/*
 * Shows a modal report dialog for a caught exception. The static show builds the dialog, fills in
 * the error report text and a screenshot file through CErrorReportHelper, and takes the owner
 * window and title from the running application when it can. The send button asks for a user
 * description and whether to include the screenshot. It then mails the report on a separate STA
 * thread, which writes the report into a temporary HTML file, attaches it and deletes it
 * afterwards. Closing the dialog deletes the screenshot file.
 */
using System;
using System.Windows;
using System.IO;
using System.Diagnostics;
using IXRIRIO.BaseTools;
using IXRIRIO.Win32Mapi;
using System.Threading;

namespace IXRIRIO.CommonWPFControls
{
  /// <summary>
  /// Interaction logic for CHandledExceptionDlg.xaml
  /// </summary>
  public partial class CHandledExceptionDlg : Window
  {
    /// <summary>
    /// The file name with the created screenshot inside
    /// </summary>
    private string m_strScreenShotFile;

    /// <summary>
    /// Generated error message
    /// </summary>
    private string m_strErrorMessage;

    /// <summary>
    /// Stores whether a screenshot shall be send together with the error report.
    /// </summary>
    private bool m_bSendScreenShot;

    /// <summary>
    /// User description from the e-mail form; it is set before the mail thread starts and is read
    /// by that thread.
    /// </summary>
    private string m_strAddEmailText="";

    /// <summary>
    /// The constructor is private, so dialogs are only created through show, which always calls
    /// setException before displaying.
    /// </summary>
    private CHandledExceptionDlg()
    {
      InitializeComponent();

      Closed += new EventHandler(CHandledExceptionDlg_Closed);
    }

    private void CHandledExceptionDlg_Closed(object sender, EventArgs e)
    {
      // Errors while deleting are swallowed, so a locked or vanished screenshot file never makes
      // closing throw.
      if (m_strScreenShotFile != null && File.Exists(m_strScreenShotFile))
      {
        try
        {
          File.Delete(m_strScreenShotFile);
        }
        catch
        {
        }
      }
    }

    /// <summary>
    /// fills the error report data
    /// </summary>
    /// <param name="a_exception">exception to show</param>
    private void setException(Exception a_exception)
    {
      // Exceptions raised through reflection calls arrive wrapped in a TargetInvocationException.
      // Only one level is unwrapped, so the report and headline show the inner cause.
      if (a_exception is System.Reflection.TargetInvocationException)
      {
        a_exception = a_exception.InnerException;
      }
      m_strErrorMessage = CErrorReportHelper.generateErrorReport(a_exception);
      m_ctrlErrorMessageTextBox.Text = m_strErrorMessage;
      // The screenshot is taken while the report is filled, before the dialog itself is shown.
      m_strScreenShotFile = CErrorReportHelper.generateScreenShotFile();
      m_ctrlMainMessageTextBlock.Text = a_exception.Message;
    }

    /// <summary>
    /// shows the data to the given exception
    /// </summary>
    /// <param name="a_exception">exception to show</param>
    public static void show(Exception a_exception)
    {
      CHandledExceptionDlg dialog = new CHandledExceptionDlg();
      dialog.setException(a_exception);

      // The process's main module name is the fallback title when no main window can be used.
      string strOwnerTitle = System.Diagnostics.Process.GetCurrentProcess().MainModule.ModuleName;
      // CheckAccess keeps the main window from being touched off the application's dispatcher
      // thread; called from another thread, the dialog stays ownerless.
      if (Application.Current != null && Application.Current.CheckAccess())
      {
        if (!object.ReferenceEquals(Application.Current.MainWindow, dialog))
        {
          if (Application.Current.MainWindow != null)
          {
            strOwnerTitle = Application.Current.MainWindow.Title;
          }
          // Only an initialized main window becomes the owner.
          if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsInitialized)
          {
            dialog.Owner = Application.Current.MainWindow;
          }
        }
      }
      dialog.Title = strOwnerTitle;
      try
      {
        dialog.ShowDialog();
      }
      catch (Exception)
      {
        // If showing with an owner throws, the dialog is shown once more without one.
        dialog.Owner = null;
        dialog.ShowDialog();
      }
    }

    /// <summary>
    /// Method that is called when the Send E-Mail button is pressed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void m_ctrlSendEMailButton_Click(object sender, RoutedEventArgs e)
    {
      CEmailForm form = new CEmailForm();
      if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        m_strAddEmailText = form.addText;
        m_bSendScreenShot = form.screenShoot;
        Thread workEmailThread = new Thread(sendMailThread);
        // The apartment state has to be set before Start. The click handler returns without
        // waiting for the mail.
        workEmailThread.SetApartmentState(ApartmentState.STA);
        workEmailThread.Start();
      }
    }


    /// <summary>
    /// thread method to emil the error
    /// </summary>
    [STAThread]
    private void sendMailThread()
    {
      CMapi mail = new CMapi();
      mail.AddRecip("feedback@vendor.example", null, false);
      // A "N"-formatted GUID gives 32 hex digits, so each report file in the Personal folder gets
      // its own name.
      string tempName = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\exception" + Guid.NewGuid().ToString("N") + ".html";
      string fileText = "User Description of the problem:\r\n" + m_strAddEmailText;
      fileText += "\r\n\r\n" + m_strErrorMessage;
      string messageText = "<!DOCTYPE html PUBLIC \"-//W3C//DTD HTML 4.01 Transitional//EN\"><html><head></head><body>";
      messageText += CMapi.convertToHTMLString(fileText);
      messageText += "</body></html>";
      StreamWriter outfile = File.CreateText(tempName);
      outfile.Write(messageText);
      outfile.Close();
      mail.Attach(tempName);
      if (m_bSendScreenShot)
      {
        mail.Attach(m_strScreenShotFile);
      }
        // Both message boxes run on the mail thread; a failed send adds the text from
        // mail.Error().
        if (mail.Send("Handled Exception Message Report:" + System.Windows.Forms.Application.ProductName, null) == false)
        System.Windows.Forms.MessageBox.Show("Unable to send the e-mail." + mail.Error(),
          "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
        else
        System.Windows.Forms.MessageBox.Show("Thank you for helping us improve our applications.\r\n" +
          "\r\n" +
          "An e-mail was generated using your default e-mail client.\r\n" +
          "Check that the e-mail has been sent and is no longer saved in the client's outbox.", "Thank You",
          System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
      // Show blocks, so the temporary file is only deleted after the user closes the message box.
      File.Delete(tempName);
    }
  }
}
