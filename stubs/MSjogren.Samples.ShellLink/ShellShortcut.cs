using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Reflection;

namespace MSjogren.Samples.ShellLink
{
    public class ShellShortcut
    {
        public ShellShortcut(string a_strLinkPath) { }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
        public string Path { get; set; }
        public string IconPath { get; set; }
        public int IconIndex { get; set; }
        public void Save() { throw new System.NotImplementedException(); }
    }
}
