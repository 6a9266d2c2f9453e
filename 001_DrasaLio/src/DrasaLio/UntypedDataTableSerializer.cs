/*
 * Lets DevExpress reports store an untyped DataTable as XML text and read it back. Serialize
 * writes the table together with its inline schema, and Deserialize loads that text into a fresh
 * DataTable, so the columns are rebuilt from the schema. Both directions pick this serializer by
 * type: CanSerialize checks the object, and CanDeserialize checks the type name.
 */
using System.Data;
using System.IO;
using System.Xml;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.UI;

namespace DrasaLio
{
    public class UntypedDataTableSerializer : IDataSerializer
    {
        public const string Name = "UntypedDataTableSerializer";

        public bool CanSerialize(object data, object extensionProvider)
        {
            return data is DataTable;
        }

        public string Serialize(object data, object extensionProvider)
        {
            if (data is DataTable dt)
            {
                DataTable table = data as DataTable;
                // The name is set on the caller's table itself, so it stays after serializing;
                // DataTable.WriteXml refuses a table that has an empty name.
                if (string.IsNullOrEmpty(table.TableName)) table.TableName = "ARDData"; //fix for charts not correctly serializing
                MemoryStream stream = new MemoryStream();
                XmlWriter writer = new XmlTextWriter(stream, null);
                table.WriteXml(writer, XmlWriteMode.WriteSchema);
                // Rewinds to the start so the reader returns the written XML instead of starting
                // at the end of the stream.
                stream.Position = 0;
                using (StreamReader rdr = new StreamReader(stream))
                {
                    return rdr.ReadToEnd();
                }
            }
            else
                return string.Empty;
        }

        public bool CanDeserialize(string value, string typeName, object extensionProvider)
        {
            // Decided by the type name alone, e.g. "System.Data.DataTable"; the value text is not
            // inspected.
            return typeName == typeof(DataTable).FullName;
        }

        public object Deserialize(string value, string typeName, object extensionProvider)
        {
            DataTable table = new DataTable();
            // Null or empty text yields an empty table with no columns instead of an exception.
            if (!string.IsNullOrEmpty(value))
            {
                using TextReader textReader = new StringReader(value);
                table.ReadXml(textReader);
            }
            return table;
        }
    }
}
