namespace DrasaLio.Localization;

/// <summary>
/// A member of an enumeration with its localized caption
/// </summary>
public class LocalizedEnumMember : ILocalizedEnumMember
{
    public string Key { get; set; }

    public string LocalizedString { get; set; }

    public object Value { get; set; }

    public override string ToString()
    {
        return LocalizedString;
    }
}
