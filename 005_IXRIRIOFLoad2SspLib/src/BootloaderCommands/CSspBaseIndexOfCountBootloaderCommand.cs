using System;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.LittleTools;
using IXRIRIO.FLoad2SspLib.Properties;

namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
	/// <summary>
	/// Adds an "index/count" position, such as "2/5", to the info texts of commands that run as one
	/// of a series.
	/// </summary>
	public abstract class CSspBaseIndexOfCountBootloaderCommand : CSspBaseBootloaderCommand
	{
		private int m_nCurrentIndex;
		private int m_nTotalCount;

		/// <summary>
		/// descriptive text for the action to be performed by the command,
		/// shown immediately before the command execution starts
		/// </summary>
		public abstract string indexOfCountActionInfoText
		{
			get;
		}

		/// <summary>
		/// descriptive text for the result of the command execution,
		/// shown immediately after the command is successfully executed
		/// </summary>
		public abstract string indexOfCountExecutedInfoText
		{
			get;
		}

		/// <summary>
		/// descriptive text for the action being performed by the command,
		/// shown during the command execution
		/// </summary>
		public abstract string indexOfCountExecutingInfoText
		{
			get;
		}

		public CSspBaseIndexOfCountBootloaderCommand(
			IBootloaderCommandActions a_bootloaderCommandActions,
			int a_nCurrentIndex,
			int a_nTotalCount )
			: base( a_bootloaderCommandActions )
		{
			m_nCurrentIndex = a_nCurrentIndex;
			m_nTotalCount = a_nTotalCount;
		}

		public override string actionInfoText
		{
			get
			{
				return addIndexOfCountInformations( indexOfCountActionInfoText );
			}
		}

		public override string executedInfoText
		{
			get
			{
				return addIndexOfCountInformations( indexOfCountExecutedInfoText );
			}
		}

		public override string executingInfoText
		{
			get
			{
				return addIndexOfCountInformations( indexOfCountExecutingInfoText );
			}
		}

		private string addIndexOfCountInformations( string a_strSourceText )
		{
			// For a count of zero or one the placeholder is removed, so a single command shows no
			// "1/1".
			if( m_nTotalCount <= 1 )
			{
				return a_strSourceText.Replace( "$IndexOfCount$", string.Empty );
			}
			else
			{
				// Each "$IndexOfCount$" in the text becomes e.g. "3/7" for index 3 of 7; a text
				// without the placeholder is returned unchanged.
				return a_strSourceText.Replace( "$IndexOfCount$", m_nCurrentIndex + "/" + m_nTotalCount );
			}
		}
	}
}
