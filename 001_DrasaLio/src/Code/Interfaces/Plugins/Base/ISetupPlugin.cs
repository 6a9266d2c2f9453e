using System.Collections.Generic;

namespace DrasaLio.Plugins {
    public interface ISetupOption {
        SetupOptionTypes OptionType { get; }
        string Key { get; }
        string Caption { get; }
        IEnumerable<string> AvailableValues { get; }
    }

    public interface ISetupPlugin : IBasePlugin {
        string Caption { get; }

        bool Enabled { get; }
        string Error { get; }
        bool NeedSetup { get; }
        bool UserCanAddNewItems { get; }
        bool AllowMultiple { get; }
        IEnumerable<ISetupOption> Settings { get; }

        bool Validate(Dictionary<string, string> values);
        bool SaveSettings(Dictionary<string, Dictionary<string, string>> settings);
        Dictionary<string, Dictionary<string, string>> GetSettings();
    }
}
