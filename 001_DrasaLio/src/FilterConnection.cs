using DrasaLio.Localization;

namespace DrasaLio.Filtering;

public class FilterConnection : IFilterConnection
{
    public string Name { get { return _name; } }

    public string DisplayName
    {
        get
        {
            if (string.IsNullOrEmpty(_displayName))
            {
                _displayName = Name;
                if (_localizer != null)
                {
                    _displayName = _localizer.LanguageResources[Name];
                }

            }
            return _displayName;
        }
    }

    public void SetReferences(ILocalizer localizer)
    {
        _localizer = localizer;
    }

    protected string _name;
    private string _displayName;
    private ILocalizer? _localizer;
}
