using System.Collections.Generic;

namespace DrasaLio.Localization;

/// <summary>
/// The language resources of a localizer; a key with no resource gives its own text
/// </summary>
public class ResourceDictionary : Dictionary<string, string>, IResourceDictionary
{
    public new string this[string index]
    {
        get
        {
            if (index != null && TryGetValue(index, out string value))
            {
                return value;
            }
            return index;
        }
        set
        {
            base[index] = value;
        }
    }

    public IEnumerable<KeyValuePair<string, string>> GetAllResources()
    {
        return this;
    }
}
