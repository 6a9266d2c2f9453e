/*
 * Looks up a value in a configured table by matching its look-in fields against values taken from
 * the current row. It returns that table's return field, converted to the field's effective data
 * type. Setting Field parses the plugin XML. Values come from two paths. With caching on, or when
 * no aggregate field is set, GetData loads the table once and builds a dictionary keyed by the
 * concatenated look-in values. Otherwise each Convert runs an aggregate SQL query for the current
 * row. _values[i] always pairs with look-in field i.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Xml;
using DrasaLio.Collections;
using DrasaLio.DataDictionary;
using DrasaLio.DataEngine;
using DrasaLio.Plugins;
using DrasaLio.Security;
using DrasaLio.SQLServices;

namespace DrasaLio.ValueConverters
{
    [ValueConverterPlugin("{B375EADB-3BE1-4AD2-9884-A0B4658AE743}", "LookupFieldConverter", PluginSource.BuiltIn, typeof(string), typeof(string), Version="5.0.0.0")]
    public class LookupFieldConverter : ValueConverterBase
    {
        /// <summary>
        /// Holds data dictionary field IDs. Only names that resolve as "table.field" are added, so
        /// this can hold fewer entries than _lookinFieldNames.
        /// </summary>
        private readonly List<string> _lookinFields = new List<string>();
        private readonly List<string> _lookinFieldNames = new List<string>();
        /// <summary>
        /// Each entry is a field name, a column name of the converted row, or a literal wrapped in
        /// double quotes.
        /// </summary>
        private readonly List<string> _values = new List<string>(); 
        private string _table;
        private string _returnField;
        private string _returnFieldName;
        private string _aggregate;
        private string _aggregateField;
        /// <summary>
        /// Caching only changes behaviour when an aggregate field is configured; without one,
        /// Convert always uses the cache.
        /// </summary>
        private bool _useCache = true;
        //don't use= but use like %X%
        private bool _useEquals = true;
        /// <summary>
        /// Maps the concatenated look-in values of a lookup row to its return value as text.
        /// </summary>
        private Dictionary<string, string> _cachedValues;
        private Type _outputDataType;

        public DataTable LookupData { get; set; }

        public override Field Field
        {
            get
            {
                return _field;
            }
            set
            {
                if (_field != value)
                {
                    base.Field = value;
                    Reset();
                    // The result of every conversion is changed to this type before it is
                    // returned.
                    _outputDataType = value.EffectiveDataType;
                    var tableNode = _doc.SelectSingleNode("pluginData/table");
                    _table = tableNode.InnerText;
                    foreach (XmlNode lookInFieldNode in _doc.SelectNodes("pluginData/lookinFields/lookinField"))
                    {
                        _lookinFieldNames.Add(lookInFieldNode.InnerText);
                        // Look-in names are resolved against the configured table, not the
                        // converter's own table.
                        var field = Application.DataDictionary.Fields[_table + "." + lookInFieldNode.InnerText];
                        if (field != null)
                        {
                            _lookinFields.Add(field.ID.ToString());
                        }
                    }
                    foreach (XmlNode valueNode in _doc.SelectNodes("pluginData/values/value"))
                    {
                        _values.Add(valueNode.InnerText);
                    }
                    var returnFieldNode = _doc.SelectSingleNode("pluginData/returnField");
                    _returnFieldName = returnFieldNode.InnerText;
                    var fld = Application.DataDictionary.Fields[_table + "." + _returnFieldName];
                    // The field ID is stored only when the return field name resolves in the data
                    // dictionary.
                    if (fld != null)
                        _returnField = fld.ID.ToString();
                    returnFieldNode = _doc.SelectSingleNode("pluginData/aggregateField");
                    if (returnFieldNode != null)
                    {
                        _aggregateField = returnFieldNode.InnerText;
                    }
                    returnFieldNode = _doc.SelectSingleNode("pluginData/aggregate");
                    if(returnFieldNode != null)
                    {
                        _aggregate = returnFieldNode.InnerText;
                    }
                    returnFieldNode = _doc.SelectSingleNode("pluginData/useCache");
                    if (returnFieldNode != null)
                    {
                        // Convert.ToBoolean accepts "true" or "false" in any case; any other text
                        // throws FormatException.
                        _useCache = System.Convert.ToBoolean(returnFieldNode.InnerText);
                    }
                    returnFieldNode = _doc.SelectSingleNode("pluginData/useEquals");
                    if (returnFieldNode != null)
                    {
                        _useEquals = System.Convert.ToBoolean(returnFieldNode.InnerText);
                    }
                }
            }
        }

        public override bool IsListType()
        {
            return true;
        }

        protected virtual void GetData()
        {
            if (LookupData == null)
            {
                if (!string.IsNullOrWhiteSpace(_aggregateField))
                {
                    // Worked example with table T, look-in fields A and B, return R, aggregate max
                    // and aggregate field D. The strings become "A,B", "T.A,T.B" and
                    // "T.A=aggtable.A and T.B=aggtable.B and ".
                    var lookInFields = string.Join(",", _lookinFieldNames);
                    var joinFields = "";
                    var joinSelect = "";
                    foreach (var lookInField in _lookinFieldNames)
                    {
                        joinFields += _table + "." + lookInField + ",";
                        joinSelect += _table + "." + lookInField + "=aggtable." + lookInField + " and ";
                    }
                    joinFields = joinFields.Substring(0, joinFields.Length - 1);
                    // The trailing " and " of joinSelect joins onto "T.D=aggtable.D". This keeps
                    // only rows whose D equals its group's max(D), with columns A, B and R.
                    var sqlStatement = string.Format("select {1},{2} from {0} join (select {5},{3}({4}) as {4} from {0} group by {5}) as aggtable on {6}{0}.{4}=aggtable.{4}", _table, joinFields, _returnFieldName, _aggregate, _aggregateField, lookInFields, joinSelect);
                    LookupData = DataEngine.RetrieveDataForSQLStatement(sqlStatement, new string[] { }, DatasourceName);
                }
                else
                {
                    // Look-in IDs come first and the return field last, so the return value sits
                    // at ordinal _lookinFields.Count.
                    var fields = new List<string>(_lookinFields)
                    {
                        _returnField
                    };
                    LookupData = DataEngine.RetrieveDataForFields(fields, DatasourceName);
                }
            }
            if (_cachedValues == null)
            {
                _cachedValues = new Dictionary<string, string>();
                if (LookupData != null)
                {
                    // The return value is in the column right after the look-in columns.
                    var returnFieldOrdinal = _lookinFields.Count;
                    foreach (DataRow lookupRow in LookupData.Rows)
                    {
                        var keyValue = "";
                        var useRow = true;
                        for (var i = 0; i < returnFieldOrdinal; i++)
                        {
                            var rowVal = lookupRow[i].ToString();
                            var searchVal = _values[i];
                            // A row is dropped only when a quoted literal differs from column i.
                            // Field references and plain column names never filter here; they just
                            // add to the key. With values ["\"EN\"", "Code"], row ("EN","42",...)
                            // gets key "EN42", while ("FR",...) is skipped.
                            if (GetFieldForValue(searchVal) != null || searchVal[0] != '"' || searchVal.Substring(1, searchVal.Length - 2) == rowVal)
                            {
                                // Values are joined with no separator, the same way
                                // GetValueFromCache builds its lookup key, so both sides match.
                                keyValue += rowVal;
                            }
                            else
                            {
                                useRow = false;
                                break;
                            }
                        }
                        if (useRow)
                        {
                            try
                            {
                                // On a duplicate key, the first row's return value stays.
                                _cachedValues.Add(keyValue, lookupRow[returnFieldOrdinal].ToString());
                            }
                            catch (ArgumentException)
                            {
                                //Thrown when key is already there.  We're not changing it if so.  Not our responsibility to resolve the problem.
                            }
                        }
                    }
                }
            }
        }

        public override object Convert(object value, DataRow row)
        {
            object returnValue;
            if (_useCache || string.IsNullOrWhiteSpace(_aggregateField))
            {
                returnValue = GetValueFromCache(row);
            }
            else
            {
                returnValue = GetValueFromDatabase(row);
            }
            // A value that cannot be changed becomes null. For example, "42" to Int32 gives 42,
            // but "abc" gives null.
            if (returnValue != null && returnValue.GetType() != _outputDataType)
            {
                try
                {
                    returnValue = System.Convert.ChangeType(returnValue, _outputDataType);
                }
                catch (Exception)
                {
                    returnValue = null;
                }
            }
            return returnValue;
        }

        private object GetValueFromCache(DataRow row)
        {
            GetData();
            var keyValue = "";
            for (var i = 0; i < _lookinFields.Count; i++)
            {
                keyValue += GetValueToLookup(row, i);
            }
            object returnValue;
            try
            {
                // A key that is not in the cache gives null, not the input value.
                returnValue = _cachedValues[keyValue];
            }
            catch (KeyNotFoundException)
            {
                returnValue = null;
            }
            return returnValue;
        }

        /// <summary>
        /// Resolves value i in this order. A field of this converter or of AliasList reads the row
        /// column that AliasList gives for it. A quoted literal drops its first and last
        /// characters, so "\"EN\"" gives EN. Anything else is read as a column name of the row.
        /// </summary>
        private string GetValueToLookup(DataRow row, int i)
        {
            string valueToLookup;
            var valueFrom = _values[i];
            var outField = GetFieldForValue(valueFrom);
            if (outField != null)
            {
                valueToLookup = row[AliasList[outField]].ToString();
            }
            else if (valueFrom[0] == '"')
            {
                valueToLookup = valueFrom.Substring(1, valueFrom.Length - 2);
            }
            else
            {
                valueToLookup = row[valueFrom].ToString();
            }
            return valueToLookup;
        }

        private object GetValueFromDatabase(DataRow row)
        {
            List<string> values = new List<string>();

            for (var i = 0; i < _lookinFieldNames.Count; i++)
            {
                var valueFrom = _values[i];
                
                var outField = GetFieldForValue(valueFrom);
                var valueToLookup = GetValueToLookup(row, i);
                if (outField == null)
                {
                    // Non-field values are quoted and their single quotes doubled. With _useEquals
                    // false, O'Neil becomes '%O''Neil%'.
                    valueToLookup = "'" + (_useEquals ? "" : "%") + valueToLookup.Replace("'", "''") + (_useEquals ? "" : "%") + "'";
                }
                else if (outField.DataType == typeof(string))
                {
                    // String fields are quoted. Values of other field types are passed unquoted.
                    valueToLookup = "'" + valueToLookup.Replace("'", "''") + "'";
                }
                values.Add(valueToLookup);
            }

            var statement = SQLStatementBuilder.CreateAggregateLookupSQLStatement(Application.DataDictionary,
                _returnFieldName,
                _table,
                _aggregate,
                _aggregateField,
                _lookinFieldNames,
                values);
            statement.OutputOptions.UseDatabasePrefix = true;
            // The query runs against the database recorded for the lookup table in the data
            // dictionary.
            var database = Application.DataDictionary.Tables[_table].Database;

            var data = DataEngine.RetrieveDataForSQLStatement(statement, new string[] {}, DatasourceName, database);
            object returnValue = null;
            if (data != null && data.Rows.Count > 0)
            {
                // The result is the first column of the first row; an empty result gives null.
                returnValue = data.Rows[0][0];
            }
            return returnValue;
        }

        private Field GetFieldForValue(string value)
        {
            Field outField = null;
            // The field name is split on '.', so it must have the form "Table.Column". Its column
            // part is compared with the value.
            if (Field.Name.Split('.')[1] == value)
            {
                outField = Field;
            }
            else
            {
                var fieldName = Field.Table.Name + "." + value;
                // SingleOrDefault gives null when no alias key has this name, and throws when more
                // than one does.
                outField = (from x in AliasList.Keys where x.Name == fieldName select x).SingleOrDefault();
            }
            return outField;
        }

        public override object ConvertBack(object value)
        {
            GetData();
            // Only a single look-in value can be reversed. With more values the key is a
            // concatenation, so the input comes back unchanged.
            if (_values.Count == 1)
            {
                // The first cache entry whose value equals the text supplies the key. When none
                // matches, the default pair's Key is null.
                var key = _cachedValues.FirstOrDefault(v => v.Value == value.ToString()).Key;
                
                return key;
            }
            return value;
        }

        public override IList GetConvertedValuesList()
        {
            GetData();
            // Only rows kept under distinct keys appear here, so rows whose duplicate key was
            // skipped are not listed.
            return new List<string>(_cachedValues.Values);
        }

        public override void Reset()
        {
            LookupData = null;
            _lookinFields.Clear();
            _lookinFieldNames.Clear();
            _values.Clear();
            _cachedValues = null;
            _aggregate = null;
            _aggregateField = null;
            _useEquals = true;
            _useCache = true;
        }
    }
}
