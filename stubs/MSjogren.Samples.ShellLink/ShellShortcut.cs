// Stand-in for MSjogren.Samples.ShellLink.ShellShortcut, a wrapper of the Windows COM IShellLink
// interface (no registry serves it, and there is no COM here). Save writes the shortcut file itself in the
// Windows shell link format (.lnk): header, link info with the target as local base path, and the
// working directory, arguments and icon location as unicode string data.
using System;
using System.IO;
using System.Text;

namespace MSjogren.Samples.ShellLink
{
    public class ShellShortcut
    {
        private const uint HAS_LINK_INFO = 0x02;
        private const uint HAS_WORKING_DIR = 0x10;
        private const uint HAS_ARGUMENTS = 0x20;
        private const uint HAS_ICON_LOCATION = 0x40;
        private const uint IS_UNICODE = 0x80;
        private static readonly Guid LINK_CLSID = new Guid("00021401-0000-0000-C000-000000000046");

        private string m_strLinkPath;

        public ShellShortcut(string a_strLinkPath)
        {
            m_strLinkPath = a_strLinkPath;
            Arguments = "";
            WorkingDirectory = "";
            Path = "";
            IconPath = "";
        }

        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
        public string Path { get; set; }
        public string IconPath { get; set; }
        public int IconIndex { get; set; }

        public void Save()
        {
            uint nFlags = IS_UNICODE;
            if (!string.IsNullOrEmpty(Path)) nFlags |= HAS_LINK_INFO;
            if (!string.IsNullOrEmpty(WorkingDirectory)) nFlags |= HAS_WORKING_DIR;
            if (!string.IsNullOrEmpty(Arguments)) nFlags |= HAS_ARGUMENTS;
            if (!string.IsNullOrEmpty(IconPath)) nFlags |= HAS_ICON_LOCATION;

            using (BinaryWriter w = new BinaryWriter(File.Create(m_strLinkPath)))
            {
                // header
                w.Write(0x4C);
                w.Write(LINK_CLSID.ToByteArray());
                w.Write(nFlags);
                w.Write(0x80u);              // FILE_ATTRIBUTE_NORMAL
                w.Write(new byte[24]);       // creation, access, write time
                w.Write(0u);                 // file size
                w.Write(IconIndex);
                w.Write(1u);                 // SW_SHOWNORMAL
                w.Write((ushort)0);          // hot key
                w.Write(new byte[10]);       // reserved
                if ((nFlags & HAS_LINK_INFO) != 0)
                {
                    byte[] abPath = Encoding.Default.GetBytes(Path + "\0");
                    const int HEADER_SIZE = 0x1C;
                    const int VOLUME_ID_SIZE = 0x11;
                    int nLocalBasePathOffset = HEADER_SIZE + VOLUME_ID_SIZE;
                    int nSuffixOffset = nLocalBasePathOffset + abPath.Length;
                    w.Write(nSuffixOffset + 1);  // link info size
                    w.Write(HEADER_SIZE);
                    w.Write(1);                  // VolumeIDAndLocalBasePath
                    w.Write(HEADER_SIZE);        // volume id offset
                    w.Write(nLocalBasePathOffset);
                    w.Write(0);                  // no network link
                    w.Write(nSuffixOffset);
                    w.Write(VOLUME_ID_SIZE);
                    w.Write(3);                  // DRIVE_FIXED
                    w.Write(0);                  // serial number
                    w.Write(0x10);               // volume label offset
                    w.Write((byte)0);            // empty volume label
                    w.Write(abPath);
                    w.Write((byte)0);            // empty common path suffix
                }
                writeString(w, nFlags, HAS_WORKING_DIR, WorkingDirectory);
                writeString(w, nFlags, HAS_ARGUMENTS, Arguments);
                writeString(w, nFlags, HAS_ICON_LOCATION, IconPath);
                w.Write(0);                      // terminal block
            }
        }

        private static void writeString(BinaryWriter a_writer, uint a_nFlags, uint a_nFlag, string a_strText)
        {
            if ((a_nFlags & a_nFlag) == 0)
            {
                return;
            }
            a_writer.Write((ushort)a_strText.Length);
            a_writer.Write(Encoding.Unicode.GetBytes(a_strText));
        }
    }
}
