/*
 * loadXML reads the whole file into a CTurboDataSet. It then rebuilds the parameters from the
 * Parameters table, and after that parses the ReadCommands and WriteCommands rows into new command
 * objects. Parameters are kept twice: in file order for the parameters property, and by name in a
 * dictionary that each command's parse receives.
 */
using System.Collections.Generic;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CommunicationDatabase
{
    /// <summary>
    /// Parameters and commands of a device, read from a TurboDataSet XML file: the table "Parameters"
    /// (columns Name, Id, Text) and the command tables "ReadCommands" and "WriteCommands", whose rows
    /// are parsed by the command types.
    /// </summary>
    public class CCommunicationDatabase<TR, TW> where TR : IReadWriteCommand<TR, TW>, new() where TW : IReadWriteCommand<TR, TW>, new()
    {
        /// <summary>
        /// The key is the name, compared case-sensitively by the default comparer. When a name
        /// repeats, this dictionary keeps the last row while the list keeps both.
        /// </summary>
        private readonly Dictionary<string, CParameter<TR, TW>> m_parameterDict = new Dictionary<string, CParameter<TR, TW>>();
        private readonly List<CParameter<TR, TW>> m_parameters = new List<CParameter<TR, TW>>();
        private readonly List<TR> m_readCommands = new List<TR>();
        private readonly List<TW> m_writeCommands = new List<TW>();

        public CCommunicationDatabase()
        {
        }

        /// <summary>The parameters in the order of the file.</summary>
        public IList<CParameter<TR, TW>> parameters
        {
            // Returns the live list, so each loadXML empties and refills it.
            get { return m_parameters; }
        }

        public IList<TR> readCommands
        {
            get { return m_readCommands; }
        }

        public IList<TW> writeCommands
        {
            get { return m_writeCommands; }
        }

        public void loadXML(string a_strFile)
        {
            CTurboDataSet dataSet = new CTurboDataSet();
            // The file is read before anything is cleared, so if readXml throws, the previous
            // contents remain.
            dataSet.readXml(a_strFile);
            m_parameterDict.Clear();
            m_parameters.Clear();
            m_readCommands.Clear();
            m_writeCommands.Clear();

            CTurboDataTable parameterTable = dataSet.getTable("Parameters");
            // A missing (null) table gives no parameters instead of failing.
            for (int nRow = 0; parameterTable != null && nRow < parameterTable.rowCount; nRow++)
            {
                CParameter<TR, TW> parameter = new CParameter<TR, TW>()
                {
                    name = parameterTable.getItem("Name", nRow),
                    id = parameterTable.getItem("Id", nRow),
                    text = parameterTable.getItem("Text", nRow)
                };
                m_parameterDict[parameter.name] = parameter;
                m_parameters.Add(parameter);
            }
            // Commands are parsed only after all parameters exist, so a command row can refer to
            // any parameter in the dictionary.
            parseCommands(dataSet.getTable("ReadCommands"), m_readCommands);
            parseCommands(dataSet.getTable("WriteCommands"), m_writeCommands);
        }

        private void parseCommands<T>(CTurboDataTable a_commandTable, List<T> a_commands) where T : IReadWriteCommand<TR, TW>, new()
        {
            for (int nRow = 0; a_commandTable != null && nRow < a_commandTable.rowCount; nRow++)
            {
                T command = new T();
                command.parse(a_commandTable, nRow, m_parameterDict);
                a_commands.Add(command);
            }
        }
    }
}
