using System;
using System.Data;
using DrasaLio.Plugins;

namespace DrasaLio.ValueConverters
{
    [ValueConverterPlugin("{FFD45582-368B-4884-8302-971E00571D95}", "NumericToBoolValueConverter", PluginSource.BuiltIn, typeof(int), typeof(bool), Version="5.0.0.0")]
    public class NumericToBoolValueConverter : ValueConverterBase
    {
        public override object Convert(object value, DataRow row)
        {
            var returnValue = false;
            if (value != null)
            {
                returnValue = System.Convert.ToBoolean(value);
            }
            return returnValue;
        }

        public override object ConvertBack(object value)
        {
            int returnValue;
            if (value == null || !(bool)value)
            {
                returnValue = 0;
            }
            else
            {
                returnValue = 1;
            }
            return returnValue;
        }
    }

}
