/*
 * Holds the details every report kind shares (name, title, owner, timestamps, tenant, tags and
 * role permissions) and converts them to and from an XML document whose root element is "report".
 * SaveToXML writes the shared elements and calls the subclass hook
 * SaveReportTypeSpecificProperties before the permissions block. Load reads the elements back with
 * the Loading flag set and calls LoadReportTypeSpecificProperties last. SetReferences must run
 * before most members are used, because display titles, permissions, owner encryption, tag lookup
 * and plugins all go through the services it stores. Clone and Copy create a new instance of the
 * same runtime type by saving this report to XML and loading that XML into it. Copy then gives the
 * new report its own ID, name, owner, permissions and tenant, with plugin hooks before and after.
 */
using System;
using System.Xml;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Microsoft.Extensions.Logging;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.DataDictionary;
using DrasaLio.Localization;
using DrasaLio.ConfigurationManager;
using DrasaLio.Licensing;
using DrasaLio.Security;
using DrasaLio.Library;
using DrasaLio.Plugins;

namespace DrasaLio.ReportEngine
{
    /// <summary>
    /// Subclasses add only their own XML elements and clone logic, through the three abstract
    /// hooks. All shared state is written and read here.
    /// </summary>
    public abstract class ReportBase : Collections.BaseNamedItemPersistent, IReportBase
    {
        private string _comments = string.Empty;
        private string _title = "";
        private string _userName = "";
        /// <summary>
        /// A null owner makes both CanSave and CanCopy return true for any user.
        /// </summary>
        private string _owner;
        private DateTime _createdAt;
        /// <summary>
        /// Caches the evaluated and localized title. It is reset to null whenever Title changes, so
        /// DisplayTitle computes it again.
        /// </summary>
        protected string _displayTitle = null;
        private string _modifiedBy;
        private DateTime _modifiedAt;
        /// <summary>
        /// Each report has its own lock. SaveToFile holds it while writing the file and clearing
        /// the collection's access cache.
        /// </summary>
        internal object _lockObject = new object();
        /// <summary>
        /// The lock is static, so the Load calls of all reports share it while they look tags up in
        /// the tag collection.
        /// </summary>
        private static readonly object _tagLockObject = new object();
        private ObservableCollection<ITag> _tags;
        private Tenant _tenant;
        private bool _useTableLayout;
        /// <summary>
        /// A snapshot of the permissions, passed to GetCurrentUserAccess by CanSave and CanCopy.
        /// Load refreshes it at its end, and Copy sets it on the new report.
        /// </summary>
        internal List<Permission> _storedPermissions = new List<Permission>();

        public ReportBase()
        {

        }

        /// <summary>
        /// SaveToXML calls this with the report root after the tags block and before the
        /// permissions block, so subclass elements sit between the two.
        /// </summary>
        protected abstract void SaveReportTypeSpecificProperties(XmlElement root);

        /// <summary>
        /// Load calls this as its last step, after permissions are applied and while Loading is
        /// still true.
        /// </summary>
        protected abstract void LoadReportTypeSpecificProperties(XmlNode root);

        /// <summary>
        /// Clone calls this after the clone has already loaded this report's XML. It is for state
        /// that the XML round trip does not carry.
        /// </summary>
        protected abstract void CloneReportTypeSpecificProperties(ReportBase clone);

        #region "Public properties"

        public string Comments
        {
            get { return _comments; }
            set
            {
                // The change notification is raised only when the value actually changes. Most
                // setters below use the same guard.
                if (_comments != value)
                {
                    _comments = value;
                    OnPropertyChanged("Comments");
                }
            }
        }

        public string Owner
        {
            get { return _owner; }
            set
            {
                if (_owner != value)
                {
                    _owner = value;
                    OnPropertyChanged("Owner");
                }
            }
        }

        public DateTime CreatedAt
        {
            get { return _createdAt; }
            set
            {
                if (_createdAt != value)
                {
                    _createdAt = value;
                    OnPropertyChanged("CreatedAt");
                }
            }
        }

