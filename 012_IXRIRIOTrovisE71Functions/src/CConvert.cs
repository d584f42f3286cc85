/*
 * Turns a hex-encoded four-byte float plus one state byte into display text and an icon index. The
 * float is scaled and formatted, then replaced by the text of any matching value/text pair, and
 * the state byte picks the icon from value/icon pairs. A value of any other length passes through
 * unchanged, with the icon index from the second item.
 */
using System;
using System.Collections.Generic;
using System.IO;

using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisE71Functions
{
	public class CConvert
	{
		public static TConvertInResult ConvertIntelBA5ToValueIconToProcessed( IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			// Parameter: Value, IconIndex, Format, RatedRangeEnd, ProcessedPossibilities
			string b_value = a_data[0].Value;//Hex
			TConvertInResult b_result;

			b_result.iconIndex = a_data[1].iconIndex;
			string b_format = a_data[2].Value;
			double b_factor = a_data[3].doubleValue;

			int b_anz = a_data[4].intValue;

			// Example: two value/text pairs need at least nine items. The check runs after items 0
			// to 4 are read, so a list shorter than five throws ArgumentOutOfRangeException first.
			if (a_data.Count < (5 + b_anz * 2))
				throw new System.ArgumentException("Nicht genug Parameter!");
			
			if (b_value.Length == 10) // 4 Bytes
			{
				byte[] b_buffer = new byte[]
                            {
                                Convert.ToByte(b_value.Substring(0,2), 16),
                                Convert.ToByte(b_value.Substring(2,2), 16),
                                Convert.ToByte(b_value.Substring(4,2), 16),
                                Convert.ToByte(b_value.Substring(6,2), 16)
                            };

				byte b_state = Convert.ToByte(b_value.Substring(8, 2), 16);

				BinaryReader b = new BinaryReader(new MemoryStream(b_buffer));
				// BinaryReader reads little-endian, so the first hex pair becomes the lowest byte
				// of the float.
				float b_rawValue = b.ReadSingle();
				b.Close();

				//Anzeige-Wert
				b_value = String.Format(new CAnsiCFormatProvider(), "{0:" + b_format + "}", b_factor * b_rawValue);

				//processed over raw-value
				for (int i = 0; i < b_anz; i++)
				{
					double b_temp = a_data[5 + i * 2].doubleValue;
					string b_stateText = a_data[6 + i * 2].Value;//may be empty!
					// The loop does not stop on a match, so the last matching pair wins.
					if (Math.Abs(b_rawValue - b_temp) < 0.0000001)//Raw-Value
					{
						b_value = b_stateText;
					}
				}

				int b_ind = 5 + b_anz * 2;
				int b_anzIcon = a_data[b_ind].intValue;
				b_ind++;
				if (a_data.Count < (5 + b_anz * 2 + 1 + 2 * b_anzIcon))
					throw new System.ArgumentException("Nicht genug Parameter!");

				//Icon over state(!) value...just first match
				for (int i = 0; i < b_anzIcon; i++)
				{
					int nIconStateValue = a_data[b_ind].intValue;
					b_ind++;
					string strIconIndex = a_data[b_ind].Value;
					b_ind++;
					// The first match with a non-blank index wins; Int32.Parse throws if that
					// index is not an integer.
					if (b_state == nIconStateValue && strIconIndex.Trim() != "")
					{
						b_result.iconIndex = Int32.Parse(strIconIndex);
						break;
					}
				}

			} // Ende Anzeige 4 Bytes


			b_result.Value = b_value;
			return b_result;
		}
	}
}
