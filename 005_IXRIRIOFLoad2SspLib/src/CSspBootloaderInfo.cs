/*
 * Holds the identity of one connected bootloader as read from its parameters. The identification
 * code sets a version and a firmware descriptions repository afterwards through internal setters.
 * Equals compares only the ten constructor values, so a re-read of the same bootloader matches the
 * stored one whatever its version or repository. The address range is also kept as a CRange built
 * from the start and end addresses.
 */
using System;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2SspLib.Properties;
using System.Diagnostics;

namespace IXRIRIO.FLoad2SspLib
{
	[DebuggerDisplay( "{" +
				"bootloaderId" +
				"}" )]
	public class CSspBootloaderInfo
	{
		public string bootloaderId
		{
			get;
			private set;
		}

		public ushort bootloaderVersion
		{
			get;
			internal set;
		}

		public string bootloaderVersionString
		{
			get
			{
				// Zero means no version was read and shows as -/-. Otherwise the value counts
				// hundredths, so 205 gives 2.05 with the usual two decimals, and a comma separator
				// becomes a dot.
				string versionString = "-/-";
				if( bootloaderVersion > 0 )
				{
					versionString =
						String.Format( "{0:F}", bootloaderVersion / 100.0f ).
						Replace( ",", "." );
				}
				return versionString;
			}
		}

		public string cpuType
		{
			get;
			private set;
		}

		public string crcAlgorithm
		{
			get;
			private set;
		}

		public string deviceModel
		{
			get;
			private set;
		}

		public string encryption
		{
			get;
			private set;
		}

		public uint endAddress
		{
			get;
			private set;
		}

		public CSspFirmwareDescriptionsRepository firmwareDescriptionsRepository
		{
			get;
			internal set;
		}

		public int pageSize
		{
			get;
			private set;
		}

		public CRange range
		{
			get;
			private set;
		}

		public int sspDataLength
		{
			get;
			private set;
		}

		public string sspDeviceType
		{
			get;
			private set;
		}

		public uint startAddress
		{
			get;
			private set;
		}

		public CSspBootloaderInfo(
			string a_strBootloaderId,
			string a_strCpuType,
			uint a_nStartAddress,
			uint a_nEndAddress,
			string a_strSspDeviceType,
			int a_nSspDataLength,
			int a_nPageSize,
			string a_strDeviceModel,
			string a_strCrcAlgorithm,
			string a_strEncryption )
		{
			bootloaderId = a_strBootloaderId;
			cpuType = a_strCpuType;
			startAddress = a_nStartAddress;
			endAddress = a_nEndAddress;
			sspDeviceType = a_strSspDeviceType;
			sspDataLength = a_nSspDataLength;
			pageSize = a_nPageSize;
			deviceModel = a_strDeviceModel;
			crcAlgorithm = a_strCrcAlgorithm;
			encryption = a_strEncryption;
			// The range uses the same start and end as the stored addresses and cannot drift from
			// them, since all three are set only here.
			range = new CRange( a_nStartAddress, a_nEndAddress );
		}

		#region Object Overrides

		public override bool Equals( object a_obj )
		{
			// The is test already rejects null, so any argument that is not a CSspBootloaderInfo
			// returns false.
			if( a_obj != null && a_obj is CSspBootloaderInfo )
			{
				CSspBootloaderInfo bi = (CSspBootloaderInfo)a_obj;

				if( bootloaderId == bi.bootloaderId &&
					cpuType == bi.cpuType &&
					crcAlgorithm == bi.crcAlgorithm &&
					deviceModel == bi.deviceModel &&
					encryption == bi.encryption &&
					endAddress == bi.endAddress &&
					pageSize == bi.pageSize &&
					sspDataLength == bi.sspDataLength &&
					sspDeviceType == bi.sspDeviceType &&
					startAddress == bi.startAddress )
				{
					return true;
				}
			}
			return false;
		}

		public override int GetHashCode()
		{
			// Built from fields that Equals compares, so equal instances give the same hash code.
			unchecked
			{
				int hash = 17;
				hash = hash * 31 + ( bootloaderId == null ? 0 : bootloaderId.GetHashCode() );
				hash = hash * 31 + ( cpuType == null ? 0 : cpuType.GetHashCode() );
				hash = hash * 31 + startAddress.GetHashCode();
				hash = hash * 31 + endAddress.GetHashCode();
				return hash;
			}
		}

		#endregion
	}
}
