namespace IXRIRIO.CommonWPFControls
{
	/// <summary>
	/// Button1 to Button3 identify buttons of a custom button set rather than the standard
	/// captions.
	/// </summary>
	public enum MessageBoxResultEx
	{
		/// <summary>
		/// OK button
		/// </summary>
		OK,
		/// <summary>
		/// Cancel button
		/// </summary>
		Cancel,
		/// <summary>
		/// Yes button
		/// </summary>
		Yes,
		/// <summary>
		/// No button
		/// </summary>
		No,
		/// <summary>
		/// First button in set. Use it as button1 of messagebox
		/// </summary>
		Button1,
		/// <summary>
		/// Second button in set. Use it as button2 of messagebox
		/// </summary>
		Button2,
		/// <summary>
		/// Third button of set. Use it as button3 of messagebox.
		/// </summary>
		Button3,
	};

	/// <summary>
	/// Values are implicit from declaration order, so reordering changes stored numbers.
	/// </summary>
	public enum MessageBoxButtons
	{
		/// <summary>
		/// OK button
		/// </summary>
		OK,
		/// <summary>
		/// OK and Cancel buttons
		/// </summary>
		OKCancel,

		/// <summary>
		/// Yes, No and Cancel buttons        	
		/// </summary>
		YesNoCancel,

		/// <summary>
		/// Yes and No buttons
		/// </summary>
		YesNo
	};

	/// <summary>
	/// Aliases share values (Hand, Stop and Error are all 1), so a switch can hold only one case
	/// per value, and a value maps back to just one name.
	/// </summary>
	public enum MessageBoxIcon
	{
		/// <summary>
		/// No icon will be displayed.
		/// </summary>		
		None = 0,

		/// <summary>
		/// The message box will contain a hand icon.
		/// </summary>		
		Hand = 1,

		/// <summary>
		/// The message box will contain a hand icon.
		/// </summary>		
		Stop = 1,

		/// <summary>
		/// The message box will contain a hand icon.
		/// </summary>		
		Error = 1,

		/// <summary>
		/// The message box will contain a question-mark icon.
		/// </summary>		
		Question = 2,

		/// <summary>
		/// The message box will contain an exclamation-point icon.
		/// </summary>		
		Exclamation = 3,

		/// <summary>
		/// The message box will contain an exclamation-point icon.
		/// </summary>		
		Warning = 3,

		/// <summary>
		/// The message box will contain an letter i icon.
		/// </summary>		
		Asterisk = 4,

		/// <summary>
		/// The message box will contain an letter i icon.
		/// </summary>		
		Information = 4
	};

	/// <summary>
	/// Button1 is 0, so the default selects the first button.
	/// </summary>
	public enum MessageBoxDefaultButton
	{
		/// <summary>
		/// The first button
		/// </summary>		
		Button1,

		/// <summary>
		/// The second button
		/// </summary>		
		Button2,

		/// <summary>
		/// The third button
		/// </summary>		
		Button3
	};
}
