using System;
using System.ComponentModel.Composition;
using System.Data;
using DrasaLio.Plugins;

namespace DrasaLio.ValueConverters
{
    [ValueConverterPlugin("{09A0E493-832C-41D9-B392-6F018A8719A0}", "ExcelDateToDateValueConverter", PluginSource.BuiltIn, typeof(double), typeof(DateTime), Version="5.0.0.0")]
    public class ExcelDateToDateValueConverter : ValueConverterBase
    {
        public override object Convert(object value, DataRow row)
        {
            DateTime outDate = DateTime.MinValue;
            if(value != null && value != DBNull.Value)
            {
                var dateValue = System.Convert.ToDouble(value);
                if (dateValue > 60)
                {
                    outDate = new DateTime(1899, 12, 30).AddDays(dateValue);
                }
                else if (dateValue > 0 && dateValue <= 60)
                {
                    outDate = new DateTime(1899, 12, 31).AddDays(dateValue);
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
                if (dateValue < new DateTime(1900, 3, 1))
                {
                    outValue = (dateValue - new DateTime(1899, 12, 31)).Days;
                }
                else
                {
                    outValue = (dateValue - new DateTime(1899, 12, 30)).Days;
                }
            }
            return outValue;
        }
    }

}
