using System;
using System.ComponentModel.Composition;
using DrasaLio.Plugins;

namespace DrasaLio.ValueConverters
{
    [ValueConverterPlugin("{11298634-2684-4868-9F67-4AFF7894BB5B}", "EnumeratedFieldValueConverterString", PluginSource.BuiltIn, typeof(string), typeof(string), Version = "5.0.0.0")]
    public class EnumeratedFieldValueConverterString : EnumeratedFieldValueConverterBase
    {
        protected override object ConvertValue(object value)
        {
            return value.ToString();
        }
    }

}
