using DrasaLio.Collections;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Localization;
using DrasaLio.Library;
using DrasaLio.Plugins;
using DrasaLio.Storage;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DrasaLio.DataDictionary
{
    public class ApplicationViewCollection : MetaDataCollection<IApplicationView>, IApplicationViewCollection
    {
        private readonly IFieldCollection _fields;
        private readonly IDataGroupCollection _dataGroups;
        private readonly IApplicationViewFieldCollection _appViewFields;
        private readonly IProvider _provider;

        public ApplicationViewCollection(IProvider provider, ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, IPluginRepository plugins, ILogger logger, IFieldCollection fields, IDataGroupCollection dataGroups, IApplicationViewFieldCollection appViewFields) : base(provider, localizer, evaluatorFactory, plugins, logger)
        {
            _fields = fields;
            _dataGroups = dataGroups;
            _appViewFields = appViewFields;
            _provider = provider;
            _createTable = "create table AppViews (ID char(36) not null primary key, Parent char(36), OrderNum int, Caption varchar(60), DataGroups text, Fields text, MainList bit, UserDefined text, Version varchar(20), Updated datetime)";
            _updateTable = "update AppViews set Parent=@Parent, OrderNum=@Order, Caption=@Caption, DataGroups=@DataGroups, Fields=@Fields, MainList=@MainList, UserDefined=@UserDefined, Version=@Version, Updated=@Updated where ID=@ID";
            _tableName = "AppViews";
        }

        protected override IApplicationView CreateItem()
        {
            return new ApplicationView();
        }

        protected override void SetItemProperties(IApplicationView item)
        {
            ((ApplicationView)item).SetReferences(_provider, _localizer, _evaluatorFactory, _plugins, this, _fields, _appViewFields, _logger);
        }

        protected override void Deserialize(IDataReader reader, IApplicationView item) 
        {
            ApplicationView appView = (ApplicationView)item;
            parsing = "ID";
            item.ID = Guid.Parse(reader.GetString(0));
            parsing = "ParentID";
            appView.parentID = reader.GetString(1);
            parsing = "Order";
            item.Order = reader.GetInt32(2);
            parsing = "Caption";
            item.Caption = reader.GetString(3);
            parsing = "DataGroups";
            string dataGroups = reader.GetString(4); 
            DeserializeDataGroups(appView, dataGroups);
            parsing = "Fields";
            string fields = reader.GetString(5);
            DeserializeFields(appView, fields);
            parsing = "MainList";
            item.MainList = reader.GetBoolean(6);
            parsing = "UserDefined";
            item.UserDefined = reader.GetString(7);
            parsing = "Version";
            item.Version = reader.GetString(8);
            parsing = "Updated";
            appView.Updated = DateTime.Parse(reader.GetValue(9).ToString());
        }

        protected override void Serialize(IDbCommand command, IApplicationView item)
        {
            ApplicationView appView = (ApplicationView)item;
            DataFunctions.AddParameterWithValue(command, "Parent", appView.parentID);
            DataFunctions.AddParameterWithValue(command, "Order", item.Order);
            DataFunctions.AddParameterWithValue(command, "Caption", item.Caption);

            string dataGroups = "";
            foreach (IDataGroup dataGroup in item.DataGroups)
            {
                dataGroups += dataGroup.ID.ToString() + "\n";
            }
            DataFunctions.AddParameterWithValue(command, "DataGroups", dataGroups);

            string fields = "";
            if (item.Loading)
            {
                foreach (string fieldID in appView.fieldIDs)
                {
                    fields += fieldID + "\n";
                }
            }
            else
            {
                foreach (IApplicationViewField field in item.Fields)
                {
                    fields += field.ID.ToString() + "\n";
                }
            }
            DataFunctions.AddParameterWithValue(command, "Fields", fields);
            DataFunctions.AddParameterWithValue(command, "MainList", item.MainList);
            base.Serialize(command, item);
        }

        public List<IApplicationView> GetApplicationViewsInDataGroup(IDataGroup? dataGroup, IApplicationView? parentAppView)
        {
            return this.Where(v => 
            (
              dataGroup == null || v.DataGroups.Contains(dataGroup)
            )
            &&
            (
              v.Parent == parentAppView
            ))
            .ToList();
        }

        public IApplicationView[] GetItems(string dataGroupID, string parentAppViewID)
        {
            IDataGroup? dataGroup = string.IsNullOrWhiteSpace(dataGroupID) ? null : _dataGroups[Guid.Parse(dataGroupID)];
            IApplicationView? parentAppView = string.IsNullOrWhiteSpace(parentAppViewID) ? null : this[Guid.Parse(parentAppViewID)];
            return [.. GetApplicationViewsInDataGroup(dataGroup, parentAppView)];
        }

        private void DeserializeDataGroups(ApplicationView item, string dataGroups) {
            item.DataGroups.Clear();
            if (!string.IsNullOrWhiteSpace(dataGroups))
            {
                foreach (string dataGroupID in dataGroups.Split(["\n", "\r\n"], StringSplitOptions.RemoveEmptyEntries))
                {
                    IDataGroup? dataGroup = _dataGroups[Guid.Parse(dataGroupID)];
                    if (dataGroup != null)
                    {
                        item.DataGroups.Add(dataGroup);
                    }
                }
            }
        }

        private static void DeserializeFields(ApplicationView item, string? fields)
        {
            item.fieldIDs.Clear();
            item.Fields.Clear();
            if (!string.IsNullOrWhiteSpace(fields))
            {
                foreach (string fieldID in fields.Split(["\n", "\r\n"], StringSplitOptions.RemoveEmptyEntries))
                {
                    item.fieldIDs.Add(fieldID);
                }
            }
        }
    }
}
