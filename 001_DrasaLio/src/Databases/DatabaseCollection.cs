using DrasaLio.Collections;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Library;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.Security;
using DrasaLio.Storage;
using Microsoft.Extensions.Logging;
using System.Data;

namespace DrasaLio.DataDictionary
{
    [Serializable]
    public class DatabaseCollection : MetaDataCollection<Database>, IDatabaseCollection
    {

        public DatabaseCollection(IProvider provider, ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, IPluginRepository plugins, ILogger logger) : base(provider, localizer, evaluatorFactory, plugins, logger)
        {
            _createTable = "create table Databases (ID char(36) not null primary key, Name varchar(128), Active bit, Delimiters char(2), ConnType int, ConnString text, ShareWith char(36), OrderNum int, UserDefined text, Version varchar(20), Updated datetime)";
            _updateTable = "update Databases set Name=@Name, Active=@Active, Delimiters=@Delimiters, ConnType=@ConnType, ConnString=@ConnString, ShareWith=@ShareWith, OrderNum=@Order, UserDefined=@UserDefined, Version=@Version, Updated=@Updated where ID=@ID";
            _tableName = "Databases";
        }

        protected override Database CreateItem()
        {
            return new Database();
        }

        protected override void SetItemProperties(Database item)
        {
            item.SetReferences(_localizer, _evaluatorFactory, this);
        }
        protected override void Deserialize(IDataReader reader, Database item) 
        {
            Database database = item;
            parsing = "ID";
            item.ID = Guid.Parse(reader.GetString(0));
            parsing = "Name";
            item.Name = reader.GetString(1);
            parsing = "Active";
            item.Active = reader.GetBoolean(2);
            parsing = "Delimiters";
            string delimiters = reader.GetString(3);
            if (delimiters.Length >= 2)
            {
                item.BeginDelimiter = delimiters[0].ToString();
                item.EndDelimiter = delimiters[1].ToString();
            }
            parsing = "ConnectionType";
            item.ConnectionType = (ConnectionTypes)reader.GetInt32(4);
            parsing = "ConnectionString";
            string connString = reader.GetString(5);
            if (!string.IsNullOrWhiteSpace(connString))
            {
                item.ConnectionString = StringFunctions.DecryptString(connString, item.ID.ToString());
            }
            else
            {
                item.ConnectionString = "";
            }
            parsing = "DatabaseSharingConnection";
            database.databaseID = reader.GetString(6);
            parsing = "Order";
            item.Order = reader.GetInt32(7);
            parsing = "UserDefined";
            item.UserDefined = reader.GetString(8);
            parsing =  "Version";
            item.Version = reader.GetString(9);
            parsing = "Updated";
            database.Updated = DateTime.Parse(reader.GetValue(10).ToString());
        }

        protected override void Serialize(IDbCommand command, Database item) 
        {
            DataFunctions.AddParameterWithValue(command, "Name", item.Name);
            DataFunctions.AddParameterWithValue(command, "Active", item.Active);
            DataFunctions.AddParameterWithValue(command, "Delimiters", item.BeginDelimiter + item.EndDelimiter);
            DataFunctions.AddParameterWithValue(command, "ConnType", item.ConnectionType);
            if (string.IsNullOrWhiteSpace(item.ConnectionString))
            {
                DataFunctions.AddParameterWithValue(command, "ConnString", "");
            }
            else
            {
                DataFunctions.AddParameterWithValue(command, "ConnString", StringFunctions.EncryptString(item.ConnectionString, item.ID.ToString()));
            }
            DataFunctions.AddParameterWithValue(command, "ShareWith", item.databaseID);
            DataFunctions.AddParameterWithValue(command, "Order", item.Order);
            base.Serialize(command, item);
        }
    }
}
