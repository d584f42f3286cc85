// Stand-in for the SSP bootloader's SCM (driver) together with the device it talks to: the SCM type that
// CCoreSCS loads by the name "IXRIRIO.SSPSCM2.CSSPSCM2, SSPSCM2". It passes the parameter groups to the
// simulated device on its connection (CSimulatedSspDevice, one per port name).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SSPSCM2
{
  //! SCM of the SSP bootloader: reads and writes parameter groups on the simulated device of its port
  public class CSSPSCM2 : IClientConnection, IDisposable
  {
    //! State of one parameter group
    private class CGroup
    {
      public List<CReadWriteParameter> parameters = new List<CReadWriteParameter>();
      public RWParameterErrorEnum error;
      public byte progress = 100;
    }

    private Dictionary<string, CGroup> m_groups = new Dictionary<string, CGroup>();
    private SortedList<string, string> m_communicationParameters = new SortedList<string, string>();
    private CSimulatedSspDevice m_device;

    public CSSPSCM2()
    {
      connection = "COM1";
      language = "eng";
    }

    public string connection { get; set; }
    public string language { get; set; }
    public string scmTypeName { get { return "IXRIRIO.SSPSCM2.CSSPSCM2, SSPSCM2"; } }
    public string moduleName { get { return "SSPSCM2"; } }
    public bool isDeviceConnected { get { return m_device != null; } }
    public bool isServerConnected { get { return true; } }
    public bool isLocalConnection { get { return true; } }
    public TimeSpan pingTime { get { return TimeSpan.Zero; } }
#pragma warning disable 67
    public event RequestPasswordDelegate requestPasswordEvent;
#pragma warning restore 67

    public void setScmTypeName(string a_strTypeName)
    {
      throw new NotSupportedException();
    }

    public IList<string> getPossibleConnections()
    {
      List<string> connections = new List<string>(CSimulatedSspDevice.ports);
      if (!connections.Contains(connection))
      {
        connections.Add(connection);
      }
      return connections;
    }

    public void setCommunicationParameters(SortedList<string, string> a_communicationParameters)
    {
      m_communicationParameters = new SortedList<string, string>(a_communicationParameters);
    }

    public string getCommunicationParameter(string a_strParameterName)
    {
      string strValue;
      return m_communicationParameters.TryGetValue(a_strParameterName.ToLowerInvariant(), out strValue) ? strValue : null;
    }

    public IList<string> getCommunicationParameterNames()
    {
      return new List<string>(m_communicationParameters.Keys);
    }

    public void connectToDevice()
    {
      m_device = CSimulatedSspDevice.getDevice(connection);
    }

    public void disconnectFromDevice()
    {
      m_device = null;
    }

    public void Dispose()
    {
      disconnectFromDevice();
    }

    public void readGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_parameters)
    {
      communicate(a_strGroupName, a_parameters, true);
    }

    public void writeGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_parameters)
    {
      communicate(a_strGroupName, a_parameters, false);
    }

    public void getAsyncGroupState(string a_strGroupName, out RWParameterErrorEnum a_error, out byte a_nProgress)
    {
      CGroup group = getGroup(a_strGroupName);
      a_error = group.error;
      a_nProgress = group.progress;
    }

    public void clearGroup(string a_strGroupName)
    {
      lock (m_groups)
      {
        m_groups.Remove(a_strGroupName);
      }
    }

    public void clearAllGroups()
    {
      lock (m_groups)
      {
        m_groups.Clear();
      }
    }

    public void abortAsyncGroupAction(string a_strGroupName)
    {
      // the group actions finish before readGroupAsync/writeGroupAsync return: nothing to abort
    }

    public IList<CReadWriteParameter> getGroupMembers(string a_strGroupName)
    {
      return getGroup(a_strGroupName).parameters;
    }

    public TServerProperties getServerProperties() { throw new NotSupportedException(); }
    public int requestAdditionalService(string a_strName, string[] a_strLocalParams, string[] a_strRemoteParams) { throw new NotSupportedException(); }
    public void releaseAdditonalService(int a_nHandle) { throw new NotSupportedException(); }
    public string[] getNotificationMethod() { throw new NotSupportedException(); }
    public void setNotificationMethod(string[] a_strParams) { throw new NotSupportedException(); }
    public void testNotification() { throw new NotSupportedException(); }
    public IList<TOnlineMonitoringFunctionDesc> getMonitorFunctions() { throw new NotSupportedException(); }
    public void registerMonitorFunction(ref TOnlineMonitoringFunctionDesc a_monitorFunctionDesc) { throw new NotSupportedException(); }
    public void unregisterMonitorFunction(Guid a_functionDescGuid) { throw new NotSupportedException(); }
    public void readGroupCyclicRegister(string a_strGroupName, IList<CReadWriteParameter> a_parameters) { throw new NotSupportedException(); }

    private CGroup getGroup(string a_strGroupName)
    {
      lock (m_groups)
      {
        CGroup group;
        if (!m_groups.TryGetValue(a_strGroupName, out group))
        {
          group = new CGroup();
          m_groups.Add(a_strGroupName, group);
        }
        return group;
      }
    }

    //! Exchanges the parameters one by one with the device; the group ends at the first error
    private void communicate(string a_strGroupName, IList<CReadWriteParameter> a_parameters, bool a_bIsReading)
    {
      CGroup group = getGroup(a_strGroupName);
      group.parameters.AddRange(a_parameters);
      group.error = RWParameterErrorEnum.NoError;
      group.progress = 0;

      for (int i = 0; i < a_parameters.Count; i++)
      {
        CReadWriteParameter parameter = a_parameters[i];
        string strErrorText = null;
        RWParameterErrorEnum error;
        if (m_device == null)
        {
          strErrorText = "Not connected to a device";
          error = RWParameterErrorEnum.RPE_NO_ANSWER_FROM_DEVICE;
        }
        else if (a_bIsReading)
        {
          string strData;
          error = m_device.read(parameter.id, out strData, out strErrorText);
          parameter.data = strData;
        }
        else
        {
          error = m_device.write(parameter.id, parameter.data, out strErrorText);
        }

        if (error == RWParameterErrorEnum.Timeout)
        {
          Thread.Sleep(timeoutInMs);
        }

        parameter.errorEnum = error;
        parameter.errorText = strErrorText;
        parameter.timeStamp = DateTime.Now.Ticks;

        if (error != RWParameterErrorEnum.NoError)
        {
          group.error = error;
          for (int j = i + 1; j < a_parameters.Count; j++)
          {
            a_parameters[j].errorEnum = RWParameterErrorEnum.COMMAND_CANCELED;
          }
          break;
        }
      }
      group.progress = 100;
    }

    //! Milliseconds an unanswered command waits ("standardcommandstimeout", 100 by default)
    private int timeoutInMs
    {
      get
      {
        int nTimeout;
        string strValue = getCommunicationParameter("standardcommandstimeout");
        return (strValue != null && int.TryParse(strValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out nTimeout)) ? nTimeout : 100;
      }
    }
  }
}
