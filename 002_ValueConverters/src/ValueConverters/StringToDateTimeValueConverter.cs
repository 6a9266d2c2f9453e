/*
 * Parses text into a DateTime using a format read from pluginData/format when Field is set, or a
 * default pattern when the XML has none. Blank or unparseable text becomes DBNull. ConvertBack
 * formats a value back to text with the same pattern.
 */
using System;
using System.Data;
using System.Globalization;
using DrasaLio.DataDictionary;
using DrasaLio.Plugins;

namespace DrasaLio.ValueConverters
{
    [ValueConverterPlugin("{D61A26D9-FECB-49D2-9A77-8E43964E28EF}",
        "StringToDateTimeValueConverter", PluginSource.BuiltIn, typeof(string), typeof(DateTime), Version="5.0.0.0")]
    public class StringToDateTimeValueConverter : ValueConverterBase
    {
        private const string DEFAULT_FORMAT = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// This starts at the default, and Reset restores it each time a new field is assigned.
        /// </summary>
        private string _format = DEFAULT_FORMAT;

        public override Field Field
        {
            get { return _field; }
            set
            {
                if(_field != value)
                {
                    base.Field = value;
                    // Reset runs before the node is read. A field with no format node therefore
                    // gets the default, not the previous field's pattern.
                    Reset();
                    var node = _doc.SelectSingleNode("pluginData/format");
                    if(node != null)
                    {
                        _format = node.InnerText;
                    }
                }
            }
        }

        public override object Convert(object value, DataRow row)
        {
            object returnValue;
            if (value != null && !string.IsNullOrWhiteSpace(value.ToString()))
            {
                DateTime dateValue;
                // The exact pattern is tried first with the current culture. General parsing is
                // the fallback, so text that misses the pattern can still be read.
                if (DateTime.TryParseExact(value.ToString(), _format, CultureInfo.CurrentCulture, DateTimeStyles.None, out dateValue)
                    || DateTime.TryParse(value.ToString(), out dateValue))
                {
                    returnValue = dateValue;
                }
                else
                {
                    returnValue = DBNull.Value;
                }
            }
            else
            {
                returnValue = DBNull.Value;
            }
            return returnValue;
        }

        public override object ConvertBack(object value)
        {
            object returnValue;
            if (value != null)
            {
                // This builds a composite format such as "{0:yyyy-MM-dd HH:mm:ss}". A DateTime
                // follows the pattern; other values are formatted as that type handles the
                // pattern.
                returnValue = string.Format("{0:" + _format + "}", value);
            }
            else
            {
                returnValue = DBNull.Value;
            }
            return returnValue;
        }

        public override void Reset()
        {
            _format = DEFAULT_FORMAT;
        }
    }

}
