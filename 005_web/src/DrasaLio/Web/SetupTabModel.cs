using System;
using System.Collections.Generic;
using System.Linq;
using DrasaLio.Plugins;

namespace DrasaLio.Web
{
    /// <summary>
    /// A setup plugin shown as a tab of the setup page, with its options and the values saved for them
    /// </summary>
    public class SetupTabModel
    {
        public SetupTabModel()
        {
        }

        public SetupTabModel(ISetupPlugin plugin, Guid id)
        {
            ID = id;
            Caption = plugin.Caption;
            Error = plugin.Error;
            NeedSetup = plugin.NeedSetup;
            UserCanAddNewItems = plugin.UserCanAddNewItems;
            AllowMultiple = plugin.AllowMultiple;
            Options = plugin.Settings.Select(x => new SetupOptionModel { OptionType = x.OptionType, Key = x.Key, Caption = x.Caption, AvailableValues = x.AvailableValues?.ToList() }).ToList();
            Settings = plugin.GetSettings();
        }

        /// <summary>
        /// Validates each group of values with the plugin and saves them all when every group is valid.
        /// </summary>
        /// <returns>True when the settings were saved</returns>
        public bool SetModelProperties(ISetupPlugin plugin)
        {
            if (Settings == null || Settings.Values.Any(x => !plugin.Validate(x)))
            {
                return false;
            }
            return plugin.SaveSettings(Settings);
        }

        public Guid ID { get; set; }
        public string Caption { get; set; }
        public string Error { get; set; }
        public bool NeedSetup { get; set; }
        public bool UserCanAddNewItems { get; set; }
        public bool AllowMultiple { get; set; }
        public List<SetupOptionModel> Options { get; set; }
        public Dictionary<string, Dictionary<string, string>> Settings { get; set; }

        public class SetupOptionModel
        {
            public SetupOptionTypes OptionType { get; set; }
            public string Key { get; set; }
            public string Caption { get; set; }
            public List<string> AvailableValues { get; set; }
        }
    }
}
