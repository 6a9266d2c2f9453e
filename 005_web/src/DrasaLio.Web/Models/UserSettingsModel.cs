/*
 * Builds an editable view of a user's settings from the underlying settings object, the security
 * context, the localizer and the project, and can copy the editable values back. The data
 * constructor copies the email settings, custom settings, template ids, culture, language and
 * length units into plain properties. It fills the user-related fields only when a current user
 * exists. SetModelProperties writes back only a subset of these fields, then calls the base
 * implementation. The parameterless constructor only creates empty collections and clears the
 * admin flags.
 */
using DrasaLio.Collections;
using DrasaLio.Localization;
using System.Collections.Generic;
using System.Security.Principal;
using DrasaLio.Library;
using System.Linq;
using DrasaLio.Security;
using DrasaLio.ConfigurationManager;
using DrasaLio.Licensing;

namespace DrasaLio.Web;

public class UserSettingsModel : WrapperBase<IUserSettings>
{
    public UserSettingsModel(IUserSettings underlyingmodel, ISecurity security, ILocalizer localizer, IUserSettingsCollection users, IProjectSettings project) : base(underlyingmodel)
    {
        
        Email = new EmailSettingsModel(underlyingmodel.Email);
        if (users.DefaultSettings != null)
        {
            // Only ever set to true here; when there are no default settings it keeps whatever
            // value EmailSettingsModel gave it.
            Email.HasDefaultSettings = true;
        }
        // The dictionary is new, so adding or removing keys here does not change the underlying
        // collection, but the values are the same object references.
        CustomSettings = new Dictionary<string, object>();
        foreach (var key in underlyingmodel.CustomSettings.Keys)
        {
            CustomSettings.Add(key, underlyingmodel.CustomSettings[key]);
        }

        // Both null and Guid.Empty become an empty string, so the view never shows an all-zero id.
        DefaultQuickTemplate = underlyingmodel.DefaultQuickTemplate == null || underlyingmodel.DefaultQuickTemplate == Guid.Empty ? string.Empty : underlyingmodel.DefaultQuickTemplate.ToString();
        DefaultCrossTabTemplate = underlyingmodel.DefaultCrossTabTemplate == null || underlyingmodel.DefaultCrossTabTemplate == Guid.Empty ? string.Empty : underlyingmodel.DefaultCrossTabTemplate.ToString();
        DefaultLabelTemplate = underlyingmodel.DefaultLabelTemplate == null || underlyingmodel.DefaultLabelTemplate == Guid.Empty ? string.Empty : underlyingmodel.DefaultLabelTemplate.ToString();
        DefaultChartTemplate = underlyingmodel.DefaultChartTemplate == null || underlyingmodel.DefaultChartTemplate == Guid.Empty ? string.Empty : underlyingmodel.DefaultChartTemplate.ToString();
        if(security.CurrentUser != null)
        {
            // Looks up the user who owns these settings by Username, while the other fields below
            // come from CurrentUser.
            IsAdministrator = security.Users[underlyingmodel.Username].IsInRole(security.AdministratorRole);
            IsViewer = security.CurrentUser.LicenseType == UserLicenseType.Viewer;
            IsFirstLogin = security.CurrentUser.IsFirstLogin;
            // The flag is read before it is cleared, so this model reports the first login once,
            // and building the model changes the current user's state.
            if(IsFirstLogin)
            {
                security.CurrentUser.IsFirstLogin = false;
            } 
            
            UserResourceAccess = new List<UserResourceModel>();
            foreach (var userResource in project.UserResources)
            {
                UserResourceAccess.Add(new UserResourceModel(userResource.Value, security));
            }

            Name = security.CurrentUser.Name;
            Tenants = new List<Guid>();
            // With no tenants, Tenants stays an empty list and Tenant stays Guid.Empty; tenants
            // [A, B] give Tenants [A, B] and Tenant A.
            if(security.CurrentUser.Tenants.Count >0)
            {
                Tenants = security.CurrentUser.Tenants.Select(x => x.ID).ToList();
                Tenant = security.CurrentUser.Tenants[0].ID;
            }

            //Prohibit tenant admin unless project is designated as tenanted AND the user has the tenant role
            IsTenantAdministrator = project.SupportTenants && security.Users[underlyingmodel.Username].IsInRole(security.TenantAdministratorRole);
            CurrentUserEmail = security.CurrentUser.Email;
        }

        Language = underlyingmodel.MainResourceSettings.ResourceMainCulture;
        Culture = underlyingmodel.MainResourceSettings.LocaleMainCulture;
        // Cultures are sorted by native name, while languages keep the localizer's order and take
        // their display text from LanguageResources, keyed by English name.
        AvailableCultures = localizer.AvailableCultures.Select(x => new KeyValuePair<string, string>(x.Name, x.NativeName)).OrderBy(y => y.Value);
        
        AvailableLanguages = localizer.AvailableLanguages.Select(x => new KeyValuePair<string, string>(x.Name, localizer.LanguageResources[x.EnglishName]));
        AvailableThemes = Globals.Themes.Select(x => x.Name).ToList();

        LengthUnits = underlyingmodel.LengthUnits;
        // Any unit other than Inches gets the centimetre caption.
        if(LengthUnits == LengthUnit.Inches)
        {
            LengthUnitsCaption = " (.in)";
        } else
        {
            LengthUnitsCaption = " (cm)";
        }
       
    }
    public UserSettingsModel()
    {
        Email = new EmailSettingsModel();
        CustomSettings = new Dictionary<string, object>();
        IsAdministrator = false;
        UserResourceAccess = new List<UserResourceModel>();
        IsTenantAdministrator = false;
    }
    public override void SetModelProperties(IUserSettings underlyingmodel)
    {
        Email.SetModelProperties(underlyingmodel.Email);
        // Only keys present in this model's dictionary are written, so a key removed here is not
        // removed from the underlying settings.
        foreach (var key in CustomSettings.Keys)
        {
            underlyingmodel.CustomSettings[key] = CustomSettings[key];
        }
        // An empty string skips the write, so clearing a template here leaves the stored id
        // unchanged; a non-empty value that is not a GUID makes Guid.Parse throw.
        if (!String.IsNullOrEmpty(DefaultQuickTemplate))
        {
            underlyingmodel.DefaultQuickTemplate = Guid.Parse(DefaultQuickTemplate);
        }
        if (!String.IsNullOrEmpty(DefaultCrossTabTemplate))
        {
            underlyingmodel.DefaultCrossTabTemplate = Guid.Parse(DefaultCrossTabTemplate);
        }
        if (!String.IsNullOrEmpty(DefaultChartTemplate))
        {
            underlyingmodel.DefaultChartTemplate = Guid.Parse(DefaultChartTemplate);
        }
        if (!String.IsNullOrEmpty(DefaultLabelTemplate))
        {
            underlyingmodel.DefaultLabelTemplate = Guid.Parse(DefaultLabelTemplate);
        }
        // These three values are written unconditionally, including null strings.
        underlyingmodel.MainResourceSettings.ResourceMainCulture = Language;
        underlyingmodel.MainResourceSettings.LocaleMainCulture = Culture;
        underlyingmodel.LengthUnits = LengthUnits;

        // Runs after this type's own fields have been applied to the underlying model.
        base.SetModelProperties(underlyingmodel);
    }


