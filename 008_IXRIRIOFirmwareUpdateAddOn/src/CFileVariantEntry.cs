namespace IXRIRIO.FirmwareUpdateAddOn
{
    /// <summary>
    /// This class represents a file together with its description
    /// </summary>
    internal class CFileVariantEntry
    {
        #region public members
        public string file { get; set; }

        public string description { get; set; }

        /// <summary>
        /// The description is what a list control displays for this entry.
        /// </summary>
        public override string ToString()
        {
            return description;
        }
        #endregion
    }
}
