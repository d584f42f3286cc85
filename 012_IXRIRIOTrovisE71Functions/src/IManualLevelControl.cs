/*
 * Local and remote operation values with enable flags, observable through INotifyPropertyChanged.
 */
using System.ComponentModel;

namespace IXRIRIO.TrovisE71Functions
{
	public interface IManualLevelControl : INotifyPropertyChanged
	{
		string	currentOperationValue	{ get; set; }
		bool	isLocalOperationEnabled	{ get; set; }
		bool	isRemoteOperationEnabled{ get; set; }
		string	remoteOperationValue	{ get; set; }
	}
}
