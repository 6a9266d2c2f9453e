using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace DrasaLio.DataDictionary
{
	#region interface IStoredProcedure

    /// <summary>
    /// Represents a stored procedure in the data dictionary.
    /// </summary>
    [Description("Represents a stored procedure in the data dictionary.")]
    public interface IStoredProcedure : IMetaDataObject
	{
        [Description("The parameters for the stored procedure.")]
        List<Parameter> Parameters { get; }
        [Description("Adds a parameter to the collection.")]
		Parameter AddParameter(string name, Type type, string caption);
        [Description("Adds a parameter to the collection.")]
		Parameter AddParameter(string name, Type type, string caption, System.Data.ParameterDirection direction);
	}

	#endregion
}
