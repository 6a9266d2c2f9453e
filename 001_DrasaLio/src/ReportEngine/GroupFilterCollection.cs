using DrasaLio.Collections;
using DrasaLio.DataDictionary;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Filtering;
using DrasaLio.Localization;
using DrasaLio.Library;
using System;
using System.Linq;
using System.Text;
using System.Xml;

namespace DrasaLio.ReportEngine
{
	public class GroupFilterCollection : BaseObservableCollection<IGroupFilterCondition>, IGroupFilterCollection
	{
		private IFieldCollection _fields;
		private readonly ITableCollection _tables;
		private ILocalizer _localizer;
		private IContextFactory _contextFactory { get; set; }
		internal string nodeName = "groupfilters";

		public GroupFilterCollection()
		{
		}

		public GroupFilterCollection(IFieldCollection fields, ILocalizer localizer, IContextFactory contextFactory, ITableCollection tables)
		{
			_fields = fields;
			_localizer = localizer;
			_contextFactory = contextFactory;
			_tables = tables;
		}

		public string GetDescription()
		{
			var bld = new StringBuilder();
			int openparens = 0;
			int closeparens = 0;
			int count = 0;
			bool prevself = false;
			IFilterConnection connection = null;
			for (int i = 0; i < this.Count; i++)
			{
				var condition = this[i];
				if (!condition.Ignore && condition.DisplayCondition && condition.Visible)
				{
					count++;
					if (count > 1 && condition.Connection == null)
					{
						throw new InvalidOperationException("This isn't the first condition and Connection is blank.");
					}

					if (count > 1)
					{
						bld.Append(' ');
					}
					if (prevself)
					{
						connection = condition.Connection;
						condition.Connection = null;
					}

					bld.Append(condition.EvaluatedDescription);

					if (prevself)
					{
						condition.Connection = connection;
						prevself = false;
					}

					openparens += condition.OpenParentheses;
					closeparens += condition.CloseParentheses;
				}
				else if (count == 0)
				{
					prevself = true;
				}
			}

			if (openparens > closeparens)
			{
				bld.Append(")");
			}
			else if (openparens < closeparens)
			{
				bld.Insert(0, "(");
			}

			return bld.ToString();
		}

		public IGroupFilterCondition New(IReportField field)
		{
			var condition = new GroupFilterCondition(field);
			condition.SetReferences(_localizer, _fields, _contextFactory, _tables);
			this.Add(condition);
			return condition;
		}

		public IGroupFilterCondition New(Guid field, IReport report)
		{
			var condition = new GroupFilterCondition(report.GetField(field));
			condition.SetReferences(_localizer, _fields, _contextFactory, _tables);
			
			this.Add(condition);
			return condition;
		}

		protected override IGroupFilterCondition CreateItem()
		{
			return new GroupFilterCondition();
		}

		public void SetReferences(IFieldCollection fields, ILocalizer localizer, IContextFactory contextFactory)
		{
			_fields = fields;
			_localizer = localizer;
			_contextFactory = contextFactory;
		}

		protected override void SetItemProperties(IGroupFilterCondition item)
		{
			((GroupFilterCondition)item).SetReferences(_localizer, _fields, _contextFactory, _tables);
		}

		public void SaveCollection(XmlNode parent)
		{
			XmlElement node = parent.OwnerDocument.CreateElement(nodeName);
			parent.AppendChild(node);

			foreach (GroupFilterCondition filter in this.Cast<GroupFilterCondition>())
			{
				filter.Serialize(node);
			}
		}

		public void LoadCollection(XmlNode parent, Report report)
		{
			GroupFilterCondition item;
			foreach (XmlNode node in parent.SelectNodes(nodeName + "/filter"))
			{
				item = new GroupFilterCondition();
				SetItemProperties(item);
				item.Deserialize(node, _fields, report);
				Add(item);
			}
		}
	}
}
