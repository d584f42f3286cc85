using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Reflection;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommunicationDatabase;

namespace IXRIRIO.TurboDataSet
{
    public class CTurboDataTable
    {
        public CTurboDataTable(string a_strName) { }
        public int rowCount { get; }
        public void addColumn(string a_strName) { throw new System.NotImplementedException(); }
        public void addRow() { throw new System.NotImplementedException(); }
        public void addRow(string[] a_row) { throw new System.NotImplementedException(); }
        public void setRow(string[] a_row, int a_nRow) { throw new System.NotImplementedException(); }
        public string[] getRow(int a_nRow) { throw new System.NotImplementedException(); }
        public void deleteRow(int a_nRow) { throw new System.NotImplementedException(); }
        public int getRowCount() { throw new System.NotImplementedException(); }
        public int indexOfColumn(string a_strColumn) { throw new System.NotImplementedException(); }
        public bool containsColumn(string a_strColumn) { throw new System.NotImplementedException(); }
        public int findRowIndex(string a_strColumn, string a_strValue) { throw new System.NotImplementedException(); }
        public int findRowIndex(int a_nColumn, string a_strValue) { throw new System.NotImplementedException(); }
        public string getItem(string a_strColumn, int a_nRow) { throw new System.NotImplementedException(); }
        public string getItem(int a_nColumn, int a_nRow) { throw new System.NotImplementedException(); }
        public void setItem(string a_strColumn, int a_nRow, string a_strValue) { throw new System.NotImplementedException(); }
        public void sort(string a_strColumn) { throw new System.NotImplementedException(); }
    }
}
