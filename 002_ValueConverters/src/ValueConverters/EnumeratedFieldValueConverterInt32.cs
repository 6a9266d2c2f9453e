using System;
using System.ComponentModel.Composition;
using DrasaLio.Plugins;

namespace DrasaLio.ValueConverters
{
    [ValueConverterPlugin("{B8A04149-80E6-4CDF-9DD9-BE894924D32E}", "EnumeratedFieldValueConverterInt32", PluginSource.BuiltIn, typeof(int), typeof(string), Version = "5.0.0.0")]
    public class EnumeratedFieldValueConverterInt32 : EnumeratedFieldValueConverterBase
    {
        protected override object ConvertValue(object value)
        {
            return System.Convert.ToInt32(value);
        }
    }

}
