/*
 * Adapts a memory pen device to a generic device GUI contract: it reports which dialogs exist,
 * returns error texts, and passes communication parameters and the language on to the device
 * object. The chosen serial connection is kept in a per-user registry key. It is read when the
 * object is built and written back each time the connection dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.SdcMemoryPen;
using IXRIRIO.SdcBaseGUI;
using Microsoft.Win32;


namespace IXRIRIO.SdcMemoryPenGUI
{
  public class CSdcMemoryPenGUI : ISdcBaseGUI
  {
    //The language resource manager to use
    private CWPFLanguageResourceManager m_baseGUIRm = null;
    /// <summary>
    /// Supplies only the device-specific text for the no-answer error. Dialog texts come from
    /// m_baseGUIRm.
    /// </summary>
    private CBaseLanguageResourceManager m_rm = new CBaseLanguageResourceManager("SdcMemPenGUILanguages.xml");
    /// <summary>
    /// Accumulates parameters across calls to setCommunicationParameters, so keys that later calls
    /// omit keep their last value.
    /// </summary>
    private SortedList<string, string> m_communicationParameters = new SortedList<string, string>();
    private CSdcMemoryPen m_sdcMemoryPen = new CSdcMemoryPen();

    public CSdcMemoryPenGUI()
    {
      m_baseGUIRm = new CWPFLanguageResourceManager("SdcBaseGUILanguages.xml");
      // Field initializers run before this body, so the device object already exists here. A fresh
      // install gets "COM1", which is then stored only once the connection dialog has been shown.
      remoteClientConnection.connection = loadStringParam("Connection", "COM1");
    }

    public string addressingDialogName
    {
      get { return null; }
    }

    public string connectionDialogName
    {
      get { return "COM-Port";}
    }

    public string getCommunicationParameter(string a_strParameterName)
    {
      if(m_communicationParameters.ContainsKey(a_strParameterName))
        return m_communicationParameters[a_strParameterName];
      return null;
    }

    public IList<string> getCommunicationParameterNames()
    {
      // Returns the sorted list's live, read-only key view, so later parameter changes show up in
      // it.
      return m_communicationParameters.Keys;
    }

    public string getParameterErrorEnumText(RWParameterErrorEnum a_error)
    {
        // Only a missing device answer has a translated text. Every other code falls back to its
        // enum name, for example RPE_ERROR_TEXT.
        if (a_error == RWParameterErrorEnum.RPE_NO_ANSWER_FROM_DEVICE)
            return m_rm.getString("strNoAnswerFromMempen");
      return a_error.ToString();
    }

    public string getParameterErrorText(CReadWriteParameter a_readWriteParameter)
    {
        // This error code carries free text from the device instead of a fixed message.
        if (a_readWriteParameter.errorEnum == RWParameterErrorEnum.RPE_ERROR_TEXT)
            return a_readWriteParameter.errorText;
      return getParameterErrorEnumText(a_readWriteParameter.errorEnum);
    }

    public bool hasConnectionDialog
    {
      get { return true; }
    }

    public string language
    {
      get { return m_baseGUIRm.currentLanguage; }
      // Sets the dialog language and the device's language together, while the getter reads only
      // the dialog side.
      set { m_baseGUIRm.setLanguage(value);
            m_sdcMemoryPen.language = value;
      }
    }

    public string[] otherDialogNames
    {
      get { return null; }
    }

    public IRemoteClientConnection remoteClientConnection
    {
      get { return m_sdcMemoryPen; }
    }

    public string serverDialogName
    {
      get { return ""; }
    }

    public void setCommunicationParameters(SortedList<string, string> a_communicationParameters)
    {
      foreach (KeyValuePair<string,string> paramKeyValue in a_communicationParameters)
      {
        if(m_communicationParameters.ContainsKey(paramKeyValue.Key))
          m_communicationParameters[paramKeyValue.Key] = paramKeyValue.Value;
        else
          m_communicationParameters.Add(paramKeyValue.Key, paramKeyValue.Value);
      }
      // Hands the device the whole merged list, not just the keys passed in this call.
      m_sdcMemoryPen.setCommunicationParameters(m_communicationParameters);
    }

    public void showConnectionDialog()
    {
      if (remoteClientConnection == null)
        throw new System.InvalidOperationException("It is not allowed to call the connectionDialog when there is no connection.");
      
      IList<string> connections = remoteClientConnection.getPossibleConnections();
      // The dialog takes string arrays, so the list of possible ports is copied out. The same
      // array is passed in both array positions.
      string [] connectionArray = new string[connections.Count];
      connections.CopyTo(connectionArray, 0);
      Window connectionDlg = new CCOMConnectionDlg(m_sdcMemoryPen, m_baseGUIRm, connectionArray, connectionArray, connectionArray.Length, true, (string[])null, 0);
      connectionDlg.Owner = Application.Current.MainWindow;
      // Blocks until the dialog closes; the line below then stores whatever connection the device
      // holds at that point.
      connectionDlg.ShowDialog();

      saveStringParam("Connection", remoteClientConnection.connection);
    }

    public void showOtherDeviceDialog(int a_nIndex)
    {
      return;
    }

    public void showServerDialog(bool a_bShowAlways)
    {
        // Both overloads ignore their arguments and connect with null.
        m_sdcMemoryPen.connectToServer(null);
    }

    public void showServerDialog(bool a_bShowAlways, string a_strLocalStartReg)
    {
        m_sdcMemoryPen.connectToServer(null);
    }

    void saveStringParam(string a_strKeyName, string a_strValue)
    {
        RegistryKey theKey;
        // CreateSubKey opens the key, or creates it if missing, so loading also works before
        // anything has been saved.
        theKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\IXRIRIO AG\\SdcMemoryPenGUI");
        try
        {
            theKey.SetValue(a_strKeyName, a_strValue);
        }
        finally
        {
            theKey.Close();
        }
    }

    string loadStringParam(string a_strKeyName, string a_strDefault)
    {
        RegistryKey theKey;
        theKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\IXRIRIO AG\\SdcMemoryPenGUI");
        try
        {
            // A missing value yields the default. A non-string value would throw on the cast
            // below.
            if (theKey.GetValue(a_strKeyName) == null)
                return a_strDefault;
            else
                return (string)theKey.GetValue(a_strKeyName);
        }
        finally
        {
            theKey.Close();
        }
    }
    public virtual bool hasAddressingDialog
    {
        // Matches addressingDialogName returning null: callers should check this before calling
        // showAddressingDialog, which always throws.
        get { return false; }
    }
    public virtual string showAddressingDialog(string a_strCurrentAddress)
    {
        throw new NotSupportedException();
    }
  }
}
