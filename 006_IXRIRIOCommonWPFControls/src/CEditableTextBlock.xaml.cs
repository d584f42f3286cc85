using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXRIRIO.CommonWPFControls
{
  /// <summary>
  /// Interaction logic for CEditableTextBlock.xaml
  /// </summary>
  public partial class CEditableTextBlock : UserControl
  {
    /// <summary>
    /// Initializes a new instance of the CEditableTextBlock class.
    /// </summary>
    public CEditableTextBlock()
    {
      // The control must be focusable so that the rename command and key gestures can reach it.
      InitializeComponent();
      Focusable = true;
      // No focus rectangle is drawn around the control.
      FocusVisualStyle = null;
      // The rename command (F2) starts editing while the text is editable.
      CommandBindings.Add(new CommandBinding(renameCommand, (s, e) => isInEditMode = true, (s, e) => e.CanExecute = isEditable));
    }

    #region dependency properties

    /// <summary>
    /// dependency property for the text
    /// </summary>
    public static readonly DependencyProperty textProperty = DependencyProperty.Register("text", typeof(string), typeof(CEditableTextBlock),new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, textChanged));
    /// <summary>
    /// dependency property for isEditableProperty
    /// </summary>
    public static readonly DependencyProperty isEditableProperty = DependencyProperty.Register("isEditable", typeof(bool), typeof(CEditableTextBlock), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None, isEditableChanged));
    /// <summary>
    /// dependency property for the start of the selected text
    /// </summary>
    public static readonly DependencyProperty selectionStartProperty = DependencyProperty.Register("selectionStart", typeof(int), typeof(CEditableTextBlock), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, selectionChanged));
    /// <summary>
    /// dependency property for the length of the selected text
    /// </summary>
    public static readonly DependencyProperty selectionLengthProperty = DependencyProperty.Register("selectionLength", typeof(int), typeof(CEditableTextBlock), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, selectionChanged));
    /// <summary>
    /// dependency property for the isInEditMode value
    /// </summary>
    public static readonly DependencyProperty isInEditModeProperty = DependencyProperty.Register("isInEditMode", typeof(bool), typeof(CEditableTextBlock), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, isInEditModeChanged));
    
    #endregion

    #region properties

    /// <summary>
    /// Gets or sets a the shown text
    /// </summary>
    public string text
    {
      // Two-way binding is the default, so edits in the textbox flow back to a bound source.
      get 
      {
        return (string)GetValue(textProperty);
      }
      set
      {
        SetValue(textProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets a boolean determining if the text can be edited
    /// </summary>
    public bool isEditable
    {
      // Setting this to false also ends any edit that is running.
      get
      {
        return (bool)GetValue(isEditableProperty);
      }
      set
      {
        SetValue(isEditableProperty, value);
      }
    }
    
    /// <summary>
    /// Gets or sets a boolean determining if the control is in edit mode (text can be edited inside the control)
    /// </summary>
    public bool isInEditMode
    {
      // Setting this to true starts editing and raises beginEdit; setting it to false raises
      // endEdit.
      get 
      {
        return (bool)GetValue(isInEditModeProperty);
      }
      set
      {
        SetValue(isInEditModeProperty, value);
      }
    }

    /// <summary>
    /// start of selected text
    /// </summary>
    public int selectionStart
    {
      // This is applied to the textbox only while in edit mode and is mirrored back from the
      // textbox as the user selects.
      get 
      {
        return (int)GetValue(selectionStartProperty);
      }
      set
      {
        SetValue(selectionStartProperty, value);
      }
    }

    /// <summary>
    /// length of selected text
    /// </summary>
    public int selectionLength
    {
      // This is applied together with selectionStart, and the same rules hold.
      get
      {
        return (int)GetValue(selectionLengthProperty);
      }
      set
      {
        SetValue(selectionLengthProperty, value);
      }
    }

    #endregion

    #region event and events related code

    /// <summary>
    /// beginEdit event for the local event
    /// </summary>
    public static readonly RoutedEvent beginEditEvent = EventManager.RegisterRoutedEvent("beginEdit", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CEditableTextBlock));
    /// <summary>
    /// endEdit event for the local event
    /// </summary>
    public static readonly RoutedEvent endEditEvent = EventManager.RegisterRoutedEvent("endEdit", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CEditableTextBlock));

    /// <summary>
    /// will be called BEFORE the isInEditMode will be set
    /// </summary>
    public event RoutedEventHandler beginEdit
    {
      // This bubbles, so parents can handle the start of an edit of any child.
      add { AddHandler(beginEditEvent, value); }
      remove { RemoveHandler(beginEditEvent, value); }
    }

    /// <summary>
    /// will be called AFTER the isInEditMode is set to false (edit has ended)
    /// </summary>
    public event RoutedEventHandler endEdit
    {
      // This bubbles and is raised after the text has been committed or restored.
      add { AddHandler(endEditEvent, value); }
      remove { RemoveHandler(endEditEvent, value); }
    }

    /// <summary>
    /// rename command for KeyDown action
    /// </summary>
    public static readonly System.Windows.Input.RoutedUICommand renameCommand = new System.Windows.Input.RoutedUICommand("Rename", "Rename", typeof(CEditableTextBlock), new InputGestureCollection(new InputGesture[] { new KeyGesture(Key.F2, ModifierKeys.None, "F2") }));
    /// <summary>
    /// will be called when text will be changed
    /// </summary>
    public event EventHandler textChangedEvent;

    /// <summary>
    /// called when the value of the text property has changed
    /// </summary>
    /// <param name="a_sender"></param>
    /// <param name="a_args"></param>
    private static void textChanged(DependencyObject a_sender, DependencyPropertyChangedEventArgs a_args)
    {
      ((CEditableTextBlock)a_sender).onTextChanged();
    }

    /// <summary>
    /// called when the value of a selection property has changed
    /// </summary>
    /// <param name="a_sender"></param>
    /// <param name="a_args"></param>
    private static void selectionChanged(DependencyObject a_sender, DependencyPropertyChangedEventArgs a_args)
    {
      ((CEditableTextBlock)a_sender).onSelectionChanged();
    }

    /// <summary>
    /// called when selection has changed
    /// </summary>
    private void onSelectionChanged()
    {
      // When the change came from the textbox itself, writing it back is skipped, since that would
      // feed the value into the textbox again.
      if (m_bInExternalSelection)
      {
        return;
      }

      // Outside edit mode the textbox is hidden, so the selection is only stored.
      if (isInEditMode)
      {
        m_ctrlTextBox.SelectionStart = selectionStart;
        m_ctrlTextBox.SelectionLength = selectionLength;
      }

    }

    /// <summary>
    /// called when the value of the text property has changed
    /// </summary>
    private void onTextChanged()
    {
      // This fires for every change, including each keystroke, because the textbox binding updates
      // on PropertyChanged.
      if (textChangedEvent != null)
      {
        textChangedEvent(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// called when the value of the isEditable property has changed
    /// </summary>
    /// <param name="a_sender"></param>
    /// <param name="a_args"></param>
    private static void isEditableChanged(DependencyObject a_sender, DependencyPropertyChangedEventArgs a_args)
    {
      ((CEditableTextBlock)a_sender).onIsEditableChanged();
    }

    /// <summary>
    /// called when the value of the isEditable property has changed
    /// </summary>
    private void onIsEditableChanged()
    {
      // Edit mode cannot stay active once editing is disallowed.
      if (!isEditable)
      {
        // The change goes through the property, so endEdit is raised as usual.
        isInEditMode = false;
      }
    }

    /// <summary>
    /// called when the value of the isInEditMode property has changed
    /// </summary>
    /// <param name="a_sender"></param>
    /// <param name="a_args"></param>
    private static void isInEditModeChanged(DependencyObject a_sender, DependencyPropertyChangedEventArgs a_args)
    {
      ((CEditableTextBlock)a_sender).onIsInEditModeChanged();
    }

    /// <summary>
    /// called when the value of the isInEditMode property has changed
    /// </summary>
    private void onIsInEditModeChanged()
    {
      // While in edit mode, beginEdit is raised from one of two paths, depending on whether the
      // textbox is already visible.
      if (isInEditMode)
      {
        // The old text is kept so that Escape can restore it.
        m_strOldText = text;
        // The textbox stays unfocusable outside edit mode, so clicks cannot enter it by accident.
        m_ctrlTextBox.Focusable = true;
        // A hidden textbox cannot take focus yet; focus and selection are deferred to its next
        // TextChanged.
        if (!m_ctrlTextBox.IsVisible)
        {
          // This handler removes itself once it runs, so it fires only once for each deferred
          // start.
          m_ctrlTextBox.TextChanged += new TextChangedEventHandler(m_ctrlTextBox_TextChanged);
        }
        else
        {
          // focus the textbox and select the text
          m_ctrlTextBox.Focus();
          // On this path the whole text is selected, whereas the deferred path applies
          // selectionStart and selectionLength.
          m_ctrlTextBox.SelectAll();
          // beginEdit is raised only after focus is set, so handlers see the textbox ready for
          // input.
          RoutedEventArgs arg = new RoutedEventArgs(beginEditEvent, this);
          RaiseEvent(arg);
        }
      }
      else
      {
        // Disabling focus before endEdit keeps the textbox from taking focus again after the edit
        // ends.
        m_ctrlTextBox.Focusable = false;
        RaiseEvent(new RoutedEventArgs(endEditEvent, this));
      }
    }

    /// <summary>
    /// starts the delayed editing once the textbox text has been set
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void m_ctrlTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
      // The deferred path restores the stored selection instead of selecting all.
      m_ctrlTextBox.Focus();
      m_ctrlTextBox.SelectionStart = selectionStart;
      m_ctrlTextBox.SelectionLength = selectionLength;
      RaiseEvent(new RoutedEventArgs(beginEditEvent, this));
      // The handler unsubscribes here, so the wiring in onIsInEditModeChanged fires only once.
      m_ctrlTextBox.TextChanged -= new TextChangedEventHandler(m_ctrlTextBox_TextChanged);
    }

    /// <summary>
    /// called when a key is pressed while the textbox has focus
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TextBox_KeyDown(object sender, KeyEventArgs e)
    {
      // Return commits, because the text is already bound; leaving edit mode is enough.
      if (e.Key == Key.Return)
      {
        // Marking the key handled stops Return from reaching a default button.
        isInEditMode = false;
        e.Handled = true;
      }
      else if (e.Key == Key.Escape)
      {
        // The old text is restored before edit mode ends, so the endEdit handlers see the
        // cancelled edit undone. m_strOldText is set each time edit mode starts.
        text = m_strOldText;
        isInEditMode = false;
        e.Handled = true;
      }
    }

    /// <summary>
    /// called when a textbox loses focus
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TextBox_LostFocus(object sender, RoutedEventArgs e)
    {
      // Losing focus commits the edit in the same way Return does.
      isInEditMode = false;
    }

    /// <summary>
    /// called when the text selection changed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void m_ctrlTextBox_SelectionChanged(object sender, RoutedEventArgs e)
    {
      // The flag blocks onSelectionChanged from writing the values back into the textbox while
      // they are copied out.
      m_bInExternalSelection = true;
      selectionStart = m_ctrlTextBox.SelectionStart;
      selectionLength = m_ctrlTextBox.SelectionLength;
      // This flag is cleared without a try/finally, so an exception thrown by a selection handler
      // would leave it set.
      m_bInExternalSelection = false;
    }

    #endregion

    #region member  
    /// <summary>
    /// the text of the item when the edit mode was started
    /// </summary>
    private string m_strOldText;

    /// <summary>
    /// true when we're currently changing the selection outside
    /// </summary>
    private bool m_bInExternalSelection;

    #endregion
  }
}
