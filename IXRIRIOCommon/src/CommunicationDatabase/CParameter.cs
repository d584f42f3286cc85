namespace IXRIRIO.CommunicationDatabase
{
    /// <summary>
    /// One parameter of a communication database: its name, the id by which it is read or written
    /// (for a memory pen the EEPROM descriptor) and its display text.
    /// </summary>
    public class CParameter<TR, TW> where TR : IReadWriteCommand<TR, TW>, new() where TW : IReadWriteCommand<TR, TW>, new()
    {
        public string name { get; set; }
        public string id { get; set; }
        public string text { get; set; }
    }
}
