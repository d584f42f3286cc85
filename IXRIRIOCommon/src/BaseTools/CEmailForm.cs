/*
 * Builds an error-report dialog entirely in code: a prompt label, a multiline description box, a
 * screenshot checkbox and Send/Cancel buttons. Both buttons carry DialogResult values, so on a
 * modal form either click closes it and returns OK or Cancel. Escape maps to Cancel through
 * CancelButton. After the dialog closes, callers read addText and screenShoot, which go straight
 * to the controls.
 */
using System.Drawing;
using System.Windows.Forms;

namespace IXRIRIO.BaseTools
{
    /// <summary>
    /// Asks the user for a description of the problem and whether a screenshot goes with the error
    /// report mail. OK returns DialogResult.OK.
    /// </summary>
    public class CEmailForm : Form
    {
        private Label m_ctrlDescLabel;
        private TextBox m_ctrlTextBox;
        private CheckBox m_ctrlScreenShotCheckBox;
        private Button m_ctrlOKButton;
        private Button m_ctrlCancelButton;

        public CEmailForm()
        {
            m_ctrlDescLabel = new Label();
            m_ctrlDescLabel.Text = "Please describe what you were doing when the error occurred:";
            m_ctrlDescLabel.Location = new Point(12, 12);
            m_ctrlDescLabel.Size = new Size(400, 20);

            m_ctrlTextBox = new TextBox();
            m_ctrlTextBox.Multiline = true;
            // With AcceptsReturn set, Enter inside the box adds a line break instead of triggering
            // Send, which AcceptButton would otherwise do.
            m_ctrlTextBox.AcceptsReturn = true;
            m_ctrlTextBox.ScrollBars = ScrollBars.Vertical;
            m_ctrlTextBox.Location = new Point(12, 36);
            m_ctrlTextBox.Size = new Size(400, 160);
            // Anchored on all four sides, the box grows with the form, while the checkbox and
            // buttons are anchored to the bottom and move with the lower edge.
            m_ctrlTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            m_ctrlScreenShotCheckBox = new CheckBox();
            m_ctrlScreenShotCheckBox.Text = "Attach a screenshot";
            m_ctrlScreenShotCheckBox.Location = new Point(12, 204);
            m_ctrlScreenShotCheckBox.Size = new Size(240, 24);
            m_ctrlScreenShotCheckBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;

            m_ctrlOKButton = new Button();
            m_ctrlOKButton.Text = "Send";
            // A button with a DialogResult closes a modal form on click without any handler.
            m_ctrlOKButton.DialogResult = DialogResult.OK;
            m_ctrlOKButton.Location = new Point(256, 234);
            m_ctrlOKButton.Size = new Size(75, 24);
            m_ctrlOKButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            m_ctrlCancelButton = new Button();
            m_ctrlCancelButton.Text = "Cancel";
            m_ctrlCancelButton.DialogResult = DialogResult.Cancel;
            m_ctrlCancelButton.Location = new Point(337, 234);
            m_ctrlCancelButton.Size = new Size(75, 24);
            m_ctrlCancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            Text = "Send an error report";
            // The control positions fit this client size: Cancel ends at x 337+75=412 and the
            // buttons end at y 234+24=258, leaving a 12-pixel margin to 424 and 270.
            ClientSize = new Size(424, 270);
            // MinimumSize is the outer size, including border and caption, whereas ClientSize
            // excludes them.
            MinimumSize = new Size(300, 220);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            AcceptButton = m_ctrlOKButton;
            CancelButton = m_ctrlCancelButton;
            Controls.AddRange(new Control[] { m_ctrlDescLabel, m_ctrlTextBox, m_ctrlScreenShotCheckBox, m_ctrlOKButton, m_ctrlCancelButton });
        }

        /// <summary>
        /// The user's description of the problem.
        /// </summary>
        public string addText
        {
            // Reads and writes the text box directly; no separate copy is kept.
            get { return m_ctrlTextBox.Text; }
            set { m_ctrlTextBox.Text = value; }
        }

        /// <summary>
        /// True when the screenshot is to be attached.
        /// </summary>
        public bool screenShoot
        {
            // Reads and writes the checkbox state directly.
            get { return m_ctrlScreenShotCheckBox.Checked; }
            set { m_ctrlScreenShotCheckBox.Checked = value; }
        }
    }
}
