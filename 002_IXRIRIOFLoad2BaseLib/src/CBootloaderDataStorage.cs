/*
 * Keeps one shared set of bootloader key/value data, guarded by a session guid. init copies the
 * given data and issues a new guid, and reset discards the data and clears the guid. addData and
 * removeData only work when the caller presents the current non-empty guid, so a holder of an
 * older guid is refused after a re-init. Every change raises DataChanged with a null sender;
 * getData needs no guid.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.Common.Diagnostics;

namespace IXRIRIO.FLoad2BaseLib
{
  public class CBootloaderDataStorage
  {
    #region //---   Events   ------------------------

    public event EventHandler DataChanged;

    #endregion



    #region //---   Properties   ------------------------

    /// <summary>
    /// A new value is issued on each init; it is Guid.Empty before the first init and after reset.
    /// </summary>
    public Guid guid { get; private set; }

    public bool isDataAvailable { get { return (Guid.Empty != guid); } }

    #endregion



    #region //---   Public methods   ---------------------

    [System.Diagnostics.DebuggerStepThrough]
    public bool addData(Guid a_guid, string a_strKey, object a_strValue)
    {
      return (addData(a_guid, new Dictionary<string, object>() { { a_strKey, a_strValue } }));
    }

    /// <summary>
    /// Returns false and changes nothing when no data is held or the guid is empty or stale.
    /// Existing keys are overwritten and new keys are added. DataChanged is raised after the lock
    /// is released, even if the values were the same.
    /// </summary>
    public bool addData(Guid a_guid, Dictionary<string, object> a_dataDic)
    {
      lock (m_bootloaderDataLock)
      {
        if (null == m_bootloaderDataDic)
        {
          return (false);
        }

        if ((Guid.Empty == a_guid) || (a_guid != guid))
        {
          CTracer.traceWarning("CBootloaderDataStorage.addData", "Guid mismatch!");

          return (false);
        }

        foreach (String strKey in a_dataDic.Keys)
        {
          if (m_bootloaderDataDic.ContainsKey(strKey))
          {
            m_bootloaderDataDic[strKey] = a_dataDic[strKey];
          }
          else
          {
            m_bootloaderDataDic.Add(strKey, a_dataDic[strKey]);
          }
        }
      }

      onDataChanged();

      return (true);
    }

    /// <summary>
    /// Returns null for a null or empty key array, or when no data is held. Unknown keys are left
    /// out, so the result can be empty.
    /// </summary>
    public Dictionary<string, object> getData(string[] a_strKeys)
    {
      lock (m_bootloaderDataLock)
      {
        if ((null == a_strKeys) || (a_strKeys.Length < 1))
        {
          return (null);
        }

        if (null == m_bootloaderDataDic)
        {
          return (null);
        }

        Dictionary<string, object> resultDic = new Dictionary<string, object>(a_strKeys.Length);
        foreach (string strKey in a_strKeys)
        {
          if (m_bootloaderDataDic.ContainsKey(strKey))
          {
            resultDic.Add(strKey, m_bootloaderDataDic[strKey]);
          }
        }

        return (resultDic);
      }
    }

    public void init(Dictionary<string, object> a_dataDic)
    {
      lock (m_bootloaderDataLock)
      {
        // The incoming dictionary is copied, so later changes by the caller do not reach the
        // stored data.
        m_bootloaderDataDic = new Dictionary<string, object>(a_dataDic);
        guid = Guid.NewGuid();

        CTracer.traceInfo("BootloaderDataChanged.init");
      }

      onDataChanged();
    }

    /// <summary>
    /// Raises the event with a null sender; the trace shows "-/-" as the count when no data is
    /// held.
    /// </summary>
    public void onDataChanged()
    {
      if (null != DataChanged)
      {
        CTracer.traceInfo("CBootloaderDataStorage.onDataChanged", "Items Count: " + ((null != m_bootloaderDataDic) ? m_bootloaderDataDic.Count.ToString() : "-/-"));

        DataChanged(null, EventArgs.Empty);
      }
    }

    [System.Diagnostics.DebuggerStepThrough]
    public bool removeData(Guid a_guid, string a_strKey)
    {
      return (removeData(a_guid, new string[] { a_strKey }));
    }

    /// <summary>
    /// Returns true for a valid guid even when none of the keys existed. DataChanged is raised only
    /// if something was removed, and it is raised while the lock is still held.
    /// </summary>
    public bool removeData(Guid a_guid, IList<string> a_strKeysList)
    {
      lock (m_bootloaderDataLock)
      {
        if (null == m_bootloaderDataDic)
        {
          return (false);
        }

        if ((Guid.Empty == a_guid) || (a_guid != guid))
        {
          CTracer.traceWarning("CBootloaderDataStorage.removeData", "Guid mismatch!");

          return (false);
        }

        bool bDataChanged = false;
        foreach (string strKey in a_strKeysList)
        {
          if (m_bootloaderDataDic.ContainsKey(strKey))
          {
            m_bootloaderDataDic.Remove(strKey);
            bDataChanged = true;
          }
        }

        if (bDataChanged)
        {
          onDataChanged();
        }
      }

      return (true);
    }

    /// <summary>
    /// Clearing the guid also makes isDataAvailable false and refuses every later add or remove
    /// until the next init.
    /// </summary>
    public void reset()
    {
      lock (m_bootloaderDataLock)
      {
        m_bootloaderDataDic = null;
        guid = Guid.Empty;

        CTracer.traceInfo("CBootloaderDataStorage.reset");
      }

      onDataChanged();
    }

    #endregion



    #region //---   Private variables   ------------------------

    private object m_bootloaderDataLock = new object();
    private Dictionary<string, object> m_bootloaderDataDic = null;

    #endregion
  }
}