    public Dictionary<string, object> CustomSettings { get; set; }
    public bool DisplayRealFieldNames { get; set; }
    public string DefaultQuickTemplate { get; set; }
    public string DefaultCrossTabTemplate { get; set; }
    public string DefaultChartTemplate { get; set; }
    public string DefaultLabelTemplate { get; set; }
    public bool PreviewAppearsInNewWindow { get; set; }
    public bool EnableInteractiveChartPreview { get; set; }
    public EmailSettingsModel Email { get; set; }
    public bool Use24HourTime { get; set; }
    public List<Guid> Tenants { get; set; }
    public Guid Tenant { get; set; }
    public bool IsAdministrator { get; set; }
    public bool IsTenantAdministrator { get; set; }
    public bool IsViewer { get; set; }
    public List<UserResourceModel> UserResourceAccess { get; set; }
    public IEnumerable<KeyValuePair<string, string>> AvailableCultures { get; set; }
    public IEnumerable<KeyValuePair<string, string>> AvailableLanguages { get; set; }

    public string Culture { get; set; }
    public string Language { get; set; }
    public List<string> AvailableThemes { get; set; }
    public string Theme { get; set; }
    public string Name { get; set; }
    public string CurrentUserEmail { get; set; }
    public LengthUnit LengthUnits { get; set; }
    /// <summary>
    /// Computed once in the constructor; changing LengthUnits later does not update it.
    /// </summary>
    public string LengthUnitsCaption { get; set; }

    /// <summary>
    /// Holds the value from before the constructor cleared it on the current user.
    /// </summary>
    public bool IsFirstLogin { get; set; }
}
