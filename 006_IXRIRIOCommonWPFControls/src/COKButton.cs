/*
 * An OK button that is the dialog default and shows localized text. Clicking handlers can veto a
 * click through CancelEventArgs; otherwise it raises the normal click and sets the enclosing
 * Window's DialogResult to true.
 */
using System.ComponentModel;
using System.Resources;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls
{
	/// <summary>
	/// Implementation of COKButton.
	/// </summary>
	public class COKButton : Button
	{
		#region ctor
		/// <summary>
		/// Constructs an instance of COKButton.
		/// </summary>
		public COKButton()
        {
            // IsDefault lets the Enter key click this button in its window.
            IsDefault = true;
			translate();
            this.MinWidth = 100;
        }
		#endregion // ctor

		#region overwritten
        /// <summary>
        /// If any Clicking handler sets Cancel, base.OnClick is skipped, so neither the Click event
        /// nor the DialogResult change happens.
        /// </summary>
        protected override void OnClick()
        {
            CancelEventArgs cancelArgs = new CancelEventArgs();
            cancelArgs.Cancel = false;
            if (m_cancelEventHandler != null)
            {
                m_cancelEventHandler(this, cancelArgs);
                if (cancelArgs.Cancel)
                {
                    return;
                }

            }

            base.OnClick();

            // Walks up the logical Parent chain to the nearest Window and leaves a DialogResult
            // that is already set unchanged; the walk ends when a parent is not a
            // FrameworkElement.
            FrameworkElement current = this;
            do
            {
                if (current.Parent is Window)
                {
                    if (((Window)current.Parent).DialogResult.HasValue)
                    {
                        return;
                    }
                    else
                    {
                        ((Window)current.Parent).DialogResult = true;
                        return;
                    }
                    
                }

                current = current.Parent as FrameworkElement;
            }while (current != null);
        }
		#endregion // overwritten

		#region event
        private event CancelEventHandler m_cancelEventHandler;
        public event CancelEventHandler Clicking
        {
            add
            {
                this.m_cancelEventHandler += new CancelEventHandler(value);
            }
            remove
            {
                this.m_cancelEventHandler -= new CancelEventHandler(value);
            }
        }
		#endregion // event

		#region public method
		/// <summary>
		/// Translates the button face.
		/// </summary>
		public void translate()
		{
            // Looks up the text under the key strOKButton; calling translate again replaces the
            // content.
            Content = new TextBlock { Text = CWPFCommonLanguages.rm.getString("strOKButton") };
		}
		#endregion // public method
	}
}
