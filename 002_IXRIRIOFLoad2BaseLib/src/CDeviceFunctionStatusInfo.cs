/*
 * Holds the progress and error status of a device function, with an optional sub-function and its
 * own progress. Instances can be duplicated with Clone.
 */
using System;

namespace IXRIRIO.FLoad2BaseLib
{
  public class CDeviceFunctionStatusInfo : ICloneable
  {
    #region //---   Construction   -------------------------

    /// <summary>
    /// Without a sub-function, the name is set to an empty string and its progress to 0.
    /// </summary>
    public CDeviceFunctionStatusInfo(string a_strName, byte a_nProgress, EDeviceFunctionErrorEnum a_errorEnum, string a_strErrorText)
    {
      this.name           = a_strName;
      this.progress       = a_nProgress;
      this.errorEnum      = a_errorEnum;
      this.errorText      = a_strErrorText;

      this.subFunctionName     = String.Empty;
      this.subFunctionProgress = 0;
    }

    public CDeviceFunctionStatusInfo(string a_strName, byte a_nProgress, string a_strSubFunctionName, byte a_nSubFunctionProgress, EDeviceFunctionErrorEnum a_errorEnum, string a_strErrorText)
    {
      this.name                = a_strName;
      this.progress            = a_nProgress;
      this.subFunctionName     = a_strSubFunctionName;
      this.subFunctionProgress = a_nSubFunctionProgress;

      this.errorEnum           = a_errorEnum;
      this.errorText           = a_strErrorText;
    }

    #endregion  //---   Construction   -------------------------



    #region //---   Properties   ---------------------------

    public EDeviceFunctionErrorEnum errorEnum { get; set; }
    public string errorText { get; set; }

    public string name { get; set; }
    public byte progress { get; set; }

    public string subFunctionName { get; set; }
    public byte subFunctionProgress { get; set; }

    #endregion  //---   Properties   ---------------------------



    #region ---   Public methods   ------------------------

    /// <summary>
    /// A memberwise copy is enough here because every member is a string, a byte or an enum, so the
    /// copy shares no state that can change.
    /// </summary>
    public object Clone()
    {
      return (this.MemberwiseClone());
    }

    #endregion //---   Public methods   ------------------------
  }
}
