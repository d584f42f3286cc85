using System.Collections.Generic;

namespace IXRIRIO.FLoad2BaseLib
{
  /// <summary>
  /// Implements a basic communication controller which allows changing of the communication settings,
  /// which is used by a communication
  /// </summary>
  public interface ICommunicationManager
  {
    /// <summary>
    /// Changes the communication
    /// </summary>
    /// <param name="a_strConnection">The new communication type which can be retrieved by getPossibleConnections</param>
    void changeCommunication(string a_strConnection);

    /// <summary>
    /// Changes the communication
    /// </summary>
    /// <param name="a_strConnection">The new communication type which can be retrieved by getPossibleConnections</param>
    /// <param name="a_customCommParamsList">A string containing the parameters which should be used (instead of the internal)</param>
    void changeCommunication(string a_strConnection, SortedList<string, string> a_customCommParamsList);

    /// <summary>
    /// Gets or sets the maximum number of error retries
    /// </summary>
    int maxErrorRetries { set; get; }
    
    /// <summary>
    /// Gets the current connection
    /// </summary>
    string currentConnection { get; }

    /// <summary>
    /// Gets all possible connection (identifiers)
    /// </summary>
    /// <returns>Returns a list containing all possible connection (identifiers)</returns>
    IList<string> getPossibleConnections();

    /// <summary>
    /// Gets a specific parameter value from the communication settings
    /// </summary>
    /// <param name="a_strCommParamKey">The key of the requested communication setting/parameter</param>
    /// <returns>Returns the required setting/parameter</returns>
    string getCommunicationParameterValue(string a_strCommParamKey);

    /// <summary>
    /// Sets additional value e.g. settings or flags which are used by this instance.
    /// This function is a fallback for managers which their functionality has changed in a
    /// still incompatible way.
    /// </summary>
    /// <param name="a_strKey">The key of the additional parameter or setting</param>
    /// <param name="a_value">The value of the additional parameter or setting</param>
    void setAdditionalValue(string a_strKey, object a_value);

    /// <summary>
    /// Gets additional value e.g. settings or flags which are used by this instance.
    /// This function is a fallback for managers which their functionality has changed in a
    /// still incompatible way.
    /// </summary>
    /// <param name="a_strKey">The key of the requested additional parameter or setting</param>
    /// <returns>Returns the value of it</returns>
    object getAdditionalValue(string a_strKey);

    /// <summary>
    /// Gets, whether the communication is valid
    /// </summary>
    bool isCommunicationValid { get; }
  }
}
