/*
 * Holds the state kept for one connected device: its description dictionary, firmware version and
 * checksum, plus a shallow Clone for handing out snapshots.
 */
using System.Collections.Generic;

namespace IXRIRIO.FLoad2SeggerLib
{
    public class CSeggerDeviceInstanceData : System.ICloneable
    {
        public Dictionary<string, string> deviceDescription { get; internal set; }
        private uint m_nCrc;
        public string firmwareVersion { get; set; }
        public bool passwordProtectionEnabled
        {
            get
            {
                // True only for a present but empty description; a null description means no
                // device, not protection.
                return ((deviceDescription != null) && (deviceDescription.Count == 0));
            }
        }
        
        public uint crc
        {
            get { return m_nCrc; }
            set { m_nCrc = value; }
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
