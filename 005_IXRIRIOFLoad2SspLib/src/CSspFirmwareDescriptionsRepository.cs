using System.Collections.Generic;
using System.Collections;
using IXRIRIO.Common.Diagnostics;


namespace IXRIRIO.FLoad2SspLib
{
    //**********************************************************************
    /// <summary>
    /// Represents the definition of the SSP firmware.
    /// </summary>
	public sealed class CSspFirmwareDescriptionsRepository : IEnumerable<CSspFirmwareDescription>
    //**********************************************************************
    {
        #region Member variables

        /// <summary>
        /// Kept in insertion order; findByStartAddress depends on this order when start addresses
        /// repeat.
        /// </summary>
        List<CSspFirmwareDescription> m_firmwareDescriptions;

        #endregion

        #region Constructor
        
		//.....................................................................
		/// <summary>
		/// Constructor.
		/// </summary>
		public CSspFirmwareDescriptionsRepository() 
		    : this(5) 
		//.....................................................................
		{
		}																						

		//.....................................................................
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="a_nCapacity">The initial capacity.</param>
		public CSspFirmwareDescriptionsRepository(int a_nCapacity)  //->
		//.....................................................................
		{
		    // The capacity is only a starting size and the list grows past it; a negative value
		    // throws.
		    m_firmwareDescriptions = new List<CSspFirmwareDescription>(a_nCapacity);
		    // A new repository starts out valid; only a caller can clear the flag, and nothing in
		    // this class reads it.
		    this.isValid = true;
		}																						//<-

        #endregion

        #region Public properties

        //.....................................................................
        /// <summary>
        /// Gets the number of the registered firmware descriptions.
        /// </summary>
        public int count 
        {
            get 
            {
                return m_firmwareDescriptions.Count; 
            }
        }

        //.....................................................................
        /// <summary>
        /// Gets or sets a value indicating whether the firmware description is valid.
        /// </summary>
        public bool isValid { get; set; }

        #endregion

        #region Operators

        //.....................................................................
        /// <summary>
        /// Gets the firmware description at the specified position.
        /// </summary>
        /// <param name="a_nIndex">The zero-based index of the firmware description to get.</param>
        /// <returns>The firmware description at the specified position.</returns>
        public CSspFirmwareDescription this[int a_nIndex]       //->
        //.....................................................................
        {
            get
            {
                // Out-of-range indexes throw from the list rather than returning
                // CSspFirmwareDescription.Empty.
                return m_firmwareDescriptions[a_nIndex];
            }
        }                                                       //<-
        #endregion

        #region Methods declared by IEnumerable
            
        //.....................................................................
        /// <summary>
        /// Returns an enumerator that iterates through the firmware description.
        /// </summary>
        /// <returns>An enumerator that iterates through the firmware description.</returns>
        IEnumerator IEnumerable.GetEnumerator()         //->
        //.....................................................................
        {
            return m_firmwareDescriptions.GetEnumerator();
        }
        
        #endregion

        #region Methods declared by IEnumerable<CSspFirmwareDescription>

        //.....................................................................
        /// <summary>
        /// Returns an enumerator that iterates through the firmware description.
        /// </summary>
        /// <returns>An IEnumerator&lt;CSspFirmwareDescription&gt; that can be used to iterate through the collection.</returns>
        public IEnumerator<CSspFirmwareDescription> GetEnumerator()             //->
        //.....................................................................
        {
            // Adding entries while iterating makes the list enumerator throw.
            return m_firmwareDescriptions.GetEnumerator();
        }                                             //<-

        #endregion

        #region Public methods

        //.....................................................................
        /// <summary>
        /// Adds a firmware description to the collection.
        /// </summary>
        /// <remarks>
        /// PreCondition: a_firmwareDescription != null.
        /// </remarks>
        /// <param name="a_firmwareDescription">The firmware description to add.</param>
        public void add(CSspFirmwareDescription a_firmwareDescription)
        //.....................................................................
        {
            // Duplicates are not rejected; when start addresses repeat, the earlier entry wins in
            // findByStartAddress.
            m_firmwareDescriptions.Add(a_firmwareDescription);
        }

        //.....................................................................
        /// <summary>
        /// Finds the firmware description that has the given start address.
        /// </summary>
        /// <param name="a_nStartAddress">The start address of the searched firmware description.</param>
        /// <returns>The firmware description that has the given start address; otherwise <c>CSspFirmwareDescription.Empty</c>.</returns>
        public CSspFirmwareDescription findByStartAddress(uint a_nStartAddress)
        //.....................................................................
        {
            foreach (CSspFirmwareDescription firmwareDescription in m_firmwareDescriptions)
            {
                // Linear scan, fine for the small lists the default capacity of 5 suggests; the
                // first match in insertion order is returned.
                if (firmwareDescription.startAddress == a_nStartAddress)
                {
                    return firmwareDescription;
                }
            }

            // Callers get a sentinel rather than null when no entry matches, so they compare
            // against Empty instead of checking for null.
            return CSspFirmwareDescription.Empty;
        }

        #endregion
    }
}
