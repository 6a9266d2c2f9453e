using System.Collections.Generic;

namespace DrasaLio.Collections
{
    /// <summary>
    /// A read-only view of a dictionary, over the dictionary itself or over a copy of it.
    /// </summary>
    public class ReadOnlyDictionary<TKey, TValue> : System.Collections.ObjectModel.ReadOnlyDictionary<TKey, TValue>
    {
        public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary, bool makeCopy)
            : base(makeCopy ? new Dictionary<TKey, TValue>(dictionary) : dictionary)
        {
        }
    }
}
