/*
 * Provides the shared state for anything that can be uninstalled: the action list, the display
 * name, and the progress counters that subclasses set before reporting. OnModuleUninstallation
 * raises a progress event carrying the running count and the total, then advances the count.
 * CUninstallObjectCollection is a typed list of these objects, and its nested enumerator gives
 * foreach the typed elements.
 */
using System;

namespace IXRIRIO.SIT
{
    public abstract class CUninstallObject
    {
        /// <summary>
        /// Subclasses fill this list with the actions that run during uninstall.
        /// </summary>
        protected CIUninstallActionCollection m_UninstallActions = new CIUninstallActionCollection();
        protected string m_strDisplayName = "";
        /// <summary>
        /// Advanced after each progress event, so the first event after a reset to 0 reports step
        /// 0.
        /// </summary>
        protected int m_nProgessCount = 0;
        /// <summary>
        /// The total sent with every event. It stays 100 unless a subclass assigns its own step
        /// count.
        /// </summary>
        protected int m_nInstallSteps = 100;
        
        internal abstract int getUninstallStepsCount();
        public abstract void uninstall();

        public event CInstallObject.ModuleInstallationProgressDelegate moduleInstallationEvent;
        /// <summary>
        /// Prefixes the text with the display name, so "Editor" and "Deleting" become "Editor:
        /// Deleting". The counter advances even when no handler is attached, so later events still
        /// report the right position.
        /// </summary>
        public virtual void OnModuleUninstallation(string a_strText)
        {
            if (moduleInstallationEvent != null)
            {
                moduleInstallationEvent(this, new CInstallObject.CModuleInstallationProgressEventArgs(m_strDisplayName + ": " + a_strText, m_nProgessCount, m_nInstallSteps));
            }
            m_nProgessCount++;
        }
    }

    /// <summary>
    /// A typed wrapper over CollectionBase. Every member casts to or from CUninstallObject around
    /// the inner List.
    /// </summary>
    public class CUninstallObjectCollection : System.Collections.CollectionBase
    {
        public CUninstallObjectCollection()
        {
        }

        public CUninstallObject this[int index]
        {
            get
            {
                return (CUninstallObject)List[index];
            }
            set
            {
                List[index] = value;
            }
        }
        
        public int Add(CUninstallObject value)
        {
            return (List.Add(value));
        }

        public bool Contains(CUninstallObject value)
        {
            return (List.Contains(value));
        }

        public int IndexOf(CUninstallObject value)
        {
            return (List.IndexOf(value));
        }

        public void Remove(CUninstallObject value)
        {
            List.Remove(value);
        }
        
        /// <summary>
        /// Returning the typed enumerator lets foreach yield CUninstallObject without casts.
        /// </summary>
        public CUninstallObjectCollectionEnumerator GetEnumerator()
        {
            return new CUninstallObjectCollectionEnumerator(this);
        }
        
        public void Insert(int index, CUninstallObject value)
        {
            List.Insert(index, value);
        }
        /// <summary>
        /// Walks the live collection by index and caches the element MoveNext last fetched.
        /// </summary>
        public class CUninstallObjectCollectionEnumerator : System.Collections.IEnumerator
        {
            private int _index;
            private CUninstallObject _currentElement;
            private CUninstallObjectCollection _collection;
                
            internal CUninstallObjectCollectionEnumerator(CUninstallObjectCollection collection)
            {
                _index = -1;
                _collection = collection;
            }
                
            public CUninstallObject Current
            {
                get
                {
                    // Throws IndexOutOfRangeException both before the first MoveNext (index -1)
                    // and after the end (index Count).
                    if (_index == -1 || _index >= _collection.Count)
                    {
                        throw new System.IndexOutOfRangeException("Enumerator not started.");
                    }
                    return _currentElement;
                }
            }
            
            object System.Collections.IEnumerator.Current
            {
                get
                {
                    if (_index == -1 || _index >= _collection.Count)
                    {
                        throw new System.IndexOutOfRangeException("Enumerator not started.");
                    }
                    return _currentElement;
                }
            }
            
            public void Reset()
            {
                _index = -1;
                _currentElement = null;
            }
            
            public bool MoveNext()
            {
                // With Count 3, successive calls move the index to 0, 1 and 2 and return true. The
                // fourth call sets it to 3 and returns false. With Count 0, -1 < -1 is false, so
                // the first call returns false at once.
                if(_index < (_collection.Count - 1))
                {
                    _index++;
                    _currentElement = _collection[_index];
                    return true;
                }
                // Parks the index at Count, so Current keeps throwing until Reset.
                _index = _collection.Count;
                return false;
            }
        }
    }
}