        [DontAutomaticallyTest()]
        public string DisplayTitle
        {
            get
            {
                // The value is computed once and then cached. Title is evaluated as an expression
                // against this report, and the result is used as a key into the localizer's
                // language resources when a localizer is set. Because Title falls back to Name, a
                // report with no title still gets a display value unless Name is empty too.
                // EvaluatorFactory must be set first, which SetReferences does.
                if (string.IsNullOrEmpty(_displayTitle) && !string.IsNullOrEmpty(Title))
                {
                    string result = EvaluatorFactory.EvaluateExpression(Title, this);
                    if (_localizer != null)
                    {
                        _displayTitle = _localizer.LanguageResources[result];
                    }
                    else
                    {
                        _displayTitle = result;
                    }
                }
                return _displayTitle;
            }
        }

        /// <summary>
        /// SetReferences and CloneReferences each assign a new evaluator here, and DisplayTitle
        /// depends on it.
        /// </summary>
        [DontAutomaticallyTest()]
        public IEvaluatorFactory<string> EvaluatorFactory { get; set; }

        public string FileName
        {
            get
            {
                // The name is passed through StringFunctions.ValidFileName and gets the ".sfx"
                // suffix. ToStoredReport stores this value as the name. An empty Name gives an
                // empty string.
                if (!string.IsNullOrEmpty(Name))
                {
                    return StringFunctions.ValidFileName(Name) + ".sfx";
                }
                return string.Empty;
            }
        }

        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set
            {
                if (_modifiedBy != value)
                {
                    _modifiedBy = value;
                    OnPropertyChanged("ModifiedBy");
                }
            }
        }

        public DateTime ModifiedAt
        {
            get { return _modifiedAt; }
            set
            {
                if (_modifiedAt != value)
                {
                    _modifiedAt = value;
                    OnPropertyChanged("ModifiedAt");
                }
            }
        }

