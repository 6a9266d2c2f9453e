using System;
using System.Data;
using DrasaLio.Plugins;

namespace DrasaLio.ValueConverters
{
    [ValueConverterPlugin("{D3367F51-DFB2-422D-804A-AC0203E8BF29}", "TFToBoolValueConverter", PluginSource.BuiltIn, typeof(string), typeof(bool), Version="5.0.0.0")]
    public class TFToBoolValueConverter : ValueConverterBase
    {
        public override object Convert(object value, DataRow row)
        {
            return value != null && value.ToString().ToUpper() == "T";
        }

        public override object ConvertBack(object value)
        {
            string returnValue;
            if (value == null || !(bool)value)
            {
                returnValue = "F";
            }
            else
            {
                returnValue = "T";
            }
            return returnValue;
        }

    }

}
