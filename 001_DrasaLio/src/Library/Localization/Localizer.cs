using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace DrasaLio.Localization;

/// <summary>
/// Gives the language resources for the current UI culture and the culture used for formatting
/// </summary>
public class Localizer : ILocalizer
{
    private static ILocalizer _currentLocalizer;
    private readonly List<IResourcePath> _resourcePaths = new List<IResourcePath>();
    private readonly Dictionary<string, ResourceDictionary> _resources = new Dictionary<string, ResourceDictionary>(StringComparer.OrdinalIgnoreCase);

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The localizer last created, used where no localizer can be passed in (attributes)
    /// </summary>
    public static ILocalizer CurrentLocalizer
    {
        get { return _currentLocalizer ??= new Localizer(); }
        set { _currentLocalizer = value; }
    }

    public List<CultureInfo> AvailableCultures { get; set; }

    public List<CultureInfo> AvailableLanguages { get; set; }

    public CultureInfo CurrentCulture { get; private set; }

    public bool IsDefaultCulture
    {
        get { return CurrentCulture.Name == CultureInfo.InstalledUICulture.Name; }
    }

    public IResourceDictionary LanguageResources
    {
        get { return GetResources(CultureInfo.CurrentUICulture.Name); }
    }

    public Localizer()
    {
        CurrentCulture = CultureInfo.CurrentCulture;
        AvailableCultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures).OrderBy(x => x.DisplayName).ToList();
        AvailableLanguages = new List<CultureInfo>() { CultureInfo.GetCultureInfo("en") };
        _currentLocalizer = this;
    }

    public bool ChangeCulture(string culture)
    {
        if (string.IsNullOrWhiteSpace(culture))
        {
            return false;
        }

        CultureInfo newCulture;
        try
        {
            newCulture = CultureInfo.GetCultureInfo(culture);
        }
        catch (CultureNotFoundException)
        {
            return false;
        }

        CurrentCulture = newCulture;
        CultureInfo.CurrentCulture = newCulture;
        OnPropertyChanged(nameof(CurrentCulture));
        OnPropertyChanged(nameof(IsDefaultCulture));
        return true;
    }

    public IEnumerable<ILocalizedEnumMember> GetLocalizedEnumMembers(Type enumType)
    {
        List<ILocalizedEnumMember> members = new List<ILocalizedEnumMember>();
        List<object> values = new List<object>();
        // aliases share the value of the member they stand for: only the first name of a value is listed
        foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            object value = field.GetValue(null);
            if (values.Contains(value))
            {
                continue;
            }
            values.Add(value);

            DescriptionAttribute description = field.GetCustomAttribute<DescriptionAttribute>();
            string key = description != null ? description.Description : field.Name;
            members.Add(new LocalizedEnumMember() { Key = field.Name, LocalizedString = LanguageResources[key], Value = value });
        }
        return members;
    }

    public void AddResourcePath(IResourcePath resourcePath)
    {
        lock (_resources)
        {
            _resourcePaths.Add(resourcePath);
            _resources.Clear();
        }

        IEnumerable<IResourceFile> files = new[] { resourcePath.MainResourceFile }.Concat(resourcePath.AdditionalResourceFiles ?? new List<IResourceFile>());
        foreach (IResourceFile file in files.Where(x => x != null && !string.IsNullOrWhiteSpace(x.Culture)))
        {
            CultureInfo language = CultureInfo.GetCultureInfo(file.Culture);
            if (!AvailableLanguages.Any(x => x.Name == language.Name))
            {
                AvailableLanguages.Add(language);
            }
        }
        OnPropertyChanged(nameof(AvailableLanguages));
        OnPropertyChanged(nameof(LanguageResources));
    }

    private ResourceDictionary GetResources(string culture)
    {
        lock (_resources)
        {
            if (!_resources.TryGetValue(culture, out ResourceDictionary resources))
            {
                resources = new ResourceDictionary();
                foreach (IResourcePath path in _resourcePaths)
                {
                    LoadResourceFile(resources, path.MainResourceFile);
                    if (path.AdditionalResourceFiles != null)
                    {
                        // the neutral language first, so that the specific culture overrides it
                        foreach (IResourceFile file in path.AdditionalResourceFiles.Where(x => IsParentCulture(x.Culture, culture)))
                        {
                            LoadResourceFile(resources, file);
                        }
                        foreach (IResourceFile file in path.AdditionalResourceFiles.Where(x => string.Equals(x.Culture, culture, StringComparison.OrdinalIgnoreCase)))
                        {
                            LoadResourceFile(resources, file);
                        }
                    }
                }
                _resources[culture] = resources;
            }
            return resources;
        }
    }

    private static bool IsParentCulture(string parent, string culture)
    {
        return !string.IsNullOrEmpty(parent) && culture.StartsWith(parent + "-", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Reads the data entries (name and value) of a resource file in resx format
    /// </summary>
    private static void LoadResourceFile(ResourceDictionary resources, IResourceFile file)
    {
        if (file == null)
        {
            return;
        }
        string contents = file.GetResourceFileContents();
        if (string.IsNullOrWhiteSpace(contents))
        {
            return;
        }
        foreach (XElement data in XDocument.Parse(contents).Descendants("data"))
        {
            string name = (string)data.Attribute("name");
            if (!string.IsNullOrEmpty(name))
            {
                resources[name] = (string)data.Element("value") ?? string.Empty;
            }
        }
    }

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
