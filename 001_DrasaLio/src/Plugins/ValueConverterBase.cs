using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.XtraReports.UI;

namespace DrasaLio.Plugins
{
    public abstract class EnumeratedFieldValueConverterBase : ValueConverterBase
    {
        protected abstract object ConvertValue(object value);

        public override bool IsListType()
        {
            return true;
        }

        public override object Convert(object value, System.Data.DataRow row)
        {
            string result;
            if (value == null)
                result = "";
            else
            {
                var srch = value.ToString().Trim();
                result = srch;
                var xpath = "/values/value[@value=" + ToXPathLiteral(srch) + "]";
                var node = _doc.SelectSingleNode(xpath);
                if (node != null)
                {
                    result = node.Attributes["result"].Value;
                }
            }
            return result;
        }

        public override object ConvertBack(object value)
        {
            var result = "";
            var srch = value.ToString();
            var xpath = "/values/value[@result=" + ToXPathLiteral(srch) + "]";
            var node = _doc.SelectSingleNode(xpath);
            if (node != null)
            {
                result = node.Attributes["value"].Value;
            }
            object convertedvalue;
            if (string.IsNullOrWhiteSpace(result))
            {
                if (Field.DataType == typeof(string))
                    return string.Empty;
                convertedvalue = Activator.CreateInstance(Field.DataType);
            }
            else
            {
                convertedvalue = ConvertValue(result);
            }

            return convertedvalue;
        }

        public override IList GetConvertedValuesList()
        {
            IList list = new List<string>();
            var nodes = _doc.SelectNodes("values/value");
            foreach (var node in nodes)
            {
                list.Add(((System.Xml.XmlNode)node).Attributes["result"].Value);
            }
            return list;
        }

        private static string ToXPathLiteral(string text)
        {
            if (!text.Contains("'"))
                return "'" + text + "'";
            if (!text.Contains("\""))
                return "\"" + text + "\"";
            return "concat('" + text.Replace("'", "',\"'\",'") + "')";
        }
    }
}
