using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using DrasaLio.Collections;

namespace DrasaLio.DataDictionary
{
	#region IParameter
	public interface IParameter: INamedItem, INotifyPropertyChanged
	{
		List<Object> AvailableValues { get; }
		string Caption { get; set; }
		bool IgnoreTimeComponent { get; set; }
		System.Type Type { get; set; }
		System.Data.ParameterDirection Direction { get; set; }
		object Value { get; set; }
		bool MultiValue { get; set; }
	}
	#endregion

}
