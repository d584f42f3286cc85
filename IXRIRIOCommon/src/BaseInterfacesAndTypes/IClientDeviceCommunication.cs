/*
 * Declares group-based parameter access: lists of CReadWriteParameter are read or written under a
 * group name, either asynchronously or cyclically. A group's error and a progress byte come back
 * through out parameters.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.BaseInterfacesAndTypes
{
    public interface IClientDeviceCommunication
    {
        void readGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_parameters);
        void writeGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_parameters);
        void getAsyncGroupState(string a_strGroupName, out RWParameterErrorEnum a_error, out byte a_nProgress);
        void clearGroup(string a_strGroupName);
        void clearAllGroups();
        void abortAsyncGroupAction(string a_strGroupName);
        void readGroupCyclicRegister(string a_strGroupName, IList<CReadWriteParameter> a_parameters);
        IList<CReadWriteParameter> getGroupMembers(string a_strGroupName);
    }
}
