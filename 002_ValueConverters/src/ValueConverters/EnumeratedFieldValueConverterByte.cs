using System;
using System.ComponentModel.Composition;
using DrasaLio.Plugins;

namespace DrasaLio.ValueConverters
{
    [ValueConverterPlugin("{073C0BE5-776C-4C83-80B4-E22FD84EC384}", "EnumeratedFieldValueConverterByte", PluginSource.BuiltIn, typeof(byte), typeof(string), Version = "5.0.0.0")]
    public class EnumeratedFieldValueConverterByte : EnumeratedFieldValueConverterBase
    {
        protected override object ConvertValue(object value)
        {
            return System.Convert.ToByte(value);
        }
    }

}
