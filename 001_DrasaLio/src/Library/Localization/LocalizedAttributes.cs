/*
 * Attributes that fetch a property's category and a member's description from the current
 * localizer's language resources, using the stored resource name as the key.
 */
using System;
using System.ComponentModel;

namespace DrasaLio.Localization;

/// <summary>
/// Localizes the CategoryAttribute
/// </summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public class LocalizedCategoryAttribute(string resourceName) : CategoryAttribute(resourceName)
{
    /// <summary>
    /// CategoryAttribute calls this with the resource name and caches the result.
    /// </summary>
    protected override string GetLocalizedString(string value)
    {
        return Localizer.CurrentLocalizer.LanguageResources[value];
    }
}

/// <summary>
/// Localizes the DescriptionAttribute
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event)]
public class LocalizedDescriptionAttribute(string resourceName) : DescriptionAttribute
{
    private readonly string _resourceName = resourceName;

    /// <summary>
    /// Resolved on every read, so it follows the current localizer.
    /// </summary>
    public override string Description => Localizer.CurrentLocalizer.LanguageResources[_resourceName];
}
