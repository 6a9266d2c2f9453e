using DrasaLio.Localization;
using DrasaLio.Storage;
using DrasaLio.ExpressionEvaluator;
using System;
using System.Data;
using System.Text;
using System.Xml;
using DrasaLio.Collections;
using DrasaLio.Library;

namespace DrasaLio.DataDictionary
{
    public class StoredProcedureCollection : MetaDataCollection<StoredProcedure>, IStoredProcedureCollection
    {
        public StoredProcedureCollection(IProvider provider, ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, Plugins.IPluginRepository plugins, Microsoft.Extensions.Logging.ILogger logger) : base(provider, localizer, evaluatorFactory, plugins, logger)
        {
            _createTable = "create table StoredProcedures (ID char(36) not null primary key, Name varchar(128), Parameters text, UserDefined text, Version varchar(20), Updated datetime)";
            _updateTable = "update StoredProcedures set Name=@Name, Parameters=@Parameters, UserDefined=@UserDefined, Version=@Version, Updated=@Updated where ID=@ID";
            _tableName = "StoredProcedures";
        }

        protected override StoredProcedure CreateItem()
        {
            return new StoredProcedure();
        }

        protected override void Deserialize(IDataReader reader, StoredProcedure item)
        {
            parsing = "ID";
            item.ID = Guid.Parse(reader.GetString(0));

            parsing = "Name";
            item.Name = reader.GetString(1);

            parsing = "Parameters";
            string xml = reader.GetString(2);
            XmlDocument doc = new();
            doc.LoadXml(xml);
            XmlNodeList nodes = doc.SelectNodes("/parameters/parameter");
            item.Parameters.Clear();
            foreach (XmlNode node in nodes)
            {
                string name = node.Attributes["name"].Value;
                Type type = Type.GetType(node.Attributes["type"].Value);
                string caption = node.Attributes["caption"].Value;
                ParameterDirection direction = ParameterDirection.Input;
                if (node.Attributes["direction"] != null)
                {
                    direction = (ParameterDirection)Enum.Parse(typeof(ParameterDirection), node.Attributes["direction"].Value);
                }
                item.AddParameter(name, type, caption, direction);
            }

            parsing = "UserDefined";
            item.UserDefined = reader.GetString(3);

            parsing = "Version";
            item.Version = reader.GetString(4);

            parsing = "Updated";
            item.Updated = DateTime.Parse(reader.GetValue(5).ToString());

        }

        protected override void Serialize(IDbCommand command, StoredProcedure item)
        {
            DataFunctions.AddParameterWithValue(command, "Name", item.Name);
            StringBuilder parameters = new StringBuilder("<parameters>");
            foreach (Parameter p in item.Parameters)
            {
                parameters.AppendFormat("<parameter name=\"{0}\" type=\"{1}\" caption=\"{2}\" direction=\"{3}\" />", System.Security.SecurityElement.Escape(p.Name), p.Type.ToString(), System.Security.SecurityElement.Escape(p.Caption), p.Direction);
            }
            parameters.Append("</parameters>");
            DataFunctions.AddParameterWithValue(command, "Parameters", parameters.ToString());
            base.Serialize(command, item);
        }
    }
}
