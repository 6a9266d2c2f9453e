/*
 * Adds a table and one string field to the data dictionary once it has loaded, attaching the table
 * to the first database and to the "Order Entry" data group; BeforeLoaded does nothing, and
 * GetVersion reports "1.0" for every item.
 */
using System.ComponentModel.Composition;
using DrasaLio;
using DrasaLio.DataDictionary;
using DrasaLio.Plugins;


namespace SamplePlugins
{
    [DataDictionaryPlugin("{815AB23B-403D-418C-A85D-DE8B3B5595FB}", "SampleDataDictionaryPlugin", PluginSource.Custom, Version = "1.0.0.0", ExecutionPriority=5)]
    public class SampleDataDictionaryPlugin : IDataDictionaryPlugin
    {
        /// <summary>
        /// The DrasaLio application
        /// </summary>
        [Import]
        public IDrasaLioAppService Application { get; set; }
        public IDataDictionary DataDictionary { get; set; }

        public void AfterLoaded()
        {
            // The field created below takes this table's name as its prefix, so renaming one means
            // renaming the other.
            var table = DataDictionary.Tables.New("AddedByPlugin");
            table.Caption = "My new table";
            table.Database = DataDictionary.Databases[0];
            table.DataGroups.Add(DataDictionary.DataGroups["Order Entry"]);
            IField field = DataDictionary.Fields.New("AddedByPlugin.NewField1");
            field.Caption = "My new field";
            field.DataType = typeof(string);
        }

        public void BeforeLoaded()
        {
        }

        public string GetVersion(Field item)
        {
            return "1.0";
        }

        public string GetVersion(Table item)
        {
            return "1.0";
        }

        public string GetVersion(Join item)
        {
            return "1.0";
        }
    }
}
