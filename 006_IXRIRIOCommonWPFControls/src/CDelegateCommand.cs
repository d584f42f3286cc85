using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXRIRIO.CommonWPFControls
{
	/// <summary>
	/// CDelegateCommand lets you connect a UI element to an Action or a Func delegate so that the UI element can invoke/execute that method/function when clicked. A CDelegateCommand is useful for implementing UI elements such as a Button or Menu item.
	/// </summary>
	public class CDelegateCommand : ICommand
	{
		/// <summary>
		/// Creates a new command that can always execute.
		/// </summary>
		/// <param name="a_execute">The execution logic.</param>
		public CDelegateCommand(Action<object> a_execute) : this(a_execute, null)
		{
		}

		/// <summary>
		/// Creates a new command.
		/// </summary>
		/// <param name="a_execute">The execution logic.</param>
		/// <param name="a_canExecute">The execution status logic.</param>
		public CDelegateCommand(Action<object> a_execute, Predicate<object> a_canExecute)
		{
			// A null delegate is rejected here, so Execute can call m_execute without checking it.
			if (a_execute == null)
			{
				throw new ArgumentNullException("a_execute");
			}
			m_execute = a_execute;
			m_canExecute = a_canExecute;
		}

		public bool CanExecute(object a_parameter)
		{
			if (m_canExecute == null)
			{
				return true;
			}
			return m_canExecute(a_parameter);
		}

		public event EventHandler CanExecuteChanged
		{
			add
			{
				// Forwarding to RequerySuggested makes WPF re-query CanExecute on its own
				// triggers, such as focus or input changes.
				CommandManager.RequerySuggested += value;
			}
			remove
			{
				CommandManager.RequerySuggested -= value;
			}
		}

		public void Execute(object a_parameter)
		{
			// The focused TextBox's text is pushed to its source first. With the default LostFocus
			// trigger, the last typed value would stay uncommitted when the command runs without
			// focus leaving the box, e.g. from a shortcut key.
			TextBox focusedTextBox = Keyboard.FocusedElement as TextBox;
			if (focusedTextBox != null)
			{
				var bindingExpression = focusedTextBox.GetBindingExpression(TextBox.TextProperty);
				if (bindingExpression != null)
					bindingExpression.UpdateSource();
			}
			m_execute(a_parameter);
		}

		readonly Predicate<object> m_canExecute;
		readonly Action<object> m_execute;
	}
}
