using System;
using System.ComponentModel.Composition;
using DrasaLio.Plugins;

namespace DrasaLio.ValueConverters
{
    [ValueConverterPlugin("{7F5AF7DA-FFED-4A2B-B5F7-84651A524FFD}", "EnumeratedFieldValueConverterBoolean", PluginSource.BuiltIn, typeof(bool), typeof(string), Version = "5.0.0.0")]
    public class EnumeratedFieldValueConverterBoolean : EnumeratedFieldValueConverterBase
    {
        protected override object ConvertValue(object value)
        {
            return System.Convert.ToBoolean(value);
        }
    }

}
