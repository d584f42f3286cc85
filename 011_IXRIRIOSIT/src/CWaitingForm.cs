using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXRIRIO.SIT
{
    /// <summary>
    /// Small window without buttons that tells the user to wait while an external program runs.
    /// </summary>
    public class CWaitingForm : System.Windows.Forms.Form
    {
        private Label m_ctrlTextLabel = new Label();

        public CWaitingForm(string a_strText)
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 80);
            Text = "";
            m_ctrlTextLabel.Dock = DockStyle.Fill;
            m_ctrlTextLabel.TextAlign = ContentAlignment.MiddleCenter;
            m_ctrlTextLabel.Text = a_strText;
            Controls.Add(m_ctrlTextLabel);
        }
    }
}
