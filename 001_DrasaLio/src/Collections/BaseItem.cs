using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DrasaLio.Collections
{
	/// <summary>
	/// The base class for items with an ID (as GUID) property.
	/// </summary>
	[Serializable]
	public abstract class BaseItem : IItem
	{
		protected Guid _id;

		public event PropertyChangedEventHandler PropertyChanged;
		public event EventHandler<IDChangedEventArgs> IDChanged;

		protected BaseItem()
		{
			_id = Guid.NewGuid();
		}

		public Guid ID
		{
			get { return _id; }
			set
			{
				if (_id != value)
				{
					Guid oldID = _id;
					_id = value;
					OnPropertyChanged();
					IDChanged?.Invoke(this, new IDChangedEventArgs(oldID, value));
				}
			}
		}

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
