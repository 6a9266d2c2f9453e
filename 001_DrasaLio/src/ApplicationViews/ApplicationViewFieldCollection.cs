using DrasaLio.Collections;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Library;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.Storage;
using Microsoft.Extensions.Logging;
using System.Data;

namespace DrasaLio.DataDictionary
{
    public class ApplicationViewFieldCollection : MetaDataCollection<IApplicationViewField>, IApplicationViewFieldCollection
    {
        private readonly IFieldCollection _fields;

        public ApplicationViewFieldCollection(IProvider provider, ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, IPluginRepository plugins, ILogger logger, IFieldCollection fields) : base(provider, localizer, evaluatorFactory, plugins, logger)
        {
            _fields = fields;
            _createTable = "create table AppViewFields (ID char(36) not null primary key, FieldID char(36), OrderNum int, Caption varchar(60), Heading varchar(60), UserDefined text, Version varchar(20), Updated datetime)";
            _updateTable = "update AppViewFields set FieldID=@Field, OrderNum=@Order, Caption=@Caption, Heading=@Heading, UserDefined=@UserDefined, Version=@Version, Updated=@Updated where ID=@ID";
            _tableName = "AppViewFields";
        }

        protected override IApplicationViewField CreateItem()
        {
            return new ApplicationViewField();
        }

        protected override void SetItemProperties(IApplicationViewField item)
        {
            ((ApplicationViewField)item).SetReferences(_localizer, _evaluatorFactory, _fields);
        }

        public IApplicationViewField New(Field field)
        {
            IApplicationViewField appViewField = base.New();
            appViewField.Field = field;
            return appViewField;
        }

        protected override void Deserialize(IDataReader reader, IApplicationViewField item) 
        {
            ApplicationViewField appViewField = (ApplicationViewField)item;
            parsing = "ID";
            item.ID = Guid.Parse(reader.GetString(0));
            parsing = "Field";
            appViewField.fieldID = reader.GetString(1);
            parsing = "Order";
            item.Order = reader.GetInt32(2);
            parsing = "Caption";
            item.Caption = reader.GetString(3);
            parsing = "Heading";
            item.Heading = reader.GetString(4);
            parsing = "UserDefined";
            item.UserDefined = reader.GetString(5);
            parsing = "Version";
            item.Version = reader.GetString(6);
            parsing = "Updated";
            appViewField.Updated = DateTime.Parse(reader.GetValue(7).ToString());
        }

        protected override void Serialize(IDbCommand command, IApplicationViewField item) 
        {
            DataFunctions.AddParameterWithValue(command, "Field", ((ApplicationViewField)item).fieldID);
            DataFunctions.AddParameterWithValue(command, "Order", item.Order);
            DataFunctions.AddParameterWithValue(command, "Caption", item.Caption);
            DataFunctions.AddParameterWithValue(command, "Heading", item.Heading);
            base.Serialize(command, item);
        }
    }
}
