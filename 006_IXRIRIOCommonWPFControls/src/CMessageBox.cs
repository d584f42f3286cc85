using System;
using System.Windows;
using System.Windows.Media;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using IXRIRIO.TurboDataSet;
using Microsoft.Win32;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// Wrapper around CMessageBoxDlg.
    /// </summary>
    public class CMessageBox
    {
        private static bool m_bStackTrace; //< Append a stack trace to the messages?
        private static bool m_bAnswersLoaded; //< Were the answers loaded?
        private static Dictionary<string, MessageBoxResultEx> m_globalMessageBoxAnswerDict; //< Message box answers.

        /// <summary>
        /// Static constructor.
        /// </summary>
        static CMessageBox()
        {
            m_bStackTrace = false;
            m_bAnswersLoaded = false;

            m_globalMessageBoxAnswerDict = new Dictionary<string, MessageBoxResultEx>();

            // The registry value must be a DWORD: the cast below throws for any other type, and
            // the exception is thrown from the static constructor.
            RegistryKey masterRegKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\IXRIRIO AG");
            if (masterRegKey != null)
            {
                object objValue = masterRegKey.GetValue("StackTrace_CommonWPFControlsMessageBox");
                if (objValue != null)
                {
                    // Any non-zero value turns the stack trace on for every message box shown by
                    // this process.
                    m_bStackTrace = (int)objValue == 0 ? false : true;
                }
                masterRegKey.Close();
            }
        }

        /// <summary>
        /// Display a message box.
        /// </summary>
        /// <param name="a_strText">The message to display.</param>
        /// <returns>The result of displaying the message.</returns>
        public static MessageBoxResultEx Show(string a_strText)
        {
            return Show(a_strText, null, null, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Display a message box.
        /// </summary>
        /// <param name="a_strText">The message to display.</param>
        /// <param name="a_strCaption">The message title.</param>
        /// <returns>The result of displaying the message.</returns>
        public static MessageBoxResultEx Show(string a_strText, string a_strCaption)
        {
            return Show(a_strText, null, a_strCaption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }


        /// <summary>
        /// Display a message box.
        /// </summary>
        /// <param name="a_strText">The message to display.</param>
        /// <param name="a_strCaption">The message title.</param>
        /// <param name="a_buttons">The messages buttons.</param>
        /// <returns>The result of displaying the message.</returns>
        public static MessageBoxResultEx Show(string a_strText, string a_strCaption, MessageBoxButtons a_buttons)
        {
            return Show(a_strText, null, a_strCaption, a_buttons, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }


        /// <summary>
        /// Display a message box.
        /// </summary>
        /// <param name="a_strText">The message to display.</param>
        /// <param name="a_strCaption">The message title.</param>
        /// <param name="a_buttons">The messages buttons.</param>
        /// <param name="a_icon">The messages icon.</param>
        /// <returns>The result of displaying the message.</returns>
        public static MessageBoxResultEx Show(string a_strText, string a_strCaption, MessageBoxButtons a_buttons, MessageBoxIcon a_icon)
        {
            return Show(a_strText, null, a_strCaption, a_buttons, a_icon, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Display a message box.
        /// </summary>
        /// <param name="a_strText">The message to display.</param>
        /// <param name="a_strCaption">The message title.</param>
        /// <param name="a_buttons">The messages buttons.</param>
        /// <param name="a_icon">The messages icon.</param>
        /// <param name="a_defaultButton">The default button of the message.</param>
        /// <returns>The result of displaying the message.</returns>
        public static MessageBoxResultEx Show(string a_strText, string a_strCaption, MessageBoxButtons a_buttons, MessageBoxIcon a_icon, MessageBoxDefaultButton a_defaultButton)
        {
            return Show(a_strText, null, a_strCaption, a_buttons, a_icon, a_defaultButton);
        }

        /// <summary>
        /// Display a message box.
        /// </summary>
        /// <param name="a_strText">The message to display.</param>
        /// <param name="a_strDesc">The message description.</param>
        /// <param name="a_strCaption">The message title.</param>
        /// <returns>The result of displaying the message.</returns>
        public static MessageBoxResultEx Show(string a_strText, string a_strDesc, string a_strCaption)
        {
            return Show(a_strText, a_strDesc, a_strCaption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }


        /// <summary>
        /// Display a message box.
        /// </summary>
        /// <param name="a_strText">The message to display.</param>
        /// <param name="a_strDesc">The message description.</param>
        /// <param name="a_strCaption">The message title.</param>
        /// <param name="a_buttons">The messages buttons.</param>
        /// <returns>The result of displaying the message.</returns>
        public static MessageBoxResultEx Show(string a_strText, string a_strDesc, string a_strCaption, MessageBoxButtons a_buttons)
        {
            return Show(a_strText, a_strDesc, a_strCaption, a_buttons, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }


        /// <summary>
        /// Display a message box.
        /// </summary>
        /// <param name="a_strText">The message to display.</param>
        /// <param name="a_strDesc">The message description.</param>
        /// <param name="a_strCaption">The message title.</param>
        /// <param name="a_buttons">The messages buttons.</param>
        /// <param name="a_icon">The messages icon.</param>
        /// <returns>The result of displaying the message.</returns>
        public static MessageBoxResultEx Show(string a_strText, string a_strDesc, string a_strCaption, MessageBoxButtons a_buttons, MessageBoxIcon a_icon)
        {
            return Show(a_strText, a_strDesc, a_strCaption, a_buttons, a_icon, MessageBoxDefaultButton.Button1);
        }

        
        /// <summary>
        /// Display a message box.
        /// </summary>
        /// <param name="a_strText">The message to display.</param>
        /// <param name="a_strDesc">The message description.</param>
        /// <param name="a_strCaption">The message title.</param>
        /// <param name="a_buttons">The messages buttons.</param>
        /// <param name="a_icon">The messages icon.</param>
        /// <param name="a_defaultButton">The default button of the message.</param>
        /// <returns>The result of displaying the message.</returns>
        public static MessageBoxResultEx Show(string a_strText, string a_strDesc, string a_strCaption, MessageBoxButtons a_buttons, MessageBoxIcon a_icon, MessageBoxDefaultButton a_defaultButton)
        {
            return Show(a_strText, a_strDesc, a_strCaption, a_buttons, a_icon, a_defaultButton, null);
        }

        /// <summary>
        /// Display a message box.
        /// </summary>
        /// <param name="a_strText">The message to display.</param>
        /// <param name="a_strDesc">The message description.</param>
        /// <param name="a_strCaption">The message title.</param>
        /// <param name="a_buttons">The messages buttons.</param>
        /// <param name="a_icon">The messages icon.</param>
        /// <param name="a_defaultButton">The default button of the message.</param>
        /// <param name="a_owner">The owner of the message box.</param>
        /// <returns>The result of displaying the message.</returns>
        public static MessageBoxResultEx Show(string a_strText, string a_strDesc, string a_strCaption, MessageBoxButtons a_buttons, MessageBoxIcon a_icon, MessageBoxDefaultButton a_defaultButton, Window a_owner)
        {
            string[] strMessageBoxButtons;
            switch (a_buttons)
            {
                case MessageBoxButtons.OK:
                    strMessageBoxButtons = new string[] { CWPFCommonLanguages.rm.getString("strOKButton") };
                    break;
                case MessageBoxButtons.OKCancel:
                    strMessageBoxButtons = new string[] { CWPFCommonLanguages.rm.getString("strOKButton"), CWPFCommonLanguages.rm.getString("strCancelButton") };
                    break;
                case MessageBoxButtons.YesNo:
                    strMessageBoxButtons = new string[] { CWPFCommonLanguages.rm.getString("strYesButton"), CWPFCommonLanguages.rm.getString("strNoButton") };
                    break;
                case MessageBoxButtons.YesNoCancel:
                    strMessageBoxButtons = new string[] { CWPFCommonLanguages.rm.getString("strYesButton"), CWPFCommonLanguages.rm.getString("strNoButton"), CWPFCommonLanguages.rm.getString("strCancelButton") };
                    break;
                default:
                    // Only these four button sets map to localized captions; any other value is
                    // rejected before the dialog is built.
                    throw new ArgumentException();
            }

            MessageBoxResultEx[] messageBoxResults;
            switch (a_buttons)
            {
                case MessageBoxButtons.OK:
                    // OK has a single button whose result is left at the enum's default value, not
                    // MessageBoxResultEx.OK.
                    messageBoxResults = new MessageBoxResultEx[1];
                    break;
                case MessageBoxButtons.OKCancel:
                    messageBoxResults = new MessageBoxResultEx[] { MessageBoxResultEx.OK, MessageBoxResultEx.Cancel };
                    break;
                case MessageBoxButtons.YesNo:
                    messageBoxResults = new MessageBoxResultEx[] { MessageBoxResultEx.Yes, MessageBoxResultEx.No };
                    break;
                case MessageBoxButtons.YesNoCancel:
                    messageBoxResults = new MessageBoxResultEx[] { MessageBoxResultEx.Yes, MessageBoxResultEx.No, MessageBoxResultEx.Cancel };
                    break;
                default:
                    throw new ArgumentException();
            }

            MessageBoxResultEx result = Show(a_strText, a_strDesc, a_strCaption, strMessageBoxButtons, a_icon, a_defaultButton, null, a_owner);

            // Closing the dialog without a button already yields Cancel, so it is passed straight
            // through.
            if (result == MessageBoxResultEx.Cancel)
            {
                return MessageBoxResultEx.Cancel;
            }

            // Button1 to Button3 index into messageBoxResults, which holds as many entries as
            // captions were built above, so the index stays in range.
            switch (result)
            {
                case MessageBoxResultEx.Button1:
                    return messageBoxResults[0];
                case MessageBoxResultEx.Button2:
                    return messageBoxResults[1];
                case MessageBoxResultEx.Button3:
                    return messageBoxResults[2];
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Displays an exception in a message box.
        /// </summary>
        /// <param name="a_exception">The exception.</param>
        public static void Show(Exception a_exception)
        {
            string strText = a_exception.Message;
            // Only the first line is kept as the headline; the full text still reaches the dialog
            // through ToString() in the description. A newline at position zero is not cut.
            if( strText.IndexOf( System.Environment.NewLine ) > 0 )
            {
                strText = strText.Substring( 0, strText.IndexOf( System.Environment.NewLine ) );
            }

            Show(strText, a_exception);
        }

        public static void Show(string a_strError, Exception a_exception)
        {
            string strDesc = "";
            if (a_exception != null)
            {
                strDesc = a_exception.ToString();
            }

            // The caption is null here, so it falls back to the owner, main window or process
            // name, and "OK" is not localized.
            Show(a_strError, strDesc, null, new string[] { "OK" }, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, null);
        }


        /// <summary>
        /// Display a message box.
        /// </summary>
        /// <param name="a_strText">The message to display.</param>
        /// <param name="a_strDescText">The message description.</param>
        /// <param name="a_strCaption">The message title.</param>
        /// <param name="a_strButtonText">The message buttons.</param>
        /// <param name="a_icon">The message icon.</param>
        /// <param name="a_defaultButton">The default button.</param>
        /// <param name="a_strNotShowAgainDesc">Description used when the "Don't show this message again" check-box is checked. If this is null, the check-box will be disabled.</param>
        /// <returns>The result of displaying the message.</returns>
        public static MessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, string[] a_strButtonText, MessageBoxIcon a_icon, MessageBoxDefaultButton a_defaultButton, string a_strNotShowAgainDesc)
        {
            return Show(a_strText, a_strDescText, a_strCaption, a_strButtonText, a_icon, a_defaultButton, a_strNotShowAgainDesc, null);
        }

        /// <summary>
        /// This routine places the first sentence of the text into the text box and
        /// the rest into the description box.
        /// </summary>
        /// <param name="a_strText">The text to split into two parts.</param>
        /// <param name="a_strCaption">The caption shown in the dialog.</param>
        public static void ShowErrorText(string a_strText, string a_strCaption)
        {
            // Only '\r' marks the split, so text broken by '\n' alone stays in one piece.
            int iFirstNewLinePos = a_strText.IndexOf('\r');
            string strMainText, strDescriptionText;
            // A break at the very start or as the last character leaves the text whole; for
            // "Failed.\r\nDetails" the main text is "Failed." and the description is "\nDetails".
            if (iFirstNewLinePos > 0 && iFirstNewLinePos < a_strText.Length - 1)
            {
                strMainText = a_strText.Substring(0, iFirstNewLinePos).Replace("\r", "").Replace("\n", "");
                strDescriptionText = a_strText.Substring(iFirstNewLinePos + 1);
            }
            else
            {
                strMainText = a_strText;
                strDescriptionText = "";
            }

            Show(strMainText, strDescriptionText, a_strCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand,
                MessageBoxDefaultButton.Button1);

        }


        /// <summary>
        /// Display a message box.
        /// </summary>
        /// <param name="a_strText">The message to display.</param>
        /// <param name="a_strDescText">The message description.</param>
        /// <param name="a_strCaption">The message title.</param>
        /// <param name="a_strButtonText">The message buttons.</param>
        /// <param name="a_icon">The message icon.</param>
        /// <param name="a_defaultButton">The default button.</param>
        /// <param name="a_strNotShowAgainDesc">Description used when the "Don't show this message again" check-box is checked. If this is null, the check-box will be disabled.</param>
        /// <param name="a_owner">The owner of the message box.</param>
        /// <returns>The result of displaying the message.</returns>
        public static MessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, string[] a_strButtonText, MessageBoxIcon a_icon, MessageBoxDefaultButton a_defaultButton, string a_strNotShowAgainDesc, Window a_owner)
        {
            // The stack trace is appended before the saved answer is looked up, so it is added
            // even when no dialog is shown.
            AddStackTrace(ref a_strDescText);
            // Answers load lazily on the first call, so the settings file is read only once per
            // process.
            LoadAnswers();

            if (!string.IsNullOrEmpty(a_strNotShowAgainDesc))
            {

                // A remembered answer is returned without showing anything; the key is the "don't
                // ask again" text itself, so changing that text loses the stored answer.
                if (m_globalMessageBoxAnswerDict.ContainsKey(a_strNotShowAgainDesc))
                {
                    return m_globalMessageBoxAnswerDict[a_strNotShowAgainDesc];
                }
            }

            // The range is checked after the remembered-answer shortcut, so an invalid button
            // array can go unnoticed while an answer is stored.
            if (a_strButtonText.Length < 1)
            {
                throw new ArgumentOutOfRangeException("There must be at least one button in a messagebox!");
            }
            if (a_strButtonText.Length > 3)
            {
                throw new ArgumentOutOfRangeException("A maximum of three buttons are allowed in a messagebox!");
            }

            CMessageBoxDlg dlg = new CMessageBoxDlg();

            dlg.m_ctrlMainMessageTextBlock.Text = a_strText;
            dlg.m_ctrlDescriptionTextBlock.Text = a_strDescText;

            if (string.IsNullOrEmpty(a_strDescText))
            {
                dlg.m_ctrlDescriptionTextBlock.Visibility = Visibility.Collapsed;
            }

            // Only null triggers the fallback; an empty caption is shown as empty.
            if (a_strCaption == null)
            {
                if( a_owner != null )
                {
                    a_strCaption = a_owner.Title;
                }
                else
                {
                    // CheckAccess guards against reading MainWindow from another thread; off the
                    // UI thread the process module name is used instead.
                    if( Application.Current != null && Application.Current.CheckAccess() && Application.Current.MainWindow != null )
                    {
                        a_strCaption = Application.Current.MainWindow.Title;
                    }
                    else
                    {
                        a_strCaption = Process.GetCurrentProcess().MainModule.ModuleName;
                    }
                }
            }
            dlg.Title = a_strCaption;

            dlg.m_ctrlButton1TextBlock.Text = a_strButtonText[0];
            if (a_strButtonText.Length > 1)
            {
                dlg.m_ctrlButton2.Visibility = Visibility.Visible;
                dlg.m_ctrlButton2TextBlock.Text = a_strButtonText[1];
            }

            if (a_strButtonText.Length > 2)
            {
                dlg.m_ctrlButton3.Visibility = Visibility.Visible;
                dlg.m_ctrlButton3TextBlock.Text = a_strButtonText[2];
            }

            // Making Button2 or Button3 the default while that button is collapsed leaves the
            // Enter key with no visible target.
            switch (a_defaultButton)
            {
                case MessageBoxDefaultButton.Button1:
                    dlg.m_ctrlButton1.IsDefault = true;
                    break;
                case MessageBoxDefaultButton.Button2:
                    dlg.m_ctrlButton2.IsDefault = true;
                    break;
                case MessageBoxDefaultButton.Button3:
                    dlg.m_ctrlButton3.IsDefault = true;
                    break;
                default:
                    throw new ArgumentException();
            }

            // We set the icon 
            switch (a_icon)
            {
                case MessageBoxIcon.Hand:
                    dlg.m_ctrlImage.Source = (ImageSource)dlg.FindResource("errorImage");
                    // Both the image in the content and the window icon come from the same
                    // embedded .ico resource.
                    dlg.Icon = BitmapFrame.Create(new Uri("pack://application:,,,/CommonWPFControls;Component/error.ico"));
                    break;
                case MessageBoxIcon.Asterisk:
                    dlg.m_ctrlImage.Source = (ImageSource)dlg.FindResource("informationImage");
                    dlg.Icon = BitmapFrame.Create(new Uri("pack://application:,,,/CommonWPFControls;Component/information.ico"));
                    break;
                case MessageBoxIcon.Question:
                    dlg.m_ctrlImage.Source = (ImageSource)dlg.FindResource("questionImage");
                    dlg.Icon = BitmapFrame.Create(new Uri("pack://application:,,,/CommonWPFControls;Component/question.ico"));
                    break;
                case MessageBoxIcon.Exclamation:
                    dlg.m_ctrlImage.Source = (ImageSource)dlg.FindResource("warningImage");
                    dlg.Icon = BitmapFrame.Create(new Uri("pack://application:,,,/CommonWPFControls;Component/warning.ico"));
                    break;
                default:
                    dlg.m_ctrlImage.Visibility = Visibility.Collapsed;
                    break;
            }

            // The check-box shows whenever the text is non-null, but an empty string never matches
            // a saved answer and would be stored as an empty key.
            if (a_strNotShowAgainDesc != null)
            {
                dlg.m_ctrlNotShowAgainCheckBox.Visibility = Visibility.Visible;
                dlg.m_ctrlNotShowAgainCheckBoxTextBlock.Text = CWPFCommonLanguages.rm.getString("m_ctrlNotShowAgainCheckBox");
                dlg.m_ctrlNotShowAgainCheckBoxToolTip.Text = CWPFCommonLanguages.rm.getString("m_ctrlNotShowAgainCheckBoxToolTip");
            }

            // Set the owner:
            if (a_owner != null)
            {
                // An icon chosen for the message takes priority over the owner's icon.
                if( dlg.Icon == null )
                {
                    dlg.Icon = a_owner.Icon;
                }
                dlg.Owner = a_owner;
            }
            else
            {
                if( Application.Current != null )
                {
                    if( dlg.Icon == null && Application.Current.CheckAccess() && Application.Current.MainWindow != null )
                    {
                        dlg.Icon = Application.Current.MainWindow.Icon;
                    }
                    if( Application.Current.CheckAccess() )
                    {
                        // The active window becomes the owner so the dialog stays in front of the
                        // window the user is working in.
                        foreach( Window window in Application.Current.Windows )
                        {
                            if( window.IsActive )
                            {
                                dlg.Owner = window;
                                break;
                            }
                        }
                    }
                }
            }

            // Set the position:
            if( dlg.Owner == null )
            {
                dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else
            {
                dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            // Display it
            dlg.ShowDialog();

            // pressedButton stays 0 when the window is closed by its close box or Alt+F4.
            if (dlg.pressedButton == 0)
            {
                return MessageBoxResultEx.Cancel;
            }

            MessageBoxResultEx result = MessageBoxResultEx.Cancel;
            switch (dlg.pressedButton)
            {
                case 1:
                    result = MessageBoxResultEx.Button1;
                    break;
                case 2:
                    result = MessageBoxResultEx.Button2;
                    break;
                case 3:
                    result = MessageBoxResultEx.Button3;
                    break;
                default:
                    throw new InvalidOperationException();
            }


            
            
            // A close without a button returned earlier, so Cancel from closing the window is
            // never remembered.
            if( dlg.m_ctrlNotShowAgainCheckBox.IsChecked == true )
            {
                SaveAnswer( a_strNotShowAgainDesc, result );
            }

            return result;
        }

        /// <summary>
        /// Append a stack trace to the message.
        /// </summary>
        /// <param name="a_strText">The message to append to.</param>
        private static void AddStackTrace(ref string a_strText)
        {
            if (m_bStackTrace)
            {
                // Use a stack trace to get some information of where the message box call was made.
                StackTrace stackTrace = new StackTrace(2, true);

                // The first two frames are skipped so the trace starts at the caller of Show. The
                // lines are double-spaced to keep them readable in the wrapping text block.
                a_strText = a_strText + Environment.NewLine + Environment.NewLine + stackTrace.ToString().Replace(Environment.NewLine, Environment.NewLine + Environment.NewLine);
            }
        }

        /// <summary>
        /// Saves an answer selection.
        /// </summary>
        /// <param name="a_strNotShowAgainDesc">Unique identifier.</param>
        /// <param name="a_answer">The answer</param>
        private static void SaveAnswer(string a_strNotShowAgainDesc, MessageBoxResultEx a_answer)
        {
            // The indexer replaces any earlier answer stored under the same key, whereas Add in
            // LoadAnswers would throw on a duplicate.
            m_globalMessageBoxAnswerDict[a_strNotShowAgainDesc] = a_answer;

            SaveAnswers();
        }
        /// <summary>
        /// Writes the whole dictionary on each change, replacing the file's earlier contents.
        /// </summary>
        private static void SaveAnswers()
        {
            try
            {
                string strFileName = GetSaveAnswerFileName();

                CTurboDataSet tdsDataSet = new CTurboDataSet();
                CTurboDataTable table = new CTurboDataTable("savedAnswers");
                table.addColumn("Desc");
                table.addColumn("Answer");
                
                foreach (KeyValuePair<string, MessageBoxResultEx> pair in m_globalMessageBoxAnswerDict)
                {
                    table.addRow(new string[] { pair.Key, pair.Value.ToString() });
                }

                tdsDataSet.addTable(table);
                tdsDataSet.saveXml(strFileName);
            }
            catch (Exception exception)
            {
                // Errors are reported through a message box, not thrown, so callers that save or
                // delete answers keep running.
                Show("Failed to save the message box settings!", exception);
            }
        }

        /// <summary>
        /// Loads the previous answers.
        /// </summary>
        private static void LoadAnswers()
        {
            if (!m_bAnswersLoaded)
            {
                try
                {
                    // The flag is set before reading so a failing file is not retried, and the
                    // error box shown below does not load again.
                    m_bAnswersLoaded = true;
                    string strFileName = GetSaveAnswerFileName();
                    if (File.Exists(strFileName))
                    {
                        CTurboDataSet tdsDataSet = new CTurboDataSet();
                        tdsDataSet.readXml(strFileName);
                        CTurboDataTable table = tdsDataSet.getTable("savedAnswers");

                        for (int k = 0; k < table.rowCount; k++)
                        {
                            // Rows with a duplicate key or an unknown answer name throw, and the
                            // rows loaded before them stay in the dictionary.
                            m_globalMessageBoxAnswerDict.Add(table.getItem("Desc", k), (MessageBoxResultEx)Enum.Parse(typeof(MessageBoxResultEx), table.getItem("Answer", k)));
                        }
                    }
                }
                catch (Exception exception)
                {
                    Show("Failed to load the message box settings!", exception);
                }
            }
        }

        /// <summary>
        /// This value is added to the filename for the file in which the saved answers are stored.
        /// </summary>
        public static string saveAnswerFileNameExt
        {
            get;
            set;
        }


        /// <summary>
        /// The the filename of the file in which the saved answers are stored.
        /// </summary>
        /// <returns>The filename.</returns>
        private static string GetSaveAnswerFileName()
        {
            string strPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // A per-user folder under the roaming application data directory, created on first
            // use.
            strPath = Path.Combine(strPath, "IXRIRIO AG\\CommonWPFControls\\MessageBox\\");
            if (!Directory.Exists(strPath))
            {
                Directory.CreateDirectory(strPath);
            }
            // The file name includes the entry assembly's version, so each new version starts with
            // no remembered answers.
            string strFileNameTopPart = Assembly.GetEntryAssembly().GetName().Name + "_" + Assembly.GetEntryAssembly().GetName().Version.ToString();

            // We add a custom filename ext:
            if( saveAnswerFileNameExt != null )
            {
                strFileNameTopPart += "_" + saveAnswerFileNameExt;
            }

            strFileNameTopPart += ".xml";

            strPath = Path.Combine(strPath, strFileNameTopPart);

            return strPath;
        }

        /// <summary>
        /// Deletes a saved answer.
        /// </summary>
        /// <param name="a_strNotShowAgainDesc">Unique identifier.</param>
        public static void deleteSavedAnswer(string a_strNotShowAgainDesc)
        {
            // Removing a missing key does nothing but still rewrites the file.
            m_globalMessageBoxAnswerDict.Remove(a_strNotShowAgainDesc);
            SaveAnswers();
        }

        /// <summary>
        /// Deletes all saved answers.
        /// </summary>
        public static void deleteAllSavedAnswers()
        {
            // This neither loads the answers first nor resets the loaded flag, so any answers not
            // yet read stay in the file until the next load.
            m_globalMessageBoxAnswerDict.Clear();
            SaveAnswers();
        }

        /// <summary>
        /// Returns the list of all saved answer descriptions.
        /// </summary>
        /// <returns></returns>
        public static IList<string> getAllSavedAnswers()
        {
            LoadAnswers();

            List<string> strAr = new List<string>(m_globalMessageBoxAnswerDict.Count);
            foreach (string strText in m_globalMessageBoxAnswerDict.Keys)
            {
                strAr.Add(strText);
            }

            // Returns a read-only snapshot of the keys; later saves or deletes do not change the
            // returned list.
            return strAr.AsReadOnly();
        }
    }
}
