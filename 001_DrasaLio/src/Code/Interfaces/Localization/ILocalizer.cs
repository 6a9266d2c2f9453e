using System.ComponentModel;
using System.Globalization;

namespace DrasaLio.Localization {
    public interface ILocalizer : INotifyPropertyChanged {
        List<CultureInfo> AvailableCultures { [Description("A list of available cultures for the CurrentCulture setting.")] get; set; }

        List<CultureInfo> AvailableLanguages { [Description("A list of available languages based on resource files available.")] get; set; }

        CultureInfo CurrentCulture { [Description("The current culture of the localizer.")] get; }

        bool IsDefaultCulture { [Description("True if the current culture matches the culture set in Windows Regional Settings.")] get; }

        IResourceDictionary LanguageResources { [Description("A ResourceDictionary containing the language resources for the current UI culture.")] get; }

        [Description("Change the current culture of the localizer to the passed in culture. This changes only the culture settings used for formatting and in calculations where culture is important.")]
        bool ChangeCulture(string culture);

        IEnumerable<ILocalizedEnumMember> GetLocalizedEnumMembers(Type enumType);

        void AddResourcePath(IResourcePath resourcePath);
    }

    public interface IResourceDictionary: IDictionary<string, string> {
        string this[string index] { get; set; }
        IEnumerable<KeyValuePair<string, string>> GetAllResources();
    }

    public enum ResourceFileSource { FileSystem, Stream }

    public interface IResourceFile {
        string Culture { get; }
        string GetResourceFileContents();
    }

    public interface IResourcePath {
        List<IResourceFile> AdditionalResourceFiles { get; }
        IResourceFile MainResourceFile { get; }
    }

    public interface ILocalizedEnumMember {
        string Key { get; set; }
        string LocalizedString { get; set; }
        object Value { get; set; }
    }
}
