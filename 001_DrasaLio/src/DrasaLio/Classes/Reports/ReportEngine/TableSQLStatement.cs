using System;
using System.Linq;
using DrasaLio.DataDictionary;

namespace DrasaLio.ReportEngine
{
    public class TableSQLStatement : ITableSQLStatement
    {
        #region Member Variables

        /// <summary>
        /// private table reference
        /// </summary>
        private DrasaLio.DataDictionary.Table _table = null;

        /// <summary>
        /// ID of the table which is associated with the current the statement
        /// </summary>
        internal string _tableID = null;


        /// <summary>
        /// Table collection which is associated with the current the statement
        /// </summary>
        internal ITableCollection _tables = null;

        #endregion

        #region Properties

        /// <summary>
        /// Database SQL statement
        /// </summary>
        public string SQLStatement { get; set; }

        /// <summary>
        /// Table associated with the current statement
        /// </summary>
        public Table Table
        {
            get
            {
                if (_table != null)
                    return _table;
                else
                {
                    if (_tables != null && !string.IsNullOrWhiteSpace(_tableID))
                    {
                        _table = _tables.FirstOrDefault(x => x.ID == Guid.Parse(_tableID));
                        return _table;
                    }
                    else return null;
                }
            }
            set
            {
                if (value != null)
                {
                    _table = value;
                    _tableID = value.ID.ToString();
                }

            }
        }

        /// <summary>
        /// Gets the associated parameters
        /// </summary>
      public IParameterCollection Parameters { get; set; }
        #endregion
            #region Constructors and Destructors

        public TableSQLStatement()
        {
            // initializes parameter collection
            this.Parameters = new ParameterCollection();
        }

        public TableSQLStatement(DrasaLio.DataDictionary.ITableCollection tables)
        {
            _tables = tables;
            // initializes parameter collection
            this.Parameters = new ParameterCollection();
        }
        #endregion
    }
}
