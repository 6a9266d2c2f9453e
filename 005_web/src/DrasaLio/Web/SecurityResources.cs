/*
 * Names the permission resources used across the web layer and answers whether the current user or
 * a role may use one. Every check appends "Access" to the resource name and asks ISecurity for the
 * rights, passing a project default. Only AccessRights.Enabled counts as allowed, and
 * SetRolePermission writes through the same key. SetSecurityPropertiesOnViewBag applies these
 * checks to the four report preview actions.
 */
namespace DrasaLio.Web;

using DrasaLio.ConfigurationManager;
using DrasaLio.Security;
using System;
using System.Linq;

public static class SecurityResources
{
    public static readonly String SchedulerResourceName = "Scheduler";
    public static readonly String TagEditorResourceName = "TagEditor";
    public static readonly String UsersCanRegister = "UsersCanRegister";

    public static readonly String ReportPreviewPrint = "ReportPreviewPrint";
    public static readonly String ReportPreviewExport = "ReportPreviewExport";
    public static readonly String ReportPreviewEmail = "ReportPreviewEmail";
    public static readonly String ReportPreviewFTP = "ReportPreviewFTP";

    public static readonly String OptionsResourceName = "Options";
    public static readonly String FormulasResourceName = "Formulas";
    public static readonly String ChangePasswordResourceName = "ChangePassword";
    public static readonly String ImportExportResourceName = "ImportExport";

    /// <summary>
    /// Example: "Scheduler" is stored and checked in ISecurity as "SchedulerAccess".
    /// </summary>
    private static readonly String _accessSuffix = "Access";

    #region checks

    /// <summary>
    /// Any result other than Enabled, such as Disabled or None, yields false.
    /// </summary>
    public static Boolean CurrentUserHasAccess(String resource, ISecurity security, AccessRights projectDefaultRights)
    {
        return (security.GetCurrentUserAccessToResource(resource + _accessSuffix, projectDefaultRights) == AccessRights.Enabled);
    }

    public static Boolean CurrentUserHasAccess(String resource, ISecurity security, IProjectSettings projectSettings)
    {
        // Starts as Enabled, so a resource missing from the project settings, or any failure in
        // the lookup, defaults to allowed before the security rules apply.
        AccessRights resourceRights = AccessRights.Enabled;
        try
        {
            IUserResource ur = projectSettings.UserResources[resource];
            resourceRights = ur.Rights;
        }
        catch {}
        

        return (security.GetCurrentUserAccessToResource(resource + _accessSuffix, resourceRights) == AccessRights.Enabled);
    }

    public static Boolean RoleHasAccess(String resource, Guid roleID, ISecurity security, AccessRights projectDefaultRights)
    {
        return (security.GetRoleAccessToResource((resource + _accessSuffix), roleID, projectDefaultRights) == AccessRights.Enabled);
    }

    public static Boolean RoleHasAccess(String resource, Guid roleID, ISecurity security, IProjectSettings projectSettings)
    {
        // Same fallback as the settings-based CurrentUserHasAccess, but evaluated for the given
        // role instead of the current user.
        AccessRights resourceRights = AccessRights.Enabled;
        try
        {
            IUserResource ur = projectSettings.UserResources[resource];
            resourceRights = ur.Rights;
        }
        catch { }
        return (security.GetRoleAccessToResource((resource + _accessSuffix), roleID, resourceRights) == AccessRights.Enabled);
    }

    #endregion

    #region utility

    public static void SetRolePermission(String resource, Role role, ISecurity security, Boolean hasAccess)
    {
        // Maps true to Enabled and false to Disabled; None is never written here.
        security.SetResourcePermission(String.Empty, resource + _accessSuffix, role, hasAccess ? AccessRights.Enabled : AccessRights.Disabled, false);
    }
    /// <summary>
    /// Sets the current user's report preview permissions on the view bag
    /// </summary>
    public static void SetSecurityPropertiesOnViewBag(dynamic ViewBag, ISecurity security, IProjectSettings project)
    {
        // All four preview actions start allowed and stay so when no user is signed in or no
        // matching resource is configured.
        ViewBag.AllowPrint = true;
        ViewBag.AllowExport = true;
        ViewBag.AllowEmail = true;
        ViewBag.AllowFTP = true;
        // Copied whether or not a user is present.
        ViewBag.SupportTenants = project.SupportTenants;
        if (security.CurrentUser != null)
        {
           
            // SingleOrDefault throws if two configured resources share this name; the resource's
            // own Rights become the default passed to the security check.
            IUserResource r1 = project.UserResources.Values.Where(x => x.Name == ReportPreviewPrint).SingleOrDefault();
            if( r1 != null)
                ViewBag.AllowPrint = CurrentUserHasAccess(r1.Name, security, r1.Rights);

            IUserResource r2 = project.UserResources.Values.Where(x => x.Name == ReportPreviewExport).SingleOrDefault();
            if (r2 != null)
                ViewBag.AllowExport = CurrentUserHasAccess(r2.Name, security, r2.Rights);

            IUserResource r3 = project.UserResources.Values.Where(x => x.Name == ReportPreviewEmail).SingleOrDefault();
            if (r3 != null)
                ViewBag.AllowEmail = CurrentUserHasAccess(r3.Name, security, r3.Rights);

            IUserResource r4 = project.UserResources.Values.Where(x => x.Name == ReportPreviewFTP).SingleOrDefault();
            if (r4 != null)
                ViewBag.AllowFTP = CurrentUserHasAccess(r4.Name, security, r4.Rights);

        }
    }

    #endregion
}
