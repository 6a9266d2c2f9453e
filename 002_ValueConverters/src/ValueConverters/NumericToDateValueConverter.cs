using System;
using System.Data;
using System.Globalization;
using DrasaLio.Plugins;
using System.ComponentModel.Composition;

namespace DrasaLio.ValueConverters
{
    [Export]
    [ValueConverterPlugin("{B92E62F2-D603-446A-B840-B5CD86C2A487}", "NumericToDateValueConverter", PluginSource.BuiltIn, typeof(int), typeof(DateTime), Version="5.0.0.0")]
    public class NumericToDateValueConverter : ValueConverterBase
    {
        public override object Convert(object value, DataRow row)
        {
            DateTime outDate = DateTime.MinValue;
            if (value != null)
            {
                var dateString = value.ToString();
                if (dateString.Length == 8)
                {
                    //Assume ccyymmdd
                    dateString = dateString.Substring(0, 4) + "-" + dateString.Substring(4, 2) + "-" + dateString.Substring(6, 2);
                    if (!DateTime.TryParseExact(dateString, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out outDate))
                    {
                        outDate = DateTime.MinValue;
                    }
                }
            }
            return outDate;
        }

        public override object ConvertBack(object value)
        {
            int outValue;
            if (value == null)
            {
                outValue = 0;
            }
            else
            {
                DateTime dateValue = (DateTime)value;
                outValue = dateValue.Year * 10000 + dateValue.Month * 100 + dateValue.Day;
            }
            return outValue;
        }
    }

}
