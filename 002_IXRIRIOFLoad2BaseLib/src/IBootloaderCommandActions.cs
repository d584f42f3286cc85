using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.FLoad2BaseLib
{
  /// <summary>
  /// Specifies actions which a bootloader command could take in order to interfere with the
  /// overall command execution
  /// </summary>
  public interface IBootloaderCommandActions
  {
    /// <summary>
    /// Reads the bootloader parameters
    /// </summary>
    /// <param name="a_paramsList">The parameter reference list</param>
    void readParameters(IList<CReadWriteParameter> a_paramsList);

    /// <summary>
    /// Writes the bootloader parameters
    /// </summary>
    /// <param name="a_paramsList">The parameter reference list</param>
    void writeParameters(IList<CReadWriteParameter> a_paramsList);

    /// <summary>
    /// Initializes the bootloader data storage
    /// </summary>
    /// <param name="a_dataDic">A dictionary containing the data for the data storage</param>
    void initBootloaderDataStorage(Dictionary<string, object> a_dataDic);

    /// <summary>
    /// Resets the data storage
    /// </summary>
    void resetBootloaderDataStorage();

    /// <summary>
    /// Adds a bootloader data value
    /// </summary>
    /// <param name="a_strKey">The key</param>
    /// <param name="a_strValue">The value</param>
    /// <returns>Returns true, if the data item could be added</returns>
    bool addBootloaderData(string a_strKey, object a_strValue);

    /// <summary>
    /// Removes a bootloader data key
    /// </summary>
    /// <param name="a_strKey">The key</param>
    /// <returns>Returns true, if the data item could be removed</returns>
    bool removeBootloaderData(string a_strKey);

    /// <summary>
    /// Adds a newly read event to the event queue
    /// </summary>
    /// <param name="a_event">The event</param>
    void queueEvent(LittleTools.CBaseEvent a_event);

    /// <summary>
    /// Called whenever a new bootloader data has been loaded
    /// </summary>
    void onBootloaderDataChanged();

    /// <summary>
    /// Gets the bootloader data
    /// </summary>
    /// <param name="a_strKeys">The keys for the returned dictionary</param>
    /// <returns>Returns all requested</returns>
    Dictionary<string, object> getBootloaderData(params string[] a_strKeys);

    /// <summary>
    /// Gets whether the bootloader data storage doesn't contain null values
    /// </summary>
    bool isBootloaderDataAvailable { get; }
  }
}
