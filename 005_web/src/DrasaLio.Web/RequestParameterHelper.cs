/*
 * Reads query-string parameters for a report request. These are values for the project's custom
 * user settings, credentials from a name and password pair or a token, a datasource, a report ID
 * with GUID-keyed filter values, and an output file type. All parsing happens in the constructor.
 * SetCustomParametersForUser later copies the custom values into a user's settings.
 */
using DrasaLio.ConfigurationManager;
using DrasaLio.ReportEngine;
using Microsoft.AspNetCore.Mvc;


namespace DrasaLio.Web
{
    public class RequestParameterHelper
    {
        public Dictionary<string, string> CustomParameters { get; set; }

        public string UserName { get; set; }
        public string Password { get; set; }
        public string Datasource { get; set; }
        public Guid ReportToRun { get; set; }
        public Dictionary<Guid, string> FilterValues { get; set; }
        private IUserSettingsCollection Users { get; set; }
        public FileTypes FileType { get; set; }

        /// <summary>
        /// The collections and an empty report ID are set before parsing, so values whose
        /// parameters are absent keep them; UserName, Password and Datasource stay null.
        /// </summary>
        public RequestParameterHelper(Controller controller, IProjectSettings projsettings, IUserSettingsCollection users)
        {
            CustomParameters = new Dictionary<string, string>();
            FilterValues = new Dictionary<Guid, string>();
            ReportToRun = Guid.Empty;
            Users = users;
            ExtractParametersFromController(controller, projsettings);
        }

        /// <summary>
        /// Adds or overwrites each collected value in the user's CustomSettings; settings absent
        /// from the request stay unchanged.
        /// </summary>
        public void SetCustomParametersForUser(string user)
        {
            foreach(var key in CustomParameters.Keys)
            {
                Users[user].CustomSettings[key] = CustomParameters[key];
            }
        }

        private void ExtractParametersFromController(Controller controller, IProjectSettings proj)
        {
            // Names must match exactly; a repeated query key yields its values joined by commas.
            foreach (ICustomProjectSetting cs in proj.CustomUserSettings.Values)
            {
                if (controller.Request.Query.Keys.Contains(cs.Name))
                {
                    CustomParameters.Add(cs.Name, controller.Request.Query[cs.Name]);
                }
            }

            // Everything below runs only when both name and password, or a token, are present.
            // Otherwise no credentials, datasource, report or file type are read.
            if ((controller.Request.Query.Keys.Contains(Defaults.UsernameParameter) && controller.Request.Query.Keys.Contains(Defaults.PasswordParameter)) || controller.Request.Query.Keys.Contains(Defaults.UserTokenParameter))
            {
                // The tests below check a lower-cased copy of the key names, so they match only
                // lower-case Defaults constants.
                var keys = controller.Request.Query.Keys.Select(x => x.ToLower());

                // A token takes precedence over a name and password pair.
                if (keys.Contains(Defaults.UserTokenParameter))
                {
                    string token = (string)controller.Request.Query[Defaults.UserTokenParameter];
                    this.UserName = DrasaLio.Library.SecurityFunctions.GetUserNameFromToken(token);
                    this.Password = DrasaLio.Library.SecurityFunctions.GetPasswordFromToken(token);
                }
                else
                {
                    this.UserName = controller.Request.Query[Defaults.UsernameParameter];
                    this.Password = controller.Request.Query[Defaults.PasswordParameter];
                }
                // A fake password, which is how external accounts are signed in, is not taken
                if (this.Password != null && this.Password.Contains(IdentityHelper.ExternalLoginUserIdentifier))
                {
                    this.Password = string.Empty;
                }

                if (keys.Contains(Defaults.DatasourceParameter))
                {
                    this.Datasource = controller.Request.Query[Defaults.DatasourceParameter];
                }
                if (keys.Contains(Defaults.ReportToRunParameter))
                {
                    Guid reportid = Guid.Empty;
                    // Filters are read only with a parseable report ID. Each query key that parses
                    // as a non-empty GUID maps that GUID to its query value.
                    if (Guid.TryParse(controller.Request.Query[Defaults.ReportToRunParameter], out reportid))
                    {
                        this.ReportToRun = reportid;
                        foreach (string key in controller.Request.Query.Keys)
                        {
                            Guid guid = Guid.Empty;
                            if (Guid.TryParse(key, out guid))
                            {
                                if (guid != Guid.Empty)
                                {
                                    this.FilterValues.Add(guid, controller.Request.Query[key]);
                                }
                            }
                        }
                    }

                }
                if (keys.Contains(Defaults.FileTypeParameter))
                {
                    // Parsing ignores case; an unknown name throws and is ignored, leaving
                    // FileType at its default value.
                    try
                    {
                        string filetypestring = controller.Request.Query[Defaults.FileTypeParameter];
                        this.FileType = (FileTypes)Enum.Parse(typeof(FileTypes), filetypestring, true);
                    }
                    catch (Exception ex)
                    {
                    }
                }

            }
        }
    }
}
