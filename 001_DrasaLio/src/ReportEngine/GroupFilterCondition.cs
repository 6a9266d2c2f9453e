/*
 * Holds a filter on an aggregated value: the grouped field, the aggregated field and its summary
 * function. Setting the aggregate field also sets the inherited Field to that field's underlying
 * field. Serialize and Deserialize round-trip these settings as child elements of a filter
 * element, with field IDs as GUID text.
 */
using DrasaLio.DataDictionary;
using DrasaLio.Filtering;
using System;
using System.Xml;

namespace DrasaLio.ReportEngine
{
	public class GroupFilterCondition : FilterCondition, IGroupFilterCondition
	{
		private IReportField _aggregateField;

		public IReportField GroupedField { get; set; }
		public SummaryTypes AggregateFunction { get; set; }
		public IReportField AggregateField
		{
			get
			{
				return _aggregateField;
			}
			set
			{
				_aggregateField = value;
				// A null value leaves the inherited Field unchanged.
				if (value != null)
				{
					this.Field = value.Field;
				}
			}
		}

		public GroupFilterCondition() : base(null, null)
		{
		}

		public GroupFilterCondition(IReportField field) : this(field, null)
		{
		}

		public GroupFilterCondition(IReportField field, IOperator oper) : base(null, oper)
		{
			this.AggregateField = field;
		}

		protected override string GetFieldCaption()
		{
			string caption = "";
			if (AggregateField != null && AggregateField.Field != null)
			{
				// With no aggregate field the caption is empty; otherwise it ends in a space.
				caption = $"{AggregateField.Field.DisplayCaption} ";
			}
			return caption;
		}

		public override void Serialize(XmlElement parent)
		{
			base.Serialize(parent);
			XmlDocument doc = parent.OwnerDocument;
			// Group elements go into the last filter child of parent, found after the base call.
			var filter = parent.SelectSingleNode("filter[last()]");

			XmlElement element = null;

			element = doc.CreateElement("groupedfield");
			// A null field still writes the element, with empty text.
			if (GroupedField != null)
			{
				element.InnerText = GroupedField.ID.ToString();
			}
			filter.AppendChild(element);

			element = doc.CreateElement("groupedfieldname");
			if (GroupedField != null)
			{
				element.InnerText = GroupedField.Field.Name;
			}
			filter.AppendChild(element);

			element = doc.CreateElement("aggregatefield");
			if (AggregateField != null)
			{
				element.InnerText = AggregateField.ID.ToString();
			}
			filter.AppendChild(element);

			element = doc.CreateElement("aggregatefieldname");
			if (AggregateField != null)
			{
				element.InnerText = AggregateField.Field.Name;
			}
			filter.AppendChild(element);

			element = doc.CreateElement("function");
			element.InnerText = AggregateFunction.ToString();
			filter.AppendChild(element);
		}

		public void Deserialize(XmlNode node, IFieldCollection fields, Report report)
		{
			base.Deserialize(node, fields);

			Guid groupedguid;
			Guid aggregateguid;

			// Empty text from a null field fails TryParse and reads back as null.
			this.GroupedField = Guid.TryParse(node.SelectSingleNode("groupedfield").InnerText, out groupedguid) ? report.GetField(groupedguid) : null;
			this.AggregateField = Guid.TryParse(node.SelectSingleNode("aggregatefield").InnerText, out aggregateguid) ? report.GetField(aggregateguid) : null;
			// Enum.Parse throws if the stored name is not a SummaryTypes member.
			this.AggregateFunction = (SummaryTypes)Enum.Parse(typeof(SummaryTypes), node.SelectSingleNode("function").InnerText);
		}
	}
}
