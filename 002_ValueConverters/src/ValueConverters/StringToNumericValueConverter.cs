/*
 * Turns text into a decimal and any value back into text, with no per-field configuration.
 */
using System;
using System.Data;
using DrasaLio.Plugins;

namespace DrasaLio.ValueConverters
{
    [ValueConverterPlugin("{60C7777E-56FD-4108-8C1E-1FE940588B06}", "StringToNumericValueConverter", PluginSource.BuiltIn, typeof(string), typeof(decimal), Version="5.0.0.0")]
    public class StringToNumericValueConverter : ValueConverterBase
    {
        public override object Convert(object value, DataRow row)
        {
            decimal outValue;
            // Parsing uses the current culture. Null or unparseable input such as "abc" yields 0.
            if(value != null && decimal.TryParse(value.ToString(), out outValue))
            {
                return outValue;
            }
            return 0;
        }

        public override object ConvertBack(object value)
        {
            string stringValue;
            if(value == null)
            {
                // Null becomes an empty string rather than null.
                stringValue = "";
            }
            else
            {
                stringValue = value.ToString();
            }
            return stringValue;
        }

    }

}
