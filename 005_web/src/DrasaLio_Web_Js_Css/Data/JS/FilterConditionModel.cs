using DrasaLio.DataDictionary;
using DrasaLio.Filtering;
using DrasaLio.Library;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DrasaLio.Web
{
	/// <summary>
	/// A condition of a report filter (or exclusion filter) as the filter editor sends and receives it
	/// </summary>
	public class FilterConditionModel : WrapperBase<IFilterCondition>
	{
		#region "Constructors"

		public FilterConditionModel()
		{
			Values = new List<string>();
			//as a new condition of the core starts
			Visible = true;
			DisplayCondition = true;
		}

		public FilterConditionModel(IFilterCondition underlyingmodel) : base(underlyingmodel)
		{
			Field = underlyingmodel.Field?.ID ?? Guid.Empty;
			FieldName = underlyingmodel.Field?.Name;
			FieldCaption = underlyingmodel.Field?.DisplayCaption;
			FieldDataType = underlyingmodel.Field?.EffectiveDataType?.Name;
			SelectedTable = underlyingmodel.SelectedTable?.ID ?? Guid.Empty;
			Operator = underlyingmodel.Operator?.GetClassName();
			OperatorName = underlyingmodel.Operator?.Name;
			Connection = underlyingmodel.Connection?.GetClassName() ?? string.Empty;
			Description = underlyingmodel.HasCustomDescription ? underlyingmodel.Description : string.Empty;
			EvaluatedDescription = underlyingmodel.Description;

			Values = new List<string>();
			foreach (IConditionValue value in underlyingmodel.Values)
			{
				if (value.Value == null)
				{
					Values.Add(string.Empty);
				}
				else if (underlyingmodel.Type == ConditionValueTypes.Field && value.Value is Field valueField)
				{
					Values.Add(valueField.ID.ToString());
				}
				else if (underlyingmodel.Type == ConditionValueTypes.Literal && value.Value is DateTime date)
				{
					Values.Add(date.ToString("yyyy-MM-dd HH:mm:ss"));
				}
				else
				{
					Values.Add(value.Value.ToString());
				}
			}
		}

		#endregion

		#region "Methods"

		/// <summary>
		/// Writes the model into the condition: operator, connection, values and the selected table
		/// </summary>
		public void SetModelProperties(IFilterCondition underlyingmodel, IDataDictionary dataDictionary)
		{
			if (ID == Guid.Empty)
			{
				ID = underlyingmodel.ID;
			}

			if (underlyingmodel.Field == null && Field != Guid.Empty)
			{
				underlyingmodel.Field = dataDictionary.Fields[Field];
			}

			if (!string.IsNullOrEmpty(Operator))
			{
				underlyingmodel.Operator = (IOperator)CreateFilterObject(Operator);
			}

			underlyingmodel.Connection = string.IsNullOrEmpty(Connection) ? null : (IFilterConnection)CreateFilterObject(Connection);

			base.SetModelProperties(underlyingmodel);

			underlyingmodel.Description = Description;
			underlyingmodel.SelectedTable = SelectedTable == Guid.Empty ? null : dataDictionary.Tables[SelectedTable];

			underlyingmodel.Values.Clear();
			foreach (var value in Values ?? new List<string>())
			{
				underlyingmodel.Values.Add(value ?? string.Empty);
			}
		}

		/// <summary>
		/// Creates an operator or connection from its class name, as a stored report names it
		/// </summary>
		private static object CreateFilterObject(string className)
		{
			var assembly = Assembly.GetAssembly(typeof(IFilterCondition));
			var instance = assembly.CreateInstance(className.GetFullClassName(typeof(Filtering.FilterCondition)));
			if (instance == null)
			{
				throw new ArgumentException("Unknown filter operator or connection: " + className);
			}
			return instance;
		}

		#endregion

		#region "Properties"

		public Guid ID { get; set; }

		/// <summary>
		/// The ID of the data dictionary field to filter on
		/// </summary>
		public Guid Field { get; set; }

		public string FieldName { get; set; }

		public string FieldCaption { get; set; }

		public string FieldDataType { get; set; }

		/// <summary>
		/// The ID of the table the field was selected from
		/// </summary>
		public Guid SelectedTable { get; set; }

		/// <summary>
		/// The class name of the operator (OperatorEquals, OperatorBetween, ...)
		/// </summary>
		public string Operator { get; set; }

		/// <summary>
		/// The name of the operator with its NOT applied (equals, does not equal, ...)
		/// </summary>
		public string OperatorName { get; set; }

		public bool Not { get; set; }

		/// <summary>
		/// The class name of the connection to the previous condition (AndConnection, OrConnection), empty for the first
		/// </summary>
		public string Connection { get; set; }

		public int OpenParentheses { get; set; }

		public int CloseParentheses { get; set; }

		public ConditionValueTypes Type { get; set; }

		public List<string> Values { get; set; }

		/// <summary>
		/// The custom description of the condition, empty when the description is made from the condition
		/// </summary>
		public string Description { get; set; }

		public string EvaluatedDescription { get; set; }

		public bool AskAtRuntime { get; set; }

		public string CustomAskAtRuntimePrompt { get; set; }

		public bool DisplayCondition { get; set; }

		public bool Ignore { get; set; }

		public bool IgnoreTimeComponent { get; set; }

		public bool Visible { get; set; }

		public bool SaveOnRun { get; set; }

		public bool IgnoreByDefault { get; set; }

		#endregion
	}
}
