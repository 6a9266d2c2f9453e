using System;
using System.Collections;
using System.Collections.Generic;

namespace DrasaLio.Collections
{
	/// <summary>
	/// A dictionary whose keys are fixed when it is created: the values can be changed, but no key can be added or removed.
	/// </summary>
	[Serializable]
	public class FixedElementDictionary<TKey, TValue> : IReadOnlyDictionary<TKey, TValue>
	{
		private readonly Dictionary<TKey, TValue> _elements;

		public FixedElementDictionary(IEnumerable<KeyValuePair<TKey, TValue>> elements)
		{
			_elements = new Dictionary<TKey, TValue>(elements);
		}

		public TValue this[TKey key]
		{
			get { return _elements[key]; }
			set
			{
				if (!_elements.ContainsKey(key))
				{
					throw new KeyNotFoundException("The element " + key + " doesn't exist.");
				}
				_elements[key] = value;
			}
		}

		public IEnumerable<TKey> Keys => _elements.Keys;

		public IEnumerable<TValue> Values => _elements.Values;

		public int Count => _elements.Count;

		public bool ContainsKey(TKey key)
		{
			return _elements.ContainsKey(key);
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			return _elements.TryGetValue(key, out value);
		}

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			return _elements.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
