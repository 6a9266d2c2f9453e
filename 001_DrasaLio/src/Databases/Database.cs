using DrasaLio.Collections;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Library;
using DrasaLio.Localization;
using System.ComponentModel.DataAnnotations.Schema;

namespace DrasaLio.DataDictionary
{
    public class Database : MetaDataObject, IDatabase
    {
        private IDatabaseCollection? _databases;
        private string _beginDelimiter = "[";
        private string _endDelimiter = "]";
        private string _connectionString = "";
        private ConnectionTypes _connectionType;
        private Database? _databaseSharingConnection;
        public string databaseID = "";
        private int _order;

        public string BeginDelimiter
        {
            get
            {
                return _beginDelimiter;
            }
            set
            {
                if (_beginDelimiter != value)
                {
                    _beginDelimiter = value;
                    OnPropertyChanged();
                }
            }
        }

        public string EndDelimiter
        {
            get
            {
                return _endDelimiter;
            }
            set
            {
                if (_endDelimiter != value)
                {
                    _endDelimiter = value;
                    OnPropertyChanged();
                }
            }
        }

        [NotMapped]
        public string Delimiters
        {
            get { return _beginDelimiter + _endDelimiter; }
            set
            {
                char[] chars = value.ToCharArray();
                this._beginDelimiter = chars[0].ToString();
                this._endDelimiter = chars[1].ToString();
            }
        }

        public ConnectionTypes ConnectionType
        {
            get
            {
                return _connectionType;
            }
            set
            {
                if (_connectionType != value)
                {
                    _connectionType = value;
                    OnPropertyChanged();
                }
            }
        }

        public string ConnectionString
        {
            get
            {
                return _connectionString;
            }
            set
            {
                if (_connectionString != value)
                {
                    _connectionString = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool Active { get; set; } = true;

        [DontAutomaticallyTest]
        public Database? DatabaseSharingConnection
        {
            get
            {
                _databaseSharingConnection ??= string.IsNullOrWhiteSpace(databaseID) ? null : _databases?[Guid.Parse(databaseID)];
                return _databaseSharingConnection;
            }
            set
            {
                if (_databaseSharingConnection != value)
                {
                    _databaseSharingConnection = value;
                    databaseID = _databaseSharingConnection == null ? "" : _databaseSharingConnection.ID.ToString();
                    OnPropertyChanged();
                }
            }
        }

        public int Order
        {
            get => _order;
            set
            {
                if (_order != value)
                {
                    _order = value;
                    OnPropertyChanged();
                }
            }
        }

        public Database()
        {
        }

        public Database(string name)
        {
            this.Name = name;
        }

        public void SetReferences(ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, IDatabaseCollection databases)
        {
            base.SetReferences(localizer, evaluatorFactory);
            _databases = databases;
        }
    }
}
