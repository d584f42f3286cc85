using System;
using System.Collections;

namespace IXRIRIO.SIT
{
    /// <summary>
    /// List of uninstall actions; sort orders them by ascending uninstallSortId and keeps the order of
    /// actions with the same id.
    /// </summary>
    public class CIUninstallActionCollection : System.Collections.CollectionBase
    {
        public IUninstallAction this[int a_nIndex]
        {
            get
            {
                return (IUninstallAction)List[a_nIndex];
            }
            set
            {
                List[a_nIndex] = value;
            }
        }

        public int Add(IUninstallAction a_action)
        {
            return List.Add(a_action);
        }

        public void sort()
        {
            // insertion sort: stable, so actions with equal ids keep the order they were added in
            ArrayList sorted = new ArrayList(InnerList.Count);
            foreach (IUninstallAction action in InnerList)
            {
                int nPos = sorted.Count;
                while (nPos > 0 && ((IUninstallAction)sorted[nPos - 1]).uninstallSortId > action.uninstallSortId)
                {
                    nPos--;
                }
                sorted.Insert(nPos, action);
            }
            InnerList.Clear();
            InnerList.AddRange(sorted);
        }
    }
}
