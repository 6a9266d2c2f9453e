using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Microsoft.Extensions.Logging;
using DrasaLio.Storage;
using DrasaLio.Library;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Plugins;
using DrasaLio.Security;
using DrasaLio.ConfigurationManager;
using DrasaLio.Localization;

namespace DrasaLio.DataDictionary
{

    [Serializable]
    public class DataGroupCollection : MetaDataCollection<DataGroup>, IDataGroupCollection
    {

        private readonly IProjectSettings _projsettings;

        private readonly ISecurity _security;


        public DataGroupCollection(IProvider provider, ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, IPluginRepository plugins, ILogger logger, ISecurity security, IProjectSettings projsettings) : base(provider, localizer, evaluatorFactory, plugins, logger)
        {

            _createTable = "create table Datagroups (ID char(36) not null primary key, Name varchar(128), DefaultTable char(36), DefaultAppView char(36), UserDefined text, Version varchar(20), Updated datetime)";
            _updateTable = "update Datagroups set Name=@Name, DefaultTable=@DefaultTable, DefaultAppView=@DefaultAppView, UserDefined=@UserDefined, Version=@Version, Updated=@Updated where ID=@ID";
            _tableName = "Datagroups";
            _security = security;
            _projsettings = projsettings;

        }

        protected override DataGroup CreateItem()
        {
            return new DataGroup();
        }

        protected override void SetItemProperties(DataGroup item)
        {
            item.SetReferences(_localizer, _evaluatorFactory, _security);
        }

        public new IEnumerable<DataGroup> Where(Func<DataGroup, bool> predicate)
        {
            var items = ((IEnumerable<DataGroup>)this).Where(predicate).ToList();
            IList<DataGroup> lstItems = new List<DataGroup>();
            foreach (DataGroup item in items)
            {
                if (CanUserAccess(item) == true)
                {
                    lstItems.Add(item);
                }
            }
            return lstItems;
        }

        private bool CanUserAccess(DataGroup item)
        {
            bool retval;
            if (item == null || loading == true || _security == null || _security.CurrentUser == null)
            {
                return true;
            }
            else
            {
                bool haspermissionsforresource = _security.GetPermissionsForResource(item.ID.ToString()).Count > 0;
                retval = _security.GetCurrentUserAccessToResource(item.ID.ToString(), item.Name, AccessRights.None) == AccessRights.Full || haspermissionsforresource == false;
            }

            return retval;
        }

        public new IEnumerator<DataGroup> GetEnumerator()
        {
            return new DataGroupEnumerator(this);
        }

        public new DataGroup this[string name]
        {
            get
            {
                var item = base[name];

                if (CanUserAccess(item) == false)
                {
                    item = null;
                }

                return item;
            }
        }

        public new DataGroup this[int index]
        {
            get
            {
                var item = base[index];

                if (CanUserAccess(item) == false)
                {
                    item = null;
                }

                return item;
            }
        }

        public new DataGroup this[Guid ID]
        {
            get
            {
                var item = base[ID];

                if (CanUserAccess(item) == false)
                {
                    item = null;
                }

                return item;
            }
        }

        public override void LoadCollection(IDbConnection conn, bool checkForDuplicates)
        {
            base.LoadCollection(conn, checkForDuplicates);
            if (_projsettings != null && _projsettings.DisplayAllDataGroup == true && Count == 0)
            {
                _projsettings.DisplayAllDataGroup = false;
            }
        }

        protected override void Deserialize(IDataReader reader, DataGroup item)
        {
            parsing = "ID";
            item.ID = Guid.Parse(reader.GetString(0));
            parsing = "Name";
            item.Name = reader.GetString(1);
            parsing = "DefaultTable";
            string sdefaulttable = reader.GetString(2);
            if (String.IsNullOrWhiteSpace(sdefaulttable) == false)
            {
                item.DefaultTable = Guid.Parse(sdefaulttable);
            }
            parsing = "DefaultAppView";
            string sdefaultappview = reader.GetString(3);
            if (String.IsNullOrWhiteSpace(sdefaultappview) == false)
            {
                item.DefaultAppView = Guid.Parse(sdefaultappview);
            }
            parsing = "UserDefined";
            item.UserDefined = reader.GetString(4);
            parsing = "Version";
            item.Version = reader.GetString(5);
            parsing = "Updated";
            item.Updated = DateTime.Parse(reader.GetValue(6).ToString());
        }

        protected override void Serialize(IDbCommand command, DataGroup item)
        {
            DataFunctions.AddParameterWithValue(command, "Name", item.Name);
            if (item.DefaultTable != default(Guid) && item.DefaultTable != Guid.Empty)
            {
                DataFunctions.AddParameterWithValue(command, "DefaultTable", item.DefaultTable.ToString());
            }
            else
            {
                DataFunctions.AddParameterWithValue(command, "DefaultTable", "");
            }
            if (item.DefaultAppView != default(Guid) && item.DefaultAppView != Guid.Empty)
            {
                DataFunctions.AddParameterWithValue(command, "DefaultAppView", item.DefaultAppView.ToString());
            }
            else
            {
                DataFunctions.AddParameterWithValue(command, "DefaultAppView", "");
            }
            base.Serialize(command, item);
        }

        private class DataGroupEnumerator : IEnumerator<DataGroup>
        {
            private DataGroupCollection _collection;

            private int _index;

            public DataGroupEnumerator(DataGroupCollection fields)
            {
                _collection = fields;
                _index = -1;
            }

            public void Reset()
            {
                _index = -1;
            }

            DataGroup IEnumerator<DataGroup>.Current
            {
                get { return _collection[_index]; }
            }

            public bool MoveNext()
            {
                _index++;

                if (_index < _collection.Count)
                {
                    var item = _collection[_index];

                    while (item == null && _index < _collection.Count)
                    {
                        _index++;

                        if (_index < _collection.Count)
                        {
                            item = _collection[_index];
                        }
                    }
                }

                if (_index >= _collection.Count)
                {
                    return false;
                }

                return true;
            }

            public void Dispose()
            {
                _collection = null;
            }

            void IDisposable.Dispose()
            {
                Dispose();
            }

            Object IEnumerator.Current
            {
                get { return _collection[_index]; }
            }

            bool IEnumerator.MoveNext()
            {
                return MoveNext();
            }
        }
    }
}