        public override string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
            }
        }

        public ReadOnlyObservableCollection<Permission> Permissions
        {
            get
            {
                // Permissions are not kept on the report. Each read asks the security service for
                // the resource labelled "Report: " plus Name, keyed by the ID, and returns a new
                // read-only copy, so edits to the returned list change nothing. Without a security
                // service the result is empty.
                if (_security != null)
                {
                    var perms = _security.GetPermissionsForResource("Report: " + Name, ID.ToString(), false);
                    return new ReadOnlyObservableCollection<Permission>(new ObservableCollection<Permission>(perms));
                }
                else
                {
                    return new ReadOnlyObservableCollection<Permission>(new ObservableCollection<Permission>());
                }
            }
        }

        public ObservableCollection<ITag> Tags
        {
            get
            {
                // The collection is created on first access, so callers never see null.
                if (_tags == null)
                {
                    _tags = new ObservableCollection<ITag>();
                }
                return _tags;
            }
        }

        [DontAutomaticallyTest()]
        public Tenant Tenant
        {
            get { return _tenant; }
            set
            {
                if (_tenant != value)
                {
                    _tenant = value;
                    OnPropertyChanged("Tenant");
                }
            }
        }

        public string Title
        {
            get
            {
                // When no title is stored, reading Title copies the current Name into _title.
                // Later Name changes then do not show until Title is set again. Load resets a
                // title equal to Name to empty so that this fallback applies again.
                if (string.IsNullOrEmpty(_title))
                {
                    _title = Name;
                }
                return _title;
            }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    // Clearing the cache makes the next DisplayTitle read evaluate the new title.
                    _displayTitle = null;
                    OnPropertyChanged("Title");
                }
            }
        }

        [DontAutomaticallyTest()]
        public string UserName
        {
            //sometimes you may not want to pass the user/roles to the constructor
            //this is simpler and ensures all calls to the report ask the security
            //manager for the details.
            get
            {
                // When a current user exists, its name replaces the stored value on every read. A
                // value set through the setter is returned only when there is no security service
                // or no current user.
                if (_security != null && _security.CurrentUser != null)
                {
                    _userName = _security.CurrentUser.Name;
                }
                return _userName;
            }
            set
            {
                _userName = value;
                //used by the software component when saving to/from the database
            }
        }

        public bool UseTableLayout
        {
            get { return _useTableLayout; }
            set
            {
                if (_useTableLayout != value)
                {
                    _useTableLayout = value;
                    OnPropertyChanged("UseTableLayout");
                }
            }
        }

        #endregion

        #region "Protected properties"
        protected IEvaluatorFactory<string> evalFactory
        {
            get
            {
                // Builds an evaluator from the context factory on first use, separate from the
                // public EvaluatorFactory. _contextFactory must already be set, and SetReferences
                // does not reset the cached instance.
                if (_evalFactory == null)
                {
                    _evalFactory = new EvaluatorFactory<string>(_contextFactory);
                }
                return _evalFactory;
            }
        }
        #endregion

        #region "Public methods"

        public void AddPermission(Permission permission)
        {
            // Writes the permission through to the security service under "Report: " plus Name,
            // keyed by the ID. Without a security service it only logs. It does not update
            // _storedPermissions, so CanSave and CanCopy see the change only after the next Load
            // or Copy.
            _logger?.InfoFormat("Add permission for {0} to report {1} ({2})", permission.Role.Name, Name, ID.ToString());
            _security?.SetResourcePermission(("Report: " + Name), ID.ToString(), permission.Role, permission.Access, false);
        }

        public void RemovePermission(Permission permission)
        {
            _logger?.InfoFormat("Removing permission for {0} to report {1} ({2})", permission.Role.Name, Name, ID.ToString());
            // Removes the permission by report ID and role only, without the resource label used
            // when adding.
            _security?.RemoveResourcePermission(ID.ToString(), permission.Role);
        }

        public bool CanSave()
        {
            // Saving is allowed when the stored permissions give the current user Full access,
            // when there is no owner, or when the current user's name matches Owner after ToUpper.
            // For example, Owner "abc" and user "ABC" may save even with read-only access.
            // _security must be set.
            if (_security.GetCurrentUserAccess(_storedPermissions) == AccessRights.Full || Owner == null)
            {
                //yes if user has full access privileges
                return true;
            }
            else if ((!(_security.CurrentUser == null)) && Owner.ToUpper() == (_security.CurrentUser).Name.ToUpper())
            {
                //or if the user is the owner
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool CanCopy()
        {
            // Works like CanSave, except that any access level other than None is enough, so read
            // access allows copying.
            if (_security.GetCurrentUserAccess(_storedPermissions) != AccessRights.None || Owner == null)
            {
                //yes if user has at least read access privileges
                return true;
            }
            else if ((!(_security.CurrentUser == null)) && Owner.ToUpper() == (_security.CurrentUser).Name.ToUpper())
            {
                //or if the user is the owner
                return true;
            }
            else
            {
                return false;
            }
        }

        public StoredReport ToStoredReport()
        {
            // The package holds the full XML text with the ID and FileName, which carries the .sfx
            // suffix, rather than Name.
            StoredReport r = new StoredReport();
            r.ID = ID;
            r.Name = FileName;
            XmlDocument doc = SaveToXML();
            r.ReportXml = doc.OuterXml;
            return r;
        }

        public void Save(Stream fileStream)
        {
            XmlDocument doc = SaveToXML();
            // Writes the whole SaveToXML result to the caller's stream.
            doc.Save(fileStream);
        }

        public void SaveToFile(string fileName)
        {
            // Null, empty and whitespace names are rejected before the file system is touched.
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException("No file name was specified.");
            }

            // A missing parent folder is created. A bare file name has no directory part and is
            // left to resolve against the current directory.
            string path = Path.GetDirectoryName(fileName);
            if (!string.IsNullOrWhiteSpace(path) && !Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            lock (_lockObject)
            {
                // FileMode.Create overwrites any existing file.
                using (FileStream outStream = new FileStream(fileName, FileMode.Create))
                {
                    this.Save(outStream);
                }
                // The access cache is cleared only when the owning collection is a
                // ReportCollection, and this happens while the lock is still held.
                if (_reports != null && _reports is ReportCollection)
                {
                    (_reports as ReportCollection).AccessCache.Clear();
                }
            }
        }

        public XmlDocument SaveToXML()
        {
            XmlDocument doc = new XmlDocument();

            // Load finds elements by name, so element order matters only for where the subclass
            // hook writes.
            XmlElement root = doc.CreateElement("report");
            doc.AppendChild(root);

            XmlElement element = doc.CreateElement("name");
            element.InnerText = Name;
            root.AppendChild(element);

            element = doc.CreateElement("id");
            element.InnerText = ID.ToString();
            root.AppendChild(element);

            element = doc.CreateElement("type");
            element.InnerText = ObjectFunctions.GetClassName(this);
            root.AppendChild(element);

            element = doc.CreateElement("title");
            element.InnerText = Title;
            root.AppendChild(element);

            element = doc.CreateElement("comments");
            // The comments, modifiedby and owner elements are always written, empty when unset.
            // Load reads comments and modifiedby through SelectSingleNode(...).InnerText, which
            // throws when the node is missing.
            if (!string.IsNullOrEmpty(Comments))
            {
                element.InnerText = Comments;
            }
            root.AppendChild(element);

            element = doc.CreateElement("owner");
            if (!string.IsNullOrEmpty(Owner))
            {
                // Owner is encrypted with the project ID as key and stored inside a CDATA section.
                // Load decrypts only when the node's inner XML contains CDATA, so plain owner text
                // is read as it stands.
                XmlCDataSection cdatasection = doc.CreateCDataSection(StringFunctions.EncryptString(Owner, _projsettings.ProjectID.ToString()));
                element.AppendChild(cdatasection);
            }
            root.AppendChild(element);

            // The invariant culture gives the "G" date text the same form on every machine. Load
            // parses it with the same culture.
            CultureInfo info = new CultureInfo("");

            element = doc.CreateElement("createdat");
            element.InnerText = CreatedAt.ToString("G", info);
            root.AppendChild(element);

            element = doc.CreateElement("modifiedby");
            if (!string.IsNullOrEmpty(ModifiedBy))
            {
                element.InnerText = ModifiedBy;
            }
            root.AppendChild(element);

            element = doc.CreateElement("modifiedat");
            element.InnerText = ModifiedAt.ToString("G", info);
            root.AppendChild(element);

            // The tenant element is always written, empty when there is no tenant. tenantname is
            // written only with a tenant. Load reads only the tenant ID.
            element = doc.CreateElement("tenant");
            root.AppendChild(element);
            if (Tenant != null)
            {
                element.InnerText = Tenant.ID.ToString();
                element = doc.CreateElement("tenantname");
                element.InnerText = Tenant.Name;
                root.AppendChild(element);
            }

            element = doc.CreateElement("usetablelayout");
            // The value is written as lowercase "true" or "false", which Convert.ToBoolean accepts
            // when loading.
            element.InnerText = UseTableLayout.ToString().ToLower();
            root.AppendChild(element);

            XmlElement tags = doc.CreateElement("tags");
            root.AppendChild(tags);
            foreach (ITag t in Tags)
            {
                // Null tags are skipped. Each saved tag carries both its id and its name, so Load
                // can fall back to the name when the ID is not found.
                if ((t != null))
                {
                    element = doc.CreateElement("tag");
                    tags.AppendChild(element);                    
                    XmlElement id = doc.CreateElement("id");
                    id.InnerText = t.ID.ToString();
                    element.AppendChild(id);
                    id = doc.CreateElement("name");
                    id.InnerText = t.Name;                    
                    element.AppendChild(id);
                }
            }

            // Subclass elements are appended here, so they come after the tags block and before
            // the permissions block.
            SaveReportTypeSpecificProperties(root);

            XmlElement perms = doc.CreateElement("permissions");
            root.AppendChild(perms);

            // Permissions are fetched from the security service at save time, so the XML reflects
            // the current assignments, keyed by role name.
            foreach (Permission p in Permissions)
            {
                XmlElement sub = doc.CreateElement("permission");
                perms.AppendChild(sub);

                element = doc.CreateElement("role");
                element.InnerText = p.Role.Name;
                sub.AppendChild(element);
                element = doc.CreateElement("access");
                element.InnerText = p.Access.ToString();
                sub.AppendChild(element);
            }

            return doc;
        }

        public void Load(StoredReport report)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                // XML that cannot be parsed is logged and swallowed, leaving the report unchanged.
                // Load(XmlDocument), by contrast, logs its errors and rethrows them.
                doc.LoadXml(report.ReportXml);
            }
            catch (Exception exx)
            {
                _logger.Error("Error loading report " + report.Name + "\r\n" + exx.ToString());
                return;
            }
            Load(doc);
            return;
        }

        public void Load(XmlDocument doc)
        {
            // Loading stays true for the whole read, and the finally block resets it even when
            // loading fails.
            Loading = true;
            try
            {
                // The name, id, comments, createdat, modifiedby, modifiedat and title elements are
                // required. A missing one throws, and the exception is logged and rethrown below.
                XmlNode root = doc.SelectSingleNode("report");

                Name = root.SelectSingleNode("name").InnerText;
                ID = Guid.Parse(root.SelectSingleNode("id").InnerText);

                Comments = root.SelectSingleNode("comments").InnerText;

                string value;
                // A createdby element sets Owner first. An owner element, when present, then
                // overrides it.
                var createdby = root.SelectSingleNode("createdby");
                var owner = root.SelectSingleNode("owner");                

                if (createdby != null)
                {
                    Owner = createdby.InnerText;
                }
                if (owner != null)
                {
                    value = owner.InnerText;
                    if (!string.IsNullOrEmpty(value) && owner.InnerXml.Contains("CDATA"))
                    {
                        Owner = StringFunctions.DecryptString(value, _projsettings.ProjectID.ToString());
                    }
                    else
                    {
                        Owner = value;
                    }                    
                }

                CultureInfo info = new CultureInfo("");
                value = root.SelectSingleNode("createdat").InnerText;
                if (!string.IsNullOrEmpty(value))
                {
                    CreatedAt = DateTime.Parse(value, info);
                }

                ModifiedBy = root.SelectSingleNode("modifiedby").InnerText;
                value = root.SelectSingleNode("modifiedat").InnerText;
                if (!string.IsNullOrEmpty(value))
                {
                    ModifiedAt = DateTime.Parse(value, info);
                }

                Title = root.SelectSingleNode("title").InnerText;

                // SaveToXML writes Title, and Title returns Name when no title was set. So a saved
                // title equal to Name is treated as unset.
                if (Title == Name)
                {
                    //the title is not set
                    Title = "";
                }

                // An empty tenant element leaves Tenant as it was. A non-empty one is looked up by
                // GUID among the security service's tenants.
                if (root.SelectSingleNode("tenant") != null)
                {
                    string tenantID = root.SelectSingleNode("tenant").InnerText;
                    if (tenantID != string.Empty)
                    {
                        Tenant = _security.Tenants[Guid.Parse(tenantID)];
                    }
                }

                var usetablelayout = root.SelectSingleNode("usetablelayout");
                if (usetablelayout != null)
                {
                    // Convert.ToBoolean accepts "true" or "false" in any case. Any other text
                    // throws and aborts the load.
                    UseTableLayout = Convert.ToBoolean(usetablelayout.InnerText);
                }

                // Tags are rebuilt from scratch. Two layouts are read: a tag element with id and
                // name children, or a tag element whose own text is the GUID.
                XmlNodeList tags = root.SelectNodes("tags/tag");
                Tags.Clear();
                foreach (XmlNode tag in tags)
                {
                    Guid tagid;
                    string tagName = "";
                    XmlNode node = tag.SelectSingleNode("id");
                    if (node == null)
                    {
                        tagid = Guid.Parse(tag.InnerText);
                    }
                    else
                    {
                        tagid = Guid.Parse(node.InnerText);
                        node = tag.SelectSingleNode("name");
                        tagName = node.InnerText;
                    }

                    lock (_tagLockObject)
                    {
                        try
                        {
                            // The tag is looked up by ID first and then by name. A tag found by
                            // neither is dropped, and a lookup that throws skips only this tag.
                            ITag t = _tagCollection[tagid];
                            if (t == null & !(string.IsNullOrWhiteSpace(tagName)))
                            {
                                t = _tagCollection[tagName];
                            }
                            if (t != null)
                            {
                                Tags.Add(t);
                            }
                        }
                        catch (Exception)
                        {
                            continue; //no tags are available. Don't add t.
                        }
                    }


                }

                XmlNodeList permissions = root.SelectNodes("permissions/permission");

                // When the XML has no permission elements, the security service's assignments are
                // left untouched.
                if (permissions.Count > 0)
                {
                    //the horizon web admin is making use of this, so if permissions
                    //are not found, then permissions are not changed.
                    Role role;
                    Guid roleID;
                    string roleName;
                    string access;
                    AccessRights rights;
                    // Roles that already hold a permission are skipped, whether the permission was
                    // assigned before the load or earlier in this loop. So the first entry for
                    // each role wins, and existing access levels are never overwritten.
                    var storedPermissions = Permissions.ToList();
                    foreach (XmlNode node in permissions)
                    {
                        roleName = node.SelectSingleNode("role").InnerText;
                        // The role text is tried first as a role name and then as a role GUID. A
                        // role found by neither is ignored, but its access text is still parsed,
                        // and an unknown AccessRights value throws.
                        role = _security.Roles[roleName];
                        if (role == null)
                        {
                            try
                            {
                                roleID = Guid.Parse(roleName);
                                role = _security.Roles[roleID];
                            }
                            catch
                            {

                            }
                        }
                        access = node.SelectSingleNode("access").InnerText;
                        rights = (AccessRights)Enum.Parse(typeof(AccessRights), access);
                        if (role != null)
                        {
                            if (!(storedPermissions.Any(p => p.Role == role)))
                            {
                                //skip duplicate permission assignments
                                Permission perm = new Permission(role, rights);
                                AddPermission(perm);
                                storedPermissions.Add(perm);
                            }
                        }
                    }
                }
                // Refreshes the snapshot used by CanSave and CanCopy after any permissions were
                // added.
                _storedPermissions = Permissions.ToList();
                             
                LoadReportTypeSpecificProperties(root);
            }
            catch (Exception exx)
            {
                // The error is logged with whatever name has been read so far and then rethrown to
                // the caller.
                _logger?.Error("Error loading report " + Name + "\r\n" + exx.ToString());
                throw;
            }
            finally
            {
                Loading = false;
            }
        }

        public IReportBase Clone()
        {
            // Creates the same runtime type, which needs a public parameterless constructor. State
            // is copied by a save-and-load round trip, so the clone keeps the same ID and Name.
            // Since permissions are looked up by that same name and ID, the clone's Load finds
            // every role already assigned and adds no permissions.
            dynamic report = Activator.CreateInstance(this.GetType());
            // Because report is dynamic, this calls the SetReferences override of the actual
            // subclass.
            report.SetReferences(_security, _localizer, _plugins, _templates, _reports, _tagCollection, _contextFactory, _logger, _dataDictionary, _projsettings, _appsettings, _licenseManager, _reportEngine, _users);
            
            XmlDocument doc = this.SaveToXML();
            report.Load(doc);
            
            this.CloneReportTypeSpecificProperties(report);
            return report;
        }


        public IReportBase Copy(string name)
        {
            // Any plugin can veto the copy through BeforeReportCopied, and then null is returned
            // before anything is created. A plugin that throws has its exception logged and
            // rethrown.
            if (!CanCopy())
            {
                throw new InvalidOperationException("The user does not have sufficient rights to copy the report.");
            }

            foreach (var plugin in this._plugins.ReportEngine.Instances)
            {
                _logger.InfoFormat("Calling BeforeReportCopied method of plugin {0}", plugin.Metadata.Name);
                try
                {
                    var result = plugin.Value.BeforeReportCopied(this, name);
                    _logger.InfoFormat("Plugin BeforeReportCopied returned {0}", result);
                    if (!result)
                    {
                        return null;
                    }
                }
                catch (Exception exx)
                {
                    _logger.ErrorFormat("Plugin method threw exception: {0}", exx);
                    throw;
                }
            }

            IReportBase report = Clone();

            // The new GUID is set before any permission call, so AddPermission on the copy targets
            // a separate resource from this report.
            report.ID = Guid.NewGuid();
            (report as ReportBase)._name = "";
            report.Name = name;

            // A user with no roles, or with only the Everyone role, gives the copy Full access for
            // Everyone. Otherwise each source permission is copied, raised to Full for roles other
            // than Everyone that the user belongs to, and every other user role except Everyone
            // also gets Full. For example, with source permissions A:Read and Everyone:Read and a
            // user in roles A and B, the copy gets A:Full, Everyone:Read and B:Full.
            if (_security.CurrentUser.Roles.Count == 0 || (_security.CurrentUser.Roles.Count == 1 && _security.CurrentUser.Roles[0] == _security.EveryoneRole))
            {
                //the user is creating the report.
                report.AddPermission(new Permission(_security.EveryoneRole, AccessRights.Full));
            }
            else
            {
                //all roles that can read the report and the user is in, should have full rights to copy.
                //in transition period, just make sure copies are stil readable.
                var givenAccess = new List<Role>();
                foreach (Permission p in Permissions)
                {
                    if (p.Role != _security.EveryoneRole && _security.CurrentUser.IsInRole(p.Role))
                    {
                        report.AddPermission(new Permission(p.Role, AccessRights.Full));
                    }
                    else
                    {
                        report.AddPermission(p);
                    }
                    givenAccess.Add(p.Role);
                }
                //give user roles access to the report.
                foreach (Role role in _security.CurrentUser.Roles)
                {
                    var p = new Permission(role, AccessRights.Full);
                    if (role != _security.EveryoneRole && !givenAccess.Contains(role))
                    {
                        report.AddPermission(p);
                    }
                }
            }

            (report as ReportBase)._storedPermissions = report.Permissions.ToList();
            // The copying user becomes the owner, which also lets that user save the copy through
            // CanSave.
            report.Owner = _security.CurrentUser.Name;
            //if the user specified a tenant when the report was set up, use that tenant
            if (_security.CurrentUser.Tenants.Count > 0 && Tenant == null)
            {
                // A source report without a tenant takes the user's first tenant when the user has
                // any tenants. Otherwise the copy keeps the source tenant, which may be null.
                report.Tenant = _security.CurrentUser.Tenants[0];
            }
            else
            {
                report.Tenant = Tenant;
            }
            // For a non-administrator who has tenants, the copy keeps only tags that have no
            // tenant or whose tenant is one of the user's.
            if (_security.CurrentUser.Tenants.Count > 0 && !_security.CurrentUser.IsInRole(_security.AdministratorRole))
            {
                //limit the tags the user can see to those contained in their tenants.
                var newTags = report.Tags.Where(x => x.Tenant == null || _security.CurrentUser.Tenants.Select(a => a.ID).ToList().Contains(x.Tenant.ID)).ToList();
                report.Tags.Clear();
                foreach (ITag t in newTags)
                {
                    report.Tags.Add(t);
                }
            }

            // AfterReportCopied runs for each plugin with the source and the copy. An exception
            // stops the remaining plugins, propagates, and the copy is not returned. Copy itself
            // writes no file.
            foreach (var plugin in this._plugins.ReportEngine.Instances)
            {
                _logger.InfoFormat("Calling AfterReportCopied method of plugin {0}", plugin.Metadata.Name);
                try
                {
                    plugin.Value.AfterReportCopied(this, report);
                    _logger.Info("Plugin AfterReportCopied finished");
                }
                catch (Exception exx)
                {
                    _logger.ErrorFormat("Plugin method threw exception: {0}", exx);
                    throw;
                }
            }
            return report;
        }

        public List<ITag> GetTags()
        {
            // Applies the same tenant filter as Copy but returns a new list and leaves Tags
            // unchanged. Administrators see every tag, and tags without a tenant always pass.
            List<ITag> l = new List<ITag>();
            foreach (ITag t in Tags)
            {
                if ((t.Tenant != null) && !(_security.CurrentUser.IsInRole(_security.AdministratorRole)))
                {
                    if (_security.CurrentUser.Tenants.Select(x => x.ID).ToList().Contains(t.Tenant.ID))
                    {
                        l.Add(t);
                    }
                }
                else
                {
                    l.Add(t);
                }
            }
            return l;
        }

        /// <summary>
        /// Whether the report runs as a task of a batch report, which would break if the report were deleted.
        /// </summary>
        public bool IsProtected()
        {
            // A batch report does not count as protecting itself, and tasks with no report are
            // ignored. Without a report collection the result is false.
            return _reports != null && _reports.OfType<BatchReport>().Any(b => b.ID != ID && b.BatchReportTasks != null && b.BatchReportTasks.Any(t => t.Report?.ID == ID));
        }

        #endregion

        /// <summary>
        /// These services are assigned by SetReferences, and most members above need them set
        /// before use.
        /// </summary>
        protected IContextFactory _contextFactory;
        protected IDataDictionary _dataDictionary;
        protected ILocalizer _localizer;
        protected ISecurity _security;
        protected IPluginRepository _plugins;
        protected IReportCollection _reports;
        protected ITemplateCollection _templates;
        protected ITagCollection _tagCollection;
        /// <summary>
        /// The cached value behind evalFactory. It is built on first use and is not reset by
        /// SetReferences.
        /// </summary>
        private IEvaluatorFactory<string> _evalFactory;
        protected IProjectSettings _projsettings;
        protected IApplicationSettings _appsettings;
        protected IUserSettingsCollection _users;
        protected ILicenseManager _licenseManager;
        protected IReportEngine _reportEngine;
        protected ILogger _logger;

        /// <summary>
        /// Virtual, so subclasses can take more from the same call. It creates a fresh
        /// EvaluatorFactory from the context, but a cached _displayTitle is kept as it is.
        /// </summary>
        public virtual void SetReferences(ISecurity security,
            ILocalizer localizer, 
            IPluginRepository plugins, 
            ITemplateCollection templates,
            IReportCollection reports, 
            ITagCollection tags, 
            IContextFactory context, 
            ILogger logger,
            IDataDictionary dataDictionary,
            IProjectSettings projsettings,
            IApplicationSettings appsettings,
            ILicenseManager licenseManager,
            IReportEngine reportEngine,
            IUserSettingsCollection users)
        {
            _projsettings = projsettings;
            _appsettings = appsettings;
            _users = users;
            _templates = templates;
            _reports = reports;
            _tagCollection = tags;
            _licenseManager = licenseManager;
            _reportEngine = reportEngine;
            _contextFactory = context;
            EvaluatorFactory = new EvaluatorFactory<string>(context);
            _logger = logger;
            _dataDictionary = dataDictionary;
            _localizer = localizer;
            _plugins = plugins;
            _security = security;
        }

        /// <summary>
        /// Copies the services of another report and builds a new EvaluatorFactory from its context
        /// factory. Security, plugins, application settings and user settings are not copied, so
        /// this instance keeps the values it already had for those.
        /// </summary>
        public virtual void CloneReferences(ReportBase report)
        {
            _projsettings = report._projsettings;
            _templates = report._templates;
            _reports = report._reports;
            _tagCollection = report._tagCollection;
            _licenseManager = report._licenseManager;
            _reportEngine = report._reportEngine;
            _contextFactory = report._contextFactory;
            EvaluatorFactory = new EvaluatorFactory<string>(_contextFactory);
            _logger = report._logger;
            _dataDictionary = report._dataDictionary;
            _localizer = report._localizer;            
        }
    }
}
