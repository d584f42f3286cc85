/*
 * Lays out, in code, an error dialog for one exception: a label with the exception's message, a
 * read-only multiline box with its ToString text, and an OK button. A null exception leaves both
 * texts empty. OK serves as both AcceptButton and CancelButton, so Enter, Escape and a click all
 * close a modal dialog with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXRIRIO.BaseTools
{
    /// <summary>
    /// Modal dialog that shows an exception that nobody handled: its message on top, the full text
    /// (type, message, stack trace, inner exceptions) below, and an OK button that closes it.
    /// </summary>
    public class CUnhandeldExceptionForm : System.Windows.Forms.Form
    {
        private Label m_ctrlMessageLabel = new Label();
        private TextBox m_ctrlDetailsTextBox = new TextBox();
        private Button m_ctrlOkButton = new Button();

        public CUnhandeldExceptionForm(Exception a_exception)
        {
            Text = "Error";
            ClientSize = new Size(560, 360);
            FormBorderStyle = FormBorderStyle.Sizable;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;

            m_ctrlMessageLabel.Location = new Point(12, 12);
            m_ctrlMessageLabel.Size = new Size(536, 40);
            m_ctrlMessageLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_ctrlMessageLabel.Text = (a_exception != null) ? a_exception.Message : "";

            m_ctrlDetailsTextBox.Location = new Point(12, 56);
            m_ctrlDetailsTextBox.Size = new Size(536, 256);
            m_ctrlDetailsTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_ctrlDetailsTextBox.Multiline = true;
            m_ctrlDetailsTextBox.ReadOnly = true;
            m_ctrlDetailsTextBox.ScrollBars = ScrollBars.Both;
            m_ctrlDetailsTextBox.WordWrap = false;
            // Line endings are normalised in two steps, first CRLF to LF and then every LF to
            // CRLF, because a Windows Forms TextBox only breaks lines on CRLF. Doing only the
            // second step would turn an existing CRLF into CR CR LF.
            m_ctrlDetailsTextBox.Text = (a_exception != null) ? a_exception.ToString().Replace("\r\n", "\n").Replace("\n", "\r\n") : "";

            m_ctrlOkButton.Text = "OK";
            m_ctrlOkButton.Size = new Size(75, 23);
            m_ctrlOkButton.Location = new Point(473, 324);
            m_ctrlOkButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            m_ctrlOkButton.DialogResult = DialogResult.OK;

            Controls.Add(m_ctrlMessageLabel);
            Controls.Add(m_ctrlDetailsTextBox);
            Controls.Add(m_ctrlOkButton);
            AcceptButton = m_ctrlOkButton;
            CancelButton = m_ctrlOkButton;
        }
    }
}
