namespace IXRIRIO.FLoad2BaseLib
{
  /// <summary>
  /// Implements message functions
  /// </summary>
  public interface IMessageProvider
  {
    /// <summary>
    /// Shows a warning message
    /// </summary>
    /// <param name="a_strWarningText">The text</param>
    bool showWarningMessage(string a_strWarningText); 

    /// <summary>
    /// Shows an error message
    /// </summary>
    /// <param name="a_strErrorText">The text</param>
    void showErrorMessage(string a_strErrorText);

    /// <summary>
    /// Shows an information message
    /// </summary>
    /// <param name="a_strInfoText">The text</param>
    void showInformationMessage(string a_strInfoText);    
  }
}
