/*
 * Manages one client connection taken from a CCoreSCS server and uses it to read and write device
 * parameters. The public init, the connection setter and restart all take the shared lock and then
 * call the private init. The private init disconnects and optionally replaces the connection,
 * merges custom parameters over the subclass defaults, connects, and then raises Connected, or
 * Disturbed on any failure. Reads and writes start an asynchronous transfer of group "g" and poll
 * it under the same lock until it ends. Dispose sets a shutting-down flag that init and the
 * polling loop check, then drops the connection and closes the server.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.Common;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreSCS;
using IXRIRIO.Common.Diagnostics;

namespace IXRIRIO.FLoad2BaseLib
{
  /// <summary>
  /// the base class for communication managers. It offers a method to create and init a client connection using a given set of
  /// connection parameters.
  /// </summary>
  public abstract class CBaseCommunicationManager : IDisposable
  {
    #region //---   Constants   ------------------------

    /// <summary>
    /// Every read and write uses this one group name; this works because communicateParameters
    /// holds the lock for the whole transfer and clears the group afterwards.
    /// </summary>
    private const string GROUP_NAME = "g";

    #endregion //---   Constants   ------------------------



    #region //---   Constructors   ------------------------

    protected CBaseCommunicationManager()
    {
    }

    #endregion //---   Constructors   ------------------------



    #region //---   Events   ------------------------

    /// <summary>
    /// Raised by the private init when any step throws, after state has been set to Disturbed.
    /// </summary>
    public event EventHandler Disturbed;

    /// <summary>
    /// Raised after connectToDevice succeeds and state is Connected; the arguments carry the
    /// connected client connection.
    /// </summary>
    public event ClientConnectionConnectedEventHandler Connected;

    #endregion //---   Events   ------------------------



    #region //---   Properties   ---------------------

    /// <summary>
    /// Set to false at the start of each init, and to true only when a non-restart init applies at
    /// least one custom parameter other than the skipped detection key.
    /// </summary>
    public bool areCommunicationParametersModified { get; private set; }

    public string connection
    {
      // Null until the first init has created a client connection.
      get
      {
        if (null == m_clientConnection)
        {
          return null;
        }

        return (m_clientConnection.connection);
      }

      // Passes no custom list, so the parameters fall back to the subclass defaults and the
      // modified flag becomes false; the existing connection is dropped and a new one is created.
      set
      {
        lock (m_communicationLock)
        {
          init(value, null, true);  // Drop client connection in order to allow changing communication parameters when logged in
        }
      }
    }

    public int maxErrorRetries
    {
      get
      {
        return (m_nMaxErrorRetries);
      }

      set
      {
        m_nMaxErrorRetries = value;
      }
    }

    /// <summary>
    /// Becomes Initializing when the private init starts, Connected after connecting, and Disturbed
    /// on an exception; a shutdown return in between leaves it at Initializing.
    /// </summary>
    public ECommunicationStates state { get; private set; }

    /// <summary>
    /// This property returns the SCM Type Name of the selected SCM.
    /// </summary>
    protected abstract string scmTypeName { get; }

    #endregion //---   Properties   ---------------------



    #region //---   Abstract methods   ------------------------

    /// <summary>
    /// This method returns all available communication parameters with its default values.
    /// Please note that all communication parameter keys have to be in lower invariant.
    /// </summary>
    /// <returns>list containing all communication parameter values in correct order</returns>
    protected abstract SortedList<string, string> getCommunicationParameters();

    #endregion //---   Abstract methods   ------------------------



    #region //---   Public methods   ---------------------

    /// <summary>
    /// The flag is set before waiting at the lock, so an init or a read/write loop that currently
    /// holds the lock stops at its next check of the flag and releases the lock.
    /// </summary>
    public void Dispose()
    {
      CTracer.traceMethodBegin("CBaseCommunicationManager.Dispose", "Waiting at lock...");

      m_bIsShuttingDown = true;

      try
      {
        lock (m_communicationLock)
        {
          CTracer.traceInfo("CBaseCommunicationManager.Dispose", "Lock passed");

          if (null != m_clientConnection)
          {
            m_communicationServer.dropClientConnection(m_clientConnection);
            m_clientConnection = null;

            m_communicationServer.close();
            m_communicationServer = null;
          }
        }
      }
      catch (Exception ex)
      {
        CTracer.traceException("CBaseCommunicationManager.Dispose", ex);

        // The failure is traced and then passed on unchanged to the caller.
        throw;
      }
      finally
      {
        CTracer.traceMethodEnd("CBaseCommunicationManager.Dispose");
      }
    }

    /// <summary>
    /// The key is lowercased to match the stored keys, so "BaudRate" finds "baudrate". The result
    /// is null before the first init or when the key is absent.
    /// </summary>
    public string getCommunicationParameterValue(string a_strCommParamKey)
    {
      a_strCommParamKey = a_strCommParamKey.ToLower();

      if ((null != m_communicationParametersList) && (m_communicationParametersList.ContainsKey(a_strCommParamKey)))
      {
        return m_communicationParametersList[a_strCommParamKey];
      }

      return (null);
    }

    public System.Collections.Generic.IList<string> getPossibleConnections()
    {
      if (null == m_clientConnection)
      {
        // A fresh empty list is returned instead of null when no connection exists yet.
        IList<String> empList = new List<String>();
        return (empList);
      }

      return (m_clientConnection.getPossibleConnections());
    }

    /// <summary>
    /// Always drops the current connection, so the next connect uses a new client connection with
    /// the given name and parameters.
    /// </summary>
    public void init(string a_strConnection, SortedList<string, string> a_customCommParamsList)
    {
      CTracer.traceMethodBegin("CBaseCommunicationManager.init", "Waiting at lock...");

      try
      {
        lock (m_communicationLock)
        {
          CTracer.traceInfo("CBaseCommunicationManager.init", "Lock passed");

          init(a_strConnection, a_customCommParamsList, true);
        }
      }
      finally
      {
        CTracer.traceMethodEnd("CBaseCommunicationManager.init");
      }
    }

    [System.Diagnostics.DebuggerStepThrough]
    public void readParameters(IList<CReadWriteParameter> a_paramsList)
    {
      communicateParameters(a_paramsList, true);
    }

    /// <summary>
    /// Does nothing before the first init. Otherwise it reconnects the same connection object with
    /// the same name. The current parameter list is passed as the custom list; init replaces the
    /// field with fresh defaults before it iterates, so the old values are merged back over them.
    /// Because m_bIsRestarting is set, the modified flag ends up false.
    /// </summary>
    public void restart()
    {
      CTracer.traceMethodBegin("CBaseCommunicationManager.restart", "Waiting at lock...");

      try
      {
        lock (m_communicationLock)
        {
          CTracer.traceInfo("CBaseCommunicationManager.restart", "Lock passed");

          if (null != m_clientConnection)
          {
            m_bIsRestarting = true;
            init(m_clientConnection.connection, m_communicationParametersList, false);
            m_bIsRestarting = false;
          }
        }
      }
      finally
      {
        CTracer.traceMethodEnd("CBaseCommunicationManager.restart");
      }
    }

    [System.Diagnostics.DebuggerStepThrough]
    public void writeParameters(IList<CReadWriteParameter> a_paramsList)
    {
      communicateParameters(a_paramsList, false);
    }

    #endregion //---   Public methods   ---------------------



    #region //---   Private methods   ------------------------

    /// <summary>
    /// Returns silently when no connection exists. The lock is held from starting the transfer
    /// through clearing the group, so only one transfer uses group "g" at a time. The loop ends
    /// when progress reaches 100, an error other than noError is reported, or Dispose has started.
    /// No result is returned to the caller.
    /// </summary>
    private void communicateParameters(IList<CReadWriteParameter> a_paramsList, bool a_bIsReading)
    {
      lock (m_communicationLock)
      {
        if (null == m_clientConnection)
        {
          return;
        }

        if (a_bIsReading)
        {
          m_clientConnection.readGroupAsync(GROUP_NAME, a_paramsList);
        }
        else
        {
          m_clientConnection.writeGroupAsync(GROUP_NAME, a_paramsList);
        }

        do
        {
          m_clientConnection.getAsyncGroupState(GROUP_NAME, out m_currentParamErrorEnum, out m_nCurrentParamActionProgress);

          if (m_nCurrentParamActionProgress < 100)
          {
            // The loop sleeps only while progress is below 100, so a transfer that finishes on the
            // first poll does not wait.
            System.Threading.Thread.Sleep(2);
          }
        }
        while ((m_nCurrentParamActionProgress < 100) && (RWParameterErrorEnum.noError == m_currentParamErrorEnum) && (false == m_bIsShuttingDown));

        // Always remove the parameters from the list, even if the communication failed for some reason.
        // This is important when the ammount of parameters to communicate is zero.
        m_clientConnection.clearGroup(GROUP_NAME);
      }
    }

    /// <summary>
    /// The caller must hold m_communicationLock. It returns at once after Dispose has nulled the
    /// server. The shutdown checks between steps let Dispose interrupt a long reconnect.
    /// </summary>
    private void init(string a_strConnection, SortedList<string, string> a_customCommParamsList, bool a_bDropExistingConnection)
    {
      if (null == m_communicationServer)
      {
        return;
      }

      try
      {
        CTracer.traceMethodBegin("CBaseCommunicationManager.init", a_strConnection, a_bDropExistingConnection);

        state = ECommunicationStates.Initializing;

        if (null != m_clientConnection)
        {
          if (m_bIsShuttingDown)
          {
            return;
          }

          // A failed disconnect is only traced, so the reinitialization still goes on.
          try
          {
            CTracer.traceInfo("CBaseCommunicationManager.init", "Disconnecting client connection...");
            m_clientConnection.disconnectFromDevice();
            CTracer.traceInfo("CBaseCommunicationManager.init", "Client connection disconnected");
          }
          catch (Exception ex)
          {
            CTracer.traceException("CBaseCommunicationManager.init", ex);
          }

          if (m_bIsShuttingDown)
          {
            return;
          }

          // When false, as in restart, the same connection object is reused and only its
          // parameters are set again.
          if (a_bDropExistingConnection)
          {
            CTracer.traceInfo("CBaseCommunicationManager.init", "Dropping client connection...");
            m_communicationServer.dropClientConnection(m_clientConnection);
            m_clientConnection = null;
            CTracer.traceInfo("CBaseCommunicationManager.init", "Client connection dropped");
          }
        }

        if (null == m_clientConnection)
        {
          if (m_bIsShuttingDown)
          {
            return;
          }

          CTracer.traceInfo("CBaseCommunicationManager.init", "Creating new client connection...");
          m_clientConnection = m_communicationServer.createNewClientConnection();
          // "COM1" is used when the connection string is null or empty.
          m_clientConnection.connection = (false == String.IsNullOrEmpty(a_strConnection)) ? a_strConnection : "COM1";
          m_clientConnection.language = CLanguageManager.currentThreeLetterIsoLanguageName;
          m_clientConnection.setScmTypeName(scmTypeName);
        }

        CTracer.traceInfo("CBaseCommunicationManager.init", "Initializing new client connection...");
        // Each init starts from fresh defaults, so a custom value from an earlier init is lost
        // unless it is passed again.
        m_communicationParametersList = getCommunicationParameters();
        areCommunicationParametersModified = false;

        if (null != a_customCommParamsList)
        {
          foreach (KeyValuePair<string, string> customCommParam in a_customCommParamsList)
          {
            if (m_bIsShuttingDown)
            {
              return;
            }

            // Keys are lowered to match the lower-invariant keys that getCommunicationParameters
            // must return. For example, "BaudRate" overrides "baudrate"; keys that are not among
            // the defaults are added.
            string strKey = customCommParam.Key.ToLowerInvariant();

            // This key is never stored and never marks the parameters as modified.
            if ("disableautocommunicationparameterdetection" == strKey)
            {
              continue;
            }

            if (m_communicationParametersList.ContainsKey(strKey))
            {
              m_communicationParametersList[strKey] = customCommParam.Value;
            }
            else
            {
              m_communicationParametersList.Add(strKey, customCommParam.Value);
            }

            if (false == m_bIsRestarting)
            {
              areCommunicationParametersModified = true;
            }
          }
        }
        else
        {
          areCommunicationParametersModified = false;
        }

        m_clientConnection.setCommunicationParameters(m_communicationParametersList);
        CTracer.traceInfo("CBaseCommunicationManager.init", "Client connection initialized");

        if (m_bIsShuttingDown)
        {
          return;
        }

        CTracer.traceInfo("CBaseCommunicationManager.init", "Connecting client connection...");
        m_clientConnection.connectToDevice();
        state = ECommunicationStates.Connected;
        CTracer.traceInfo("CBaseCommunicationManager.init", "Client connection connected");

        if (null != Connected)
        {
          Connected(this, new CClientConnectionConnectedEventArgs(m_clientConnection));
        }
      }
      catch (Exception ex)
      {
        CTracer.traceException("CBaseCommunicationManager.init", ex);

        state = ECommunicationStates.Disturbed;

        if (null != Disturbed)
        {
          Disturbed(this, EventArgs.Empty);
        }
      }
      finally
      {
        CTracer.traceMethodEnd("CBaseCommunicationManager.init");
      }
    }

    #endregion //---   Private methods   ------------------------



    #region //---   Private variables   ------------------------

    /// <summary>
    /// Serializes init, restart, Dispose and every parameter transfer.
    /// </summary>
    private object m_communicationLock = new object();

    /// <summary>
    /// Created with the manager; Dispose sets it to null, after which the private init does
    /// nothing.
    /// </summary>
    private CCoreSCS m_communicationServer = new CCoreSCS();
    private SortedList<string, string> m_communicationParametersList;

    private IClientConnection m_clientConnection;
    private int m_nMaxErrorRetries = 3;
    private bool m_bIsRestarting = false;
    private bool m_bIsShuttingDown = false;

    /// <summary>
    /// Progress of the running group transfer as polled by communicateParameters; 100 means
    /// finished.
    /// </summary>
    private byte m_nCurrentParamActionProgress;
    private RWParameterErrorEnum m_currentParamErrorEnum;

    #endregion //---   Private variables   ------------------------
  }
}
