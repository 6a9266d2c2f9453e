/*
 * Maps a stored key to a display value taken from a related table, and maps a display value back
 * to its key. Setting Field reads the key and return field names from the plugin XML in _doc. The
 * first Convert, ConvertBack or list call loads the related rows through GetData. GetData keeps
 * them in ParentData and also builds a key-to-display dictionary from them. Reset drops both
 * caches, so the next call fetches the rows again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using DrasaLio.DataDictionary;
using DrasaLio.Plugins;

namespace DrasaLio.ValueConverters
{
    [ValueConverterPlugin("{D57F7582-005B-40D0-8FF8-0B88583828A2}",
        "DisplayFieldFromRelatedTableConverter", PluginSource.BuiltIn, typeof(string), typeof(string), Version="5.0.0.0")]
    public class DisplayFieldFromRelatedTableConverter : ValueConverterBase
    {
        /// <summary>
        /// When a caller sets this before the first conversion, GetData uses the supplied table and
        /// skips the query.
        /// </summary>
        public DataTable ParentData { get; set; }
        private string _parentKeyField;
        private string _returnField;
        /// <summary>
        /// Maps column 0 text to last-column text. A null value means the dictionary has not been
        /// built yet.
        /// </summary>
        private Dictionary<string, string> _values;

        public override Field Field
        {
            get { return _field; }
            set
            {
                // Assigning the same field again keeps the loaded data; only a different field
                // re-reads the configuration.
                if (_field != value)
                {
                    base.Field = value;
                    // Reset runs before the new names are read, so no rows loaded for the previous
                    // field survive.
                    Reset();
                    var parentKeyNode = _doc.SelectSingleNode("pluginData/keyField");
                    // If the keyField node or its name attribute is absent, this line throws, so
                    // both are required in the XML.
                    _parentKeyField = parentKeyNode.Attributes["name"].Value;
                    parentKeyNode = _doc.SelectSingleNode("pluginData/returnField");
                    _returnField = parentKeyNode.Attributes["name"].Value;
                }
            }
        }

        public override bool IsListType()
        {
            return true;
        }

        protected virtual void GetData()
        {
            if (ParentData == null)
            {
                var fields = new List<string>
                {
                    _parentKeyField,
                    _returnField
                };
                // The key field is listed first and the return field second, which puts the key at
                // column 0.
                ParentData = DataEngine.RetrieveDataForFields(fields, DatasourceName);
            }
            if (_values == null)
            {
                _values = new Dictionary<string, string>();
                if (ParentData != null)
                {
                    // The last column is the display value; with the two requested fields that is
                    // column 1.
                    var returnFieldOrdinal = ParentData.Columns.Count - 1;
                    foreach (DataRow parentRow in ParentData.Rows)
                    {
                        try
                        {
                            // If a key repeats, the first row's display value is kept. For
                            // example, rows ("7","Oslo") and ("7","Bergen") map "7" to "Oslo".
                            _values.Add(parentRow[0].ToString(), parentRow[returnFieldOrdinal].ToString());
                        }
                        catch (ArgumentException)
                        {
                            //Thrown when key is already there.  We're not changing it if so.  Not our responsibility to resolve the problem.
                        }
                    }
                }
            }
        }

        public override object Convert(object value, DataRow row)
        {
            GetData();
            // A null value is looked up as the empty string.
            var keyValue = (value ?? "").ToString();
            try
            {
                return _values[keyValue];
            }
            catch (KeyNotFoundException)
            {
            }
            // An unmatched key is returned as its own text, so Convert(9) gives "9" when no row
            // has key "9".
            return (keyValue);
        }

        public override object ConvertBack(object value)
        {
            GetData();
            DataRow[] list = null;
            var valueInTable = false;
            if (ParentData != null)
            {
                // Single quotes are doubled, so O'Brien becomes 'O''Brien' in the DataTable filter
                // expression. The column name is wrapped in brackets.
                list = ParentData.Select("[" + ParentData.Columns[1].ColumnName + "]='" + value.ToString().Replace("'", "''") + "'");
                valueInTable = list.Length != 0;
            }
            if (valueInTable)
            {
                // When several rows share the display text, the key of the first match is
                // returned.
                return (list[0][0].ToString());
            }
            return (value.ToString());
        }

        public override IList GetConvertedValuesList()
        {
            GetData();
            IList valueList = new List<string>();
            if (ParentData != null)
            {
                var returnFieldOrdinal = ParentData.Columns.Count - 1;
                foreach (DataRow parentRow in ParentData.Rows)
                {
                    // Every row is listed in table order, including rows whose duplicate key was
                    // skipped in _values.
                    valueList.Add(parentRow[returnFieldOrdinal].ToString());
                }
            }
            return valueList;
        }

        public override void Reset()
        {
            ParentData = null;
            _values = null;
        }
    }
}
