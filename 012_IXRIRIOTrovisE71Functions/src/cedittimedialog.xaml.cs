namespace IXRIRIO.TrovisE71Functions
{
	/// <summary>
	/// Interaktionslogik für CEditTimeDialog.xaml
	/// </summary>
	public partial class CEditTimeDialog
    {
        #region public properties

		/// <summary>
		/// Gets/Sets the name of the edited parameter.
		/// </summary>
		public string parameterName
        { 
            get
            {
                // The name box is read-only in the layout, so this text changes only through this
                // setter.
                return m_ctrlNameTextBox.Text;
            }
			set
			{
				m_ctrlNameTextBox.Text = value;
			}
        }

		/// <summary>
		/// Gets the IXRIRIO.Common.Controls.CTimeBox that represents the time edited in this
		/// dialog.
		/// </summary>
		public IXRIRIO.Common.Controls.CTimeBox timeBox
        {
            get
            {
                // Callers read and write the edited time directly on this control. The dialog
                // itself holds no copy of the value.
                return m_ctrlTimeBox;
            }
        }

        #endregion

		#region public methodes

		/// <summary>
		/// Constructor that must be called only by the designer of the GUI.
		/// </summary>
		public CEditTimeDialog()
        {
            // Translation has to run after InitializeComponent, because it works on the controls
            // that call creates.
            InitializeComponent();

			// translate things
			CTrovisE71LanguageManager.ressourceManager.translateControl(this);
            
        }

		#endregion

		#region private methodes

		#region events

		/// <summary>
		/// Handles the click of the Ok Button; no validation is done, the dialog result is accepted.
		/// </summary>
		/// <param name="a_sender">Sender of the event.</param>
		/// <param name="a_cancelEventArgs">Cancel args of the event.</param>
        private void COKButton_Clicking(object a_sender, System.ComponentModel.CancelEventArgs a_cancelEventArgs)
		{
		}
	
		#endregion
		#endregion
    }
}
