/*
 * Splits a set of firmware hex files among bootloaders by address range and keeps the result in
 * both lookup directions, plus an array of files that fit no bootloader. The static create method
 * is the only way to build an instance, since the constructor is private. It walks every file,
 * picks a bootloader for it, and then hands the finished maps and array to the constructor. After
 * that, the instance is read through its counts, its enumeration of bootloader-to-files pairs and
 * a per-file membership test.
 */
using System.Collections.Generic;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;


namespace IXRIRIO.FLoad2SspLib
{
    //**********************************************************************
    /// <summary>
    /// Represents the relation between the selected bootloaders and the given firmware files.
    /// </summary>
	public class CSspBootloaderInfoToFirmwareFileAssignment : IEnumerable<KeyValuePair<CSspBootloaderInfo, CBaseHexFile[]>>
    //**********************************************************************
    {
        #region Member variables

        /// <summary>
        /// Holds only bootloaders that received at least one file, each with its files in input
        /// order.
        /// </summary>
        IDictionary<CSspBootloaderInfo, CBaseHexFile[]> m_bootloaderInfoToFirmwareFilesAssignments;
        /// <summary>
        /// Reverse map with one entry per assigned file; it records the same assignments as the map
        /// above, seen from the file side.
        /// </summary>
        IDictionary<CBaseHexFile, CSspBootloaderInfo> m_firmwareFilesToBootloaderInfoAssignments;
        /// <summary>
        /// Files whose address range fits inside no bootloader; together with the assigned files
        /// they make up the whole input of create.
        /// </summary>
        CBaseHexFile[] m_unassignedFirmwareFiles;

        #endregion

        #region Constructor

		//.....................................................................
        /// <summary>
        /// Constructor.
        /// </summary>
		/// <param name="a_bootloaderInfoToFirmwareFilesAssignments">Dictionary containing the (CSspBootloaderInfo => CBaseHexFile[]) associations.</param>
		/// <param name="a_firmwareFilesToBootloaderInfoAssignments">Dictionary containing the (CBaseHexFile => CSspBootloaderInfo) associations.</param>
		CSspBootloaderInfoToFirmwareFileAssignment(IDictionary<CSspBootloaderInfo, CBaseHexFile[]> a_bootloaderInfoToFirmwareFilesAssignments, IDictionary<CBaseHexFile, CSspBootloaderInfo> a_firmwareFilesToBootloaderInfoAssignments, CBaseHexFile[] a_unassignedFirmwareFiles)  //->
		//.....................................................................
		{
			// Stores the references as given, without copying; create builds fresh collections on
			// each call.
			m_bootloaderInfoToFirmwareFilesAssignments = a_bootloaderInfoToFirmwareFilesAssignments;
			m_firmwareFilesToBootloaderInfoAssignments = a_firmwareFilesToBootloaderInfoAssignments;
			m_unassignedFirmwareFiles = a_unassignedFirmwareFiles;
		}													//<-

        #endregion

        #region Public properties

        //.....................................................................
        /// <summary>
        /// Gets the number of assigned bootloaders.
        /// </summary>
        public int assignedBootloadersCount 
        {
            get 
            {
                // Counts bootloaders with at least one file, not all bootloaders passed to create;
                // a bootloader that matched nothing has no key here.
                return m_bootloaderInfoToFirmwareFilesAssignments.Count; 
            }
        }							//<-

        //.....................................................................
        /// <summary>
        /// Gets the number of firmware files that has a bootloader assigned.
        /// </summary>
        public int assignedFirmwareFilesCount 
        {
            get 
            {
                // Added to unassignedFirmwareFiles.Length, this gives the number of files passed
                // to create, since each file lands in exactly one of the two.
                return m_firmwareFilesToBootloaderInfoAssignments.Count; 
            }
        }							//<-

        //.....................................................................
        /// <summary>
        /// Gets the unassigned firmware files.
        /// </summary>
        public CBaseHexFile[] unassignedFirmwareFiles 
        {
        	get 
        	{
        	    // Returns the internal array itself, so writes to its elements change this
        	    // instance's state; it is empty, not null, when every file was assigned.
        	    return m_unassignedFirmwareFiles; 
        	}
        }

        #endregion

        #region Operators

        #region IEnumerator<CSspBootloaderInfo> Members

		//.....................................................................
		/// <summary>
        /// Returns an enumerator.
		/// </summary>
		/// <returns>Enumerator.</returns>
		public IEnumerator<KeyValuePair<CSspBootloaderInfo, CBaseHexFile[]>> GetEnumerator()										//->
		//.....................................................................
		{
			// Yields only bootloaders that got files, each paired with its file array, in the
			// dictionary's enumeration order.
			return m_bootloaderInfoToFirmwareFilesAssignments.GetEnumerator();
		}														//<-

		#endregion

        #region IEnumerator Members

        //.....................................................................
        /// <summary>
        /// Returns an enumerator.
        /// </summary>
        /// <returns>Enumerator.</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()        //->
        //.....................................................................
        {
            // Non-generic form for IEnumerable callers; it returns the same dictionary enumerator
            // as the generic version.
            return m_bootloaderInfoToFirmwareFilesAssignments.GetEnumerator();
        }
        
        #endregion

        #endregion

        #region Public methods

        //.....................................................................
        /// <summary>
        /// Assigns each firmware file to the first bootloader whose address range holds the whole
        /// file; files that fit no bootloader are kept as unassigned.
        /// </summary>
        public static CSspBootloaderInfoToFirmwareFileAssignment create(CSspBootloaderInfo[] a_bootloaderInfos, CBaseHexFile[] a_firmwareFiles)
        //.....................................................................
        {
            // Lists grow while files are matched and are turned into arrays once the loop ends.
            Dictionary<CSspBootloaderInfo, List<CBaseHexFile>> filesLists = new Dictionary<CSspBootloaderInfo, List<CBaseHexFile>>();
            Dictionary<CBaseHexFile, CSspBootloaderInfo> firmwareFilesToBootloaderInfo = new Dictionary<CBaseHexFile, CSspBootloaderInfo>();
            List<CBaseHexFile> unassignedFiles = new List<CBaseHexFile>();

            // Each file is tested against the bootloaders in the order of a_bootloaderInfos.
            foreach (CBaseHexFile firmwareFile in a_firmwareFiles)
            {
                CSspBootloaderInfo bootloaderInfo = null;
                foreach (CSspBootloaderInfo info in a_bootloaderInfos)
                {
                    // Both bounds are inclusive: a bootloader 0x1000–0x1FFF takes a file
                    // 0x1000–0x1FFF or 0x1200–0x17FF, but not 0x1800–0x2000, which crosses its
                    // end. With overlapping ranges, the earlier bootloader in the array wins
                    // because of the break.
                    if (info.startAddress <= firmwareFile.range.startAddress && firmwareFile.range.endAddress <= info.endAddress)
                    {
                        bootloaderInfo = info;
                        break;
                    }
                }

                // No bootloader holds the whole file, so it is kept aside and left out of both
                // maps.
                if (bootloaderInfo == null)
                {
                    unassignedFiles.Add(firmwareFile);
                    continue;
                }

                // A bootloader gets its list only on its first match, which is why bootloaders
                // without files never appear in the result.
                if (!filesLists.ContainsKey(bootloaderInfo))
                    filesLists.Add(bootloaderInfo, new List<CBaseHexFile>());
                filesLists[bootloaderInfo].Add(firmwareFile);
                // Dictionary.Add throws ArgumentException if the same file appears twice in
                // a_firmwareFiles, so each file must occur only once.
                firmwareFilesToBootloaderInfo.Add(firmwareFile, bootloaderInfo);
            }

            // Copies each list into an array, so the result exposes fixed arrays rather than the
            // growable lists.
            Dictionary<CSspBootloaderInfo, CBaseHexFile[]> bootloaderInfoToFirmwareFiles = new Dictionary<CSspBootloaderInfo, CBaseHexFile[]>();
            foreach (KeyValuePair<CSspBootloaderInfo, List<CBaseHexFile>> pair in filesLists)
                bootloaderInfoToFirmwareFiles.Add(pair.Key, pair.Value.ToArray());

            // Empty inputs give empty maps and an empty unassigned array.
            return new CSspBootloaderInfoToFirmwareFileAssignment(bootloaderInfoToFirmwareFiles, firmwareFilesToBootloaderInfo, unassignedFiles.ToArray());
        }

        //.....................................................................
        /// <summary>
        /// Indicates whether the given firmware file has a bootloader assigned.
        /// </summary>
        /// <param name="a_firmwareFile">The firmware file to be verified.</param>
        /// <returns>True if the given firmware file has a bootloader assigned; otherwise false.</returns>
        public bool isValidFirmwareFile(CBaseHexFile a_firmwareFile)
        //.....................................................................
        {
            // Files that went to the unassigned array, and files never passed to create, give
            // false; the lookup uses the dictionary's default key comparison for CBaseHexFile.
            return m_firmwareFilesToBootloaderInfoAssignments.ContainsKey(a_firmwareFile);
        }

        #endregion
    }
}
