using System;
using System.Data;
using DrasaLio.Plugins;

namespace DrasaLio.ValueConverters
{
    [ValueConverterPlugin("{74FDD560-845B-44AD-938E-66D6DDAA4294}", "YNToBoolValueConverter", PluginSource.BuiltIn, typeof(string), typeof(bool), Version="5.0.0.0")]
    public class YNToBoolValueConverter : ValueConverterBase
    {
        public override object Convert(object value, DataRow row)
        {
            return value != null && value.ToString().ToUpper() == "Y";
        }

        public override object ConvertBack(object value)
        {
            string returnValue;
            if (value == null || !(bool)value)
            {
                returnValue = "N";
            }
            else
            {
                returnValue = "Y";
            }
            return returnValue;
        }
    }

}
