using System;
using System.ComponentModel.Composition;
using DrasaLio.Plugins;

namespace DrasaLio.ValueConverters
{
    [ValueConverterPlugin("{6D19006A-F35D-43FE-ACC8-DCB6FCD8E5D4}", "EnumeratedFieldValueConverterSByte", PluginSource.BuiltIn, typeof(sbyte), typeof(string), Version = "5.0.0.0")]
    public class EnumeratedFieldValueConverterSByte : EnumeratedFieldValueConverterBase
    {
        protected override object ConvertValue(object value)
        {
            return System.Convert.ToSByte(value);
        }
    }

}
