using System;
using DrasaLio.DataDictionary;
using System.Xml;
using DrasaLio.ReportEngine;

namespace DrasaLio.DataDictionary
{
    public class FieldSerializer
    {
        public static void Serialize(XmlWriter writer, CalculatedField item)
        {
            writer.WriteStartElement("Field");
            writer.WriteElementString("Name", item.Name);
            writer.WriteElementString("ID", item.ID.ToString());
            writer.WriteElementString("Table", item.Table.ID.ToString());
            writer.WriteElementString("TableName", item.Table.Name);
            writer.WriteElementString("DataType", item.DataType.ToString());
            writer.WriteElementString("Order", item.Order.ToString());
            writer.WriteElementString("Caption", item.Caption);
            writer.WriteElementString("Heading", item.Heading);
            writer.WriteElementString("Expression", item.Expression);
            writer.WriteElementString("ExpressionType", item.ExpressionType.ToString());
            writer.WriteElementString("Format", item.Format);
            writer.WriteElementString("Reportable", item.Reportable.ToString().ToLower());
            writer.WriteElementString("Sortable", item.Sortable.ToString().ToLower());
            writer.WriteElementString("Filterable", item.Filterable.ToString().ToLower());
            writer.WriteElementString("Comments", item.Comments);
            writer.WriteElementString("AllowValues", item.AllowValues.ToString().ToLower());
            writer.WriteElementString("ValueConverter", item.ValueConverter);
            writer.WriteElementString("PluginData", item.PluginData);
            writer.WriteElementString("ValuesMethod", item.ValuesMethod);
            writer.WriteElementString("ContentType", item.ContentType.ToString());
            writer.WriteElementString("DefaultSummaryType", item.DefaultSummaryType.ToString());
            writer.WriteStartElement("FieldList");
            foreach (Field field in item.FieldList)
            {
                writer.WriteElementString("FieldID", field.ID.ToString());
                writer.WriteElementString("Name", field.Name);
            }
            writer.WriteEndElement();
            writer.WriteElementString("UserDefined", item.UserDefined);
            writer.WriteElementString("Version", item.Version);
            writer.WriteElementString("Updated", item.Updated.ToString("o"));
            if (item is GroupingCalculatedField gcf)
            {
                writer.WriteElementString("SummaryType", gcf.SummaryType.ToString());
                writer.WriteStartElement("GroupingFields");
                foreach (Field field in gcf.GroupingFields)
                {
                    writer.WriteElementString("FieldID", field.ID.ToString());
                    writer.WriteElementString("Name", field.Name);
                }
                writer.WriteEndElement();
                string filtercondition = gcf.FilterConditions.SaveCollection();
                writer.WriteRaw(filtercondition);
            }
            writer.WriteEndElement();
        }

        public static void Deserialize(XmlReader reader, CalculatedField item)
        {
            reader.ReadStartElement("Field");
            item.Name = reader.ReadElementContentAsString("Name", "");
            item.ID = Guid.Parse(reader.ReadElementContentAsString("ID", ""));
            string tableid = reader.ReadElementContentAsString("Table", "");
            item.tableGUID = tableid;
            if (reader.Name == "TableName")
            {
                reader.ReadElementContentAsString("TableName", "");
            }
            item.DataType = Type.GetType(reader.ReadElementContentAsString("DataType", ""));
            item.Order = reader.ReadElementContentAsInt("Order", "");
            item.Caption = reader.ReadElementContentAsString("Caption", "");
            item.Heading = reader.ReadElementContentAsString("Heading", "");
            item.Expression = reader.ReadElementContentAsString("Expression", "");
            string exptype = reader.ReadElementContentAsString("ExpressionType", "");
            if (Char.IsDigit(exptype[0]))
            {
                item.ExpressionType = (ExpressionTypes)Convert.ToInt32(exptype);
            }
            else
            {
                item.ExpressionType = (ExpressionTypes)Enum.Parse(typeof(ExpressionTypes),exptype);
            }                    
            item.Format = reader.ReadElementContentAsString("Format", "");
            item.Reportable = reader.ReadElementContentAsBoolean("Reportable", "");
            item.Sortable = reader.ReadElementContentAsBoolean("Sortable", "");
            item.Filterable = reader.ReadElementContentAsBoolean("Filterable", "");
            item.Comments = reader.ReadElementContentAsString("Comments", "");
            item.AllowValues = reader.ReadElementContentAsBoolean("AllowValues", "");
            item.ValueConverter = reader.ReadElementContentAsString("ValueConverter", "");
            item.PluginData = reader.ReadElementContentAsString("PluginData", "");
            item.ValuesMethod = reader.ReadElementContentAsString("ValuesMethod", "");
            item.ContentType = (ContentTypes)Enum.Parse(typeof(ContentTypes), reader.ReadElementContentAsString("ContentType", ""));
            exptype = reader.ReadElementContentAsString("DefaultSummaryType", "");
            if (Char.IsDigit(exptype[0]))
            {
                item.DefaultSummaryType = (SummaryTypes)Convert.ToInt32(exptype);
            }
            else
            {
                item.DefaultSummaryType = (SummaryTypes)Enum.Parse(typeof(SummaryTypes), exptype);
            }
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement("FieldList");
            if (!isEmpty)
            {
                while (reader.IsStartElement())
                {
                    var f = reader.ReadElementContentAsString("FieldID", "");
                    if (reader.Name == "Name")
                    {
                        var fname = reader.ReadElementContentAsString("Name", "");
                        if (!item.UnloadedFields.ContainsKey(Guid.Parse(f)))
                        {
                            item.UnloadedFields.Add(Guid.Parse(f), fname);
                        }
                    }
                    else
                    {
                        if (!item.UnloadedFields.ContainsKey(Guid.Parse(f)))
                        {
                            item.UnloadedFields.Add(Guid.Parse(f), string.Empty);
                        }
                    }
                }
                reader.ReadEndElement();
            }
            item.UserDefined = reader.ReadElementContentAsString("UserDefined", "");
            item.Version = reader.ReadElementContentAsString("Version", "");
            item.Updated = reader.ReadElementContentAsDateTime("Updated", "");
            if (item is GroupingCalculatedField gcf)
            {
                try
                {
                    exptype = reader.ReadElementContentAsString("SummaryType", "");
                    if (Char.IsDigit(exptype[0]))
                    {
                        gcf.SummaryType = (SummaryTypes)Convert.ToInt32(exptype);
                    }
                    else
                    {
                        gcf.SummaryType = (SummaryTypes)Enum.Parse(typeof(SummaryTypes), exptype);
                    }
                    isEmpty = reader.IsEmptyElement;
                    reader.ReadStartElement("GroupingFields");
                    if (!isEmpty)
                    {
                        while (reader.IsStartElement())
                        {
                            var f = reader.ReadElementContentAsString("FieldID", "");
                            gcf.groupingFieldIDs.Add(f);
                            if (reader.Name == "Name")
                            {
                                reader.ReadElementContentAsString("Name", "");
                            }
                        }
                        reader.ReadEndElement();
                    }
                    XmlReader subTree = reader.ReadSubtree();
                    subTree.Read();
                    string filtercondition = subTree.ReadOuterXml();
                    gcf.FilterConditions.LoadCollection(filtercondition);
                }
                catch { }
            }
            try
            {
                reader.ReadEndElement();
            }
            catch { }
        }
    }
}
