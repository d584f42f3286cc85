using System.Collections;


namespace IXRIRIO.CommonWPFControls
{
	/// <summary>
	/// Extends non-generic IList with bulk add and remove over any enumerable.
	/// </summary>
	public interface IListEx : IList
	{
		/// <summary>
		/// Adds the items in the range to the list
		/// </summary>
		void AddRange(IEnumerable a_items);

		/// <summary>
		/// Removes the items in the range from the list
		/// </summary>
		void RemoveRange(IEnumerable a_items);
	}
}
