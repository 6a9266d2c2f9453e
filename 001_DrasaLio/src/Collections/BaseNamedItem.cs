using System;

namespace DrasaLio.Collections
{
	/// <summary>
	/// The base class for items with Name and ID (as GUID) properties.
	/// </summary>
	[Serializable]
	public abstract class BaseNamedItem : BaseItem, INamedItem
	{
		protected string _name = "";

		public event EventHandler<NameChangedEventArgs> NameChanged;

		public virtual string Name
		{
			get { return _name; }
			set
			{
				if (_name != value)
				{
					string oldName = _name;
					_name = value;
					OnPropertyChanged();
					NameChanged?.Invoke(this, new NameChangedEventArgs(oldName, value));
				}
			}
		}
	}
}
