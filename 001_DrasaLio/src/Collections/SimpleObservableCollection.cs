using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DrasaLio.Collections
{
	/// <summary>
	/// An observable collection of simple values (such as e-mail addresses).
	/// </summary>
	[Serializable]
	public class SimpleObservableCollection<T> : ObservableCollection<T>
	{
		public SimpleObservableCollection()
		{
		}

		public SimpleObservableCollection(IEnumerable<T> collection) : base(collection)
		{
		}
	}
}
