/*
 * Holds the security entities (tenants and users) and a shared set of built-in role names, stored
 * through an Entity Framework Core context that is created from a factory for each operation. Each
 * collection's LoadCollection clears its in-memory items. If the application store is empty and a
 * raw connection is given, it first imports rows from a legacy table. It then fills itself from
 * the context and hands each entity the localizer, and for users also the user and role
 * collections. Users hold prefixed password hashes, a pending reset token, tenant links and roles.
 * UserCollection checks deletes and saves against the current user.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using System.Runtime.InteropServices;
using System;
using System.Data;
using System.Collections.Generic;
using System.Reflection;

using DrasaLio.ConfigurationManager;
using DrasaLio.Collections;
using DrasaLio.Library;
using DrasaLio.Localization;
using DrasaLio.Licensing;

namespace DrasaLio.Security
{
    /// <summary>
    /// Base class for persisted security entities. UId is the integer database key, separate from
    /// the Guid ID that the rest of the code uses for lookups and comparisons. Entities loaded from
    /// the context don't receive a localizer, so the collections call SetReferences after loading.
    /// </summary>
    public class SecurityObject : BaseNamedItemPersistent, ISecurityObject
    {
        protected ILocalizer _localizer;
        [Key]
        public int UId { get; set; }

        public virtual void SetReferences(ILocalizer localizer)
        {
            _localizer = localizer;
        }
    }

    /// <summary>
    /// Fixed names shared by the collections. The role names are the string keys used to look up
    /// the Everyone, Administrator and Tenant Administrator roles in the role collection.
    /// </summary>
    public static class SpecialNames
    {
        public static string AdministratorRoleName
        {
            get { return "Administrator"; }
        }

        public static string EveryoneRoleName
        {
            get { return "Everyone"; }
        }
        public static string TenantAdministratorRoleName
        {
            get { return "Tenant Administrator"; }
        }
        public static string DefaultAdminUserName
        {
            get { return "ADMIN"; }
        }

        public static string DefaultAdminUserPassword
        {
            get { return DefaultAdminUserName.ToLower(); }
        }
    }


    /// <summary>
    /// A tenant whose identifier is persisted as text in DeserializedTenantID but read through
    /// TenantID as a value of TenantIDFieldType, which the collection sets from project settings.
    /// </summary>
    public class Tenant : SecurityObject, ITenant
    {
        /// <summary>
        /// Caches the text form of the identifier. It stays null until TenantID is first read or
        /// set, because only DeserializedTenantID is persisted.
        /// </summary>
        private string _TenantID;
        public string DeserializedTenantID { get; set; }
        public string LogoPath { get; set; }

        [NotMapped]
        public object TenantID
        {
            get
            {
                // First read converts the persisted text. For example, with TenantIDFieldType
                // Int32 and DeserializedTenantID "42", this returns the int 42 and caches "42". A
                // null DeserializedTenantID returns null and leaves the cache empty, so the next
                // read tries again.
                if (_TenantID == null)
                {
                    // This is typed to whatever the project setting is
                    var valueConverted = DeserializedTenantID == null ? null : ConvertStringValue(DeserializedTenantID);
                    _TenantID = valueConverted?.ToString();
                    return valueConverted;
                }

                // For non-string types the cached text is parsed again on every read, so callers
                // get a typed value rather than the cached string. For the string type the cache
                // is returned as is.
                if (_TenantID != null && TenantIDFieldType != typeof(string))
                {
                    // This is typed to whatever the project setting is
                    var valueConverted = ConvertStringValue(_TenantID);
                    _TenantID = valueConverted?.ToString();
                    return valueConverted;
                }

                return _TenantID;
            }
            set
            {
                // Both fields receive the same text, so the persisted column and the cache stay in
                // step; a typed value such as a Guid is stored in its ToString form.
                if (value != null)
                {
                    _TenantID = value.ToString();
                    DeserializedTenantID = value.ToString();
                }
                else
                {
                    _TenantID = null;
                    DeserializedTenantID = null;
                }
            }
        }

        public string DataSource { get; set; }
        public int LicenseLimit { get; set; }

        /// <summary>
        /// Defaults to string, under which TenantID returns the stored text unchanged.
        /// </summary>
        public Type TenantIDFieldType { get; set; } = typeof(string);

        public Tenant()
        {

        }

        public Tenant(string name, Guid id)
        {
            Name = name;
            ID = id;
        }

        /// <summary>
        /// Maps the text onto TenantIDFieldType using that type's Parse. A type not listed here, or
        /// a null type, falls through and returns the text itself. Text that doesn't fit the type
        /// makes Parse throw, for example "abc" with Int32.
        /// </summary>
        private object ConvertStringValue(string value)
        {
            object tenantVal = value;

            if (TenantIDFieldType == typeof(string))
            {
                tenantVal = value;
            }
            else if (TenantIDFieldType == typeof(Int16))
            {
                tenantVal = Int16.Parse(value);
            }
            else if (TenantIDFieldType == typeof(Int32))
            {
                tenantVal = Int32.Parse(value);
            }
            else if (TenantIDFieldType == typeof(Int64))
            {
                tenantVal = Int64.Parse(value);
            }
            else if (TenantIDFieldType == typeof(decimal))
            {
                tenantVal = decimal.Parse(value);
            }
            else if (TenantIDFieldType == typeof(Double))
            {
                tenantVal = Double.Parse(value);
            }
            else if (TenantIDFieldType == typeof(float))
            {
                tenantVal = float.Parse(value);
            }
            else if (TenantIDFieldType == typeof(Guid))
            {
                tenantVal = Guid.Parse(value);
            }

            return tenantVal;
        }
    }

    /// <summary>
    /// Keyed collection of tenants backed by the application context. Removal through Remove or
    /// DeleteItem deletes the database row before the in-memory entry.
    /// </summary>
    public class TenantCollection : BaseKeyedCollection<Tenant>, ITenantCollection
    {
        private readonly IProjectSettings _projsettings;
        private readonly IDbContextFactory<DrasaLioAppContext> _dbcontextFactory;
        private readonly ILocalizer _localizer;

        public TenantCollection(IProjectSettings projsettings, IDbContextFactory<DrasaLioAppContext> dbContextFactory,  ILocalizer localizer) 
        { 
            _projsettings = projsettings;
            _dbcontextFactory = dbContextFactory;
            _localizer = localizer;
        }

        public void LoadCollection(IDbConnection conn = null)
        {
            // Clearing first means a reload doesn't keep tenants that are gone from the store. The
            // legacy import runs only when the store has no tenants and a connection is given. It
            // writes into the store, so the loop below picks those rows up along with any others.
            Clear();

            using (var ctx = _dbcontextFactory.CreateDbContext())
            {
                if (!ctx.Tenants.Any() && conn != null)
                {
                    LoadLegacyCollection(conn);
                }

                // Each tenant gets the localizer after being added, since the context does not set
                // it.
                foreach (Tenant t in ctx.Tenants)
                {
                    Add(t);
                    t.SetReferences(_localizer);
                }
            }
        }

        /// <summary>
        /// Reads every row of the legacy table, converts it, and saves it to the application store
        /// in its own context. Rows saved before a failing row therefore stay saved. Opens the
        /// connection first if it isn't open.
        /// </summary>
        private void LoadLegacyCollection(IDbConnection conn)
        {
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }

            string tableName = "Tenants";
            using (IDbCommand command = conn.CreateCommand())
            {
                Tenant item;

                command.CommandText = "select * from " + tableName;
                try
                {
                    IDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        item = CreateItem();
                        // Loading stays true during deserialization and the save.
                        // SetItemProperties runs first so TenantIDFieldType is set before the
                        // row's values are applied.
                        item.Loading = true;
                        SetItemProperties(item);
                        try
                        {
                            Deserialize(reader, item);
                        }
                        catch (Exception e)
                        {
                            // A conversion failure stops the whole import with a DataException.
                            // The message names the tenant by name and ID, or by ID alone when no
                            // name was read yet, and keeps the original exception as the inner
                            // one.
                            string errMsg = "Error deserializing tenant ";
                            if (String.IsNullOrWhiteSpace(item.Name))
                            {
                                errMsg += item.ID.ToString();
                            }
                            else
                            {
                                errMsg += item.Name + "(" + item.ID.ToString() + ")";
                            }
                            errMsg += " in " + this.GetType().Name + ": " + e.ToString();
                            throw new DataException(errMsg, e);
                        }
                        using (var ctx = _dbcontextFactory.CreateDbContext())
                        {
                            ctx.Tenants.Add(item);
                            ctx.SaveChanges();
                        }
                        item.Loading = false;

                    }
                    reader.Close();
                }
                catch (Exception)
                {
                    throw;
                }
            }

        }

        protected override Tenant CreateItem()
        {
            return new Tenant();
        }

        /// <summary>
        /// Returns false for null or for a tenant not in this collection, without touching the
        /// database. Otherwise it removes the stored row, then the in-memory entry, and returns the
        /// base removal result.
        /// </summary>
        public bool DeleteItem(Tenant item)
        {
            if ((item == null) || (!Contains(item)))
            {
                return false;
            }

            using(var ctx = _dbcontextFactory.CreateDbContext())
            {
                ctx.Tenants.Remove(item);
                ctx.SaveChanges();
            }

            return base.Remove(item);
        }

        /// <summary>
        /// Routes removal through DeleteItem, so removing a tenant from the collection also deletes
        /// its database row.
        /// </summary>
        public override bool Remove(Tenant item)
        {
            return DeleteItem(item);
        }

        /// <summary>
        /// Looks the tenant up through the collection's string indexer; when that yields null,
        /// nothing is deleted and false is returned.
        /// </summary>
        public bool DeleteItem(string ID)
        {
            Tenant item = this[ID];

            if (item == null)
            {
                return false;
            }

            return DeleteItem(item);
        }
        /// <summary>
        /// Project settings hold the identifier type as a type name. Type.GetType returns null for
        /// a name it can't resolve, and then ConvertStringValue hands back plain text.
        /// </summary>
        protected override void SetItemProperties(Tenant item)
        {
            base.SetItemProperties(item);
            if (this._projsettings.TenantIDFieldType != null)
            {
                item.TenantIDFieldType = Type.GetType(this._projsettings.TenantIDFieldType);
            }
        }

        /// <summary>
        /// Expects the legacy column order: ID as Guid text, name, optional tenant identifier
        /// (DBNull leaves it null), data source, logo path, and license limit. The license limit is
        /// parsed from its text form, so either a numeric or a text column works. A DBNull data
        /// source or logo path becomes an empty string through DBNull's ToString.
        /// </summary>
        protected void Deserialize(IDataReader reader, Tenant item)
        {
            item.ID = Guid.Parse(reader.GetString(0));
            item.Name = reader.GetString(1);
            var val = reader.GetValue(2);
            if (!(val is DBNull))
            {
                item.DeserializedTenantID = val.ToString();
            }
            item.DataSource = reader.GetValue(3).ToString();
            item.LogoPath = reader.GetValue(4).ToString();
            item.LicenseLimit = int.Parse(reader.GetValue(5).ToString());
        }

        /// <summary>
        /// Fills named parameters in the legacy column layout. TenantID goes through the typed
        /// getter and back to text, and a missing identifier is sent as DBNull.
        /// </summary>
        protected void Serialize(IDbCommand command,  Tenant item)
        {
            DataFunctions.AddParameterWithValue(command, "Name", item.Name);
            if (item.TenantID != null)
            {
                DataFunctions.AddParameterWithValue(command, "TenantID", item.TenantID.ToString());
            }
            else
            {
                DataFunctions.AddParameterWithValue(command, "TenantID", DBNull.Value);
            }

            DataFunctions.AddParameterWithValue(command, "DataSource", item.DataSource);
            DataFunctions.AddParameterWithValue(command, "LogoPath", item.LogoPath);
            DataFunctions.AddParameterWithValue(command, "LicenseLimit", item.LicenseLimit);
        }

        /// <summary>
        /// Calls the context's Update on the given tenant, which may be detached, so it is marked
        /// for saving without the stored row being loaded first. Returns true once SaveChanges
        /// completes; exceptions from the save propagate.
        /// </summary>
        public bool SaveItem(Tenant item)
        {
            using(var ctx = _dbcontextFactory.CreateDbContext())
            {
                var context = (DbContext)ctx;

                context.Update(item);
                context.SaveChanges();

                return true;
            }
        }
    }

    /// <summary>
    /// A login account with a prefixed password hash, one pending reset token, tenant memberships
    /// and roles. Password changes and role lookups use the user and role collections passed in
    /// through SetReferences.
    /// </summary>
    public class User : SecurityObject, IUser
    {
        // Old default is 31 for backwards compat, but new intended default is 30
        private const int OLD_HASH_LEAD = 31;
        /// <summary>
        /// Written in front of each hash made by SetPlainTextPassword; VerifyPassword reads the
        /// first two characters to choose how to check.
        /// </summary>
        private const int HASH_LEAD = 30;
        private string _password = "";
        private DateTime? _lastLogin = null;
        private IUserCollection _users;
        private IRoleCollection _roles;
        private UserLicenseType _licenseType = UserLicenseType.ReportDesigner;

        /// <summary>
        /// Only one reset request is held at a time: generating a new token replaces the previous
        /// token and its timestamp.
        /// </summary>
        private string _resettoken;
        private DateTime _requesttimestamp;

        public string Password
        {
            get { return _password; }
            private set { _password = value; }
        }

        public bool Active { get; set; }
        public string Email { get; set; }

        public DateTime? LastLogin
        {
            get { return _lastLogin; }
            set { _lastLogin = value; }
        }
        public UserLicenseType LicenseType
        {
            get { return _licenseType; }
            set
            {
                _licenseType = value;
            }
        }

        public IUserRoleCollection Roles { get; internal set; }
        /// <summary>
        /// UserRoles returns a fresh list copy on each read, so changes to that list don't reach
        /// Roles. Assigning it clears Roles and adds each role in order.
        /// </summary>
        [NotMapped]
        public List<Role> UserRoles
        {
            get => Roles.Select(x => x).ToList();
            set
            {
                Roles.Clear();
                foreach (var role in value)
                {
                    Roles.Add(role);
                }
            }
        }
        public List<Tenant> Tenants { get; set; }
        public string TwoFactorAuthPSK { get; set; }

        public bool IsFirstLogin { get; set; }

        /// <summary>
        /// New users start active with an empty role set and tenant list. The Everyone role is
        /// added by the collection's SetItemProperties, not here.
        /// </summary>
        public User()
        {
            Active = true;
            Roles = new UserRoleCollection(this);
            Tenants = new List<Tenant>();

        }

        /// <summary>
        /// Must be called before AddRole, CanRemoveRole or ChangePassword, which use the role and
        /// user collections stored here.
        /// </summary>
        public void SetReferences(ILocalizer localizer, IUserCollection users, IRoleCollection roles)
        {
            base.SetReferences(localizer);
            _users = users;
            _roles = roles;
        }

        /// <summary>
        /// Matches by ID rather than by reference, so a role instance loaded by another context
        /// still counts. A null role, or a null entry in the user's roles, never matches.
        /// </summary>
        public bool IsInRole(Role role)
        {
            if (role == null)
            {
                return false;
            }
            foreach (var userRole in UserRoles)
            {
                if (userRole != null && userRole.ID == role.ID)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An ID that the role collection doesn't know is ignored without error.
        /// </summary>
        public void AddRole(Guid roleID)
        {
            Role role = _roles[roleID];
            if (role != null)
            {
                Roles.Add(role);
            }
        }

        /// <summary>
        /// Only the Everyone role is refused. If the role collection has no Everyone role, any role
        /// is refused with CantRemoveEveryone.
        /// </summary>
        public RemoveRoleStatus CanRemoveRole(Role role)
        {
            var everyoneRole = _roles[SpecialNames.EveryoneRoleName];
            if (everyoneRole == null)
            {
                return RemoveRoleStatus.CantRemoveEveryone;
            }

            var everyoneRoleID = everyoneRole.ID;

            if (role.ID == everyoneRoleID)
            {
                return RemoveRoleStatus.CantRemoveEveryone;
            }

            return RemoveRoleStatus.Success;
        }

        /// <summary>
        /// The new hash replaces the old one in memory before the save. The result is whatever
        /// UserCollection.SaveItem returns, which is false when the current user may not save this
        /// user.
        /// </summary>
        public bool ChangePassword(string oldPassword, string newPassword)
        {
            if (!VerifyPassword(oldPassword))
            {
                return false;
            }

            SetPlainTextPassword(newPassword);
            return _users.SaveItem(this);
        }

        /// <summary>
        /// The stored value is a two-character prefix followed by the hash. Prefix 31 uses the
        /// verification overload without a named algorithm. Any other prefix, including 30 from
        /// SetPlainTextPassword, uses SHA256. An empty or one-character value, such as from a user
        /// imported with a blank password, fails without any hash check.
        /// </summary>
        public bool VerifyPassword(string testPassword)
        {
            bool correct;

            if (Password == null || Password.Length < 2)
            {
                return false;
            }

            if (Password.Substring(0, 2) == OLD_HASH_LEAD.ToString())
            {
                correct = HashFunctions.VerifyHash(testPassword, Password.Substring(2));
            }
            else
            {
                correct = HashFunctions.VerifyHash(testPassword, "SHA256", Password.Substring(2));
            }

            return correct;
        }

        /// <summary>
        /// Resetting the token and timestamp means a token issued before this change can no longer
        /// validate, since the time since DateTime.MinValue is far over one hour.
        /// </summary>
        public void SetPlainTextPassword(string password)
        {
            string newHashedPassword = HashFunctions.ComputeHash(password, "SHA256");
            _password = HASH_LEAD.ToString() + newHashedPassword;
            _resettoken = string.Empty;
            _requesttimestamp = DateTime.MinValue;
        }

        /// <summary>
        /// Stores the value unchanged, so it must already carry the two-character prefix that
        /// VerifyPassword expects.
        /// </summary>
        public void SetHashedPassword(string password)
        {
            _password = password;
        }

        /// <summary>
        /// Replaces any earlier token. The timestamp uses local time, matching the comparison in
        /// ValidatePasswordResetToken.
        /// </summary>
        public string GeneratePasswordResetToken()
        {
            var token = System.Guid.NewGuid();
            this._resettoken = token.ToString();
            this._requesttimestamp = DateTime.Now;
            return token.ToString();
        }

        /// <summary>
        /// Valid only when less than one hour has passed and the text matches exactly: a token
        /// requested 59 minutes ago passes, one requested 60 minutes ago fails. Any failure clears
        /// the token, so one wrong guess also cancels the pending reset. A successful check leaves
        /// the token in place.
        /// </summary>
        public bool ValidatePasswordResetToken(string token)
        {
            if ((DateTime.Now - this._requesttimestamp).TotalHours < 1 && token == _resettoken)
            {
                return true;
            }
            
            this._requesttimestamp = DateTime.MinValue;
            this._resettoken = string.Empty;
            return false;
        }

        /// <summary>
        /// Compares tenants by ID, so different instances of the same tenant match.
        /// </summary>
        public bool HasTenant(Tenant tenant)
        {
            if (tenant == null)
            {
                return false;
            }

            return Tenants.Any(x => x.ID == tenant.ID);
        }

        /// <summary>
        /// Each ID must be present; an empty list returns true, because All over no elements is
        /// true.
        /// </summary>
        public bool HasTenants(List<Guid> tenantIDs)
        {
            return tenantIDs.All(x => HasTenant(x));
        }

        public bool HasTenant(Guid tenantID)
        {
            return Tenants.Any(x => x.ID == tenantID);
        }
    }

    /// <summary>
    /// Keyed collection of users backed by the application context. Its delete and save rules
    /// depend on the current user, whose name comes from the delegate in the context settings.
    /// </summary>
    public class UserCollection : BaseKeyedCollection<User>, IUserCollection
    {
        private readonly ITenantCollection _tenants;
        private readonly IRoleCollection _roles;
        private readonly IDbContextFactory<DrasaLioAppContext> _dbContextFactory;
        private readonly ILocalizer _localizer;
        private readonly IProjectSettings _projsettings;
        private readonly Func<string> _getCurrentUserName;

        /// <summary>
        /// Resolved anew on each call through the delegate and the string indexer, so it reflects
        /// whoever is current at that moment. Returns null when there is no delegate or the name is
        /// empty.
        /// </summary>
        private User _currentUser()
        {
            string currentUserName = _getCurrentUserName != null ? _getCurrentUserName() : "";
            User u = null;
            if (!String.IsNullOrEmpty(currentUserName))
            {
                u = this[currentUserName];
            }

            return u;
        }

        public UserCollection(ILocalizer localizer,
                              ITenantCollection tenants,
                              IRoleCollection roles,
                              IProjectSettings projsettings,
                              IUserContextSettings context,
                              IDbContextFactory<DrasaLioAppContext> dbContextFactory)
        {
            _getCurrentUserName = context.CurrentUser;
            _tenants = tenants;
            _roles = roles;
            _projsettings = projsettings;
            _localizer = localizer;
            _dbContextFactory = dbContextFactory;
        }

        /// <summary>
        /// Same order as the tenant collection: clear, import legacy users only when the store has
        /// none and a connection is given, then load every user with tenants and roles included.
        /// </summary>
        public void LoadCollection(IDbConnection conn = null)
        {
            Clear();
            using (var ctx = _dbContextFactory.CreateDbContext())
            {

                if (!ctx.Users.Any() && conn != null)
                {
                    LoadLegacyCollection(conn);
                }

                var users = ctx.Users.Include(x => x.Tenants).Include(x => x.Roles);
                foreach (User u in users)
                {
                    // Related tenants and roles get the localizer before the user is added. The
                    // user then gets the references that AddRole, CanRemoveRole and ChangePassword
                    // need.
                    if (u.Tenants != null)
                    {
                        u.Tenants.ForEach(x => x.SetReferences(_localizer));
                    }

                    if (u.UserRoles != null)
                    {
                        u.UserRoles.ForEach(x => x.SetReferences(_localizer));
                    }

                    Add(u);
                    u.SetReferences(_localizer, this, _roles);
                }


            }
        }
        protected override User CreateItem()
        {
            return new User();
        }

        /// <summary>
        /// Reads the legacy column layout. The password column holds a stored hash with its prefix;
        /// a blank one leaves the default empty password, which VerifyPassword rejects. Any
        /// exception while reading LastLogin is swallowed and leaves it null.
        /// </summary>
        private void Deserialize(IDataReader reader, User item)
        {
            item.ID = Guid.Parse(reader.GetString(0));
            item.Name = reader.GetString(1);

            string password = reader.GetString(2);

            if (!String.IsNullOrWhiteSpace(password))
            {
                item.SetHashedPassword(password);
            }

            item.Active = reader.GetBoolean(3);

            item.LicenseType = (UserLicenseType)reader.GetInt32(4);
            try
            {
                item.LastLogin = reader.GetDateTime(5);
            }
            catch
            {
            }

            // Column 6 holds a single tenant ID and column 8 a comma-separated list. Both are
            // merged, skipping tenants already present: for example, column 6 = A and column 8 =
            // "A,B" gives tenants A and B.
            var tenantid = reader.GetValue(6).ToString();

            if (!String.IsNullOrWhiteSpace(tenantid))
            {


                Guid tenantGuid = Guid.Parse(tenantid);

                item.Tenants.Add(_tenants[tenantGuid]);
            }

            item.Email = reader.GetValue(7).ToString();

            var tenants = reader.GetValue(8).ToString();

            if (!String.IsNullOrWhiteSpace(tenants))
            {

                foreach (var tenant in tenants.Split(',')) {
                    Guid tenantGuid = Guid.Parse(tenant);
                    if (!item.Tenants.Contains(_tenants[tenantGuid]))
                    {
                        item.Tenants.Add(_tenants[tenantGuid]);
                    }
                }
            }

            // Column 9 holds the two-factor key encrypted with GetKey; only the decrypted text is
            // kept on the user.
            var psk = reader.GetValue(9).ToString();
            if (!String.IsNullOrWhiteSpace(psk))
            {
                var pskDecrypted = StringFunctions.DecryptString(psk, GetKey());
                item.TwoFactorAuthPSK = pskDecrypted;
            }
        }

        /// <summary>
        /// Writes the legacy layout. The single Tenant column is always DBNull, and all tenants go
        /// comma-separated into Tenants, the form that Deserialize merges back. The two-factor key
        /// is encrypted with the same GetKey value that Deserialize uses, or sent as an empty
        /// string.
        /// </summary>
        private void Serialize(IDbCommand command, User item)
        {
            DataFunctions.AddParameterWithValue(command, "Name", item.Name);
            DataFunctions.AddParameterWithValue(command, "Password", item.Password);
            DataFunctions.AddParameterWithValue(command, "Active", item.Active);
            DataFunctions.AddParameterWithValue(command, "LicenseType", (int)item.LicenseType);
            DataFunctions.AddParameterWithValue(command, "LastLogin", item.LastLogin);

            DataFunctions.AddParameterWithValue(command, "Tenant", DBNull.Value);
            DataFunctions.AddParameterWithValue(command, "Email", item.Email);

            if (item.Tenants.Count > 0)
            {
                var tenantString = string.Join(",", item.Tenants.Select(y => y.ID.ToString()));
                DataFunctions.AddParameterWithValue(command, "Tenants", tenantString);
            }
            else
            {
                DataFunctions.AddParameterWithValue(command, "Tenants", DBNull.Value);
            }

            if (!String.IsNullOrWhiteSpace(item.TwoFactorAuthPSK))
            {
                DataFunctions.AddParameterWithValue(command, "TwoFactorPSK", StringFunctions.EncryptString(item.TwoFactorAuthPSK, GetKey()));
            }
            else
            {
                DataFunctions.AddParameterWithValue(command, "TwoFactorPSK", string.Empty);
            }

        }

        /// <summary>
        /// Runs before Deserialize in the legacy import, so each imported user gets Everyone even
        /// when the legacy role table lacks it.
        /// </summary>
        protected override void SetItemProperties(User item)
        {
            item.SetReferences(_localizer, this, _roles);

            if (!item.IsInRole(_roles[SpecialNames.EveryoneRoleName]))
            {
                item.Roles.Add(_roles[SpecialNames.EveryoneRoleName]);
            }
        }

        /// <summary>
        /// A user can't be removed when it is missing from this collection, when it is the current
        /// user, or when it is the last administrator.
        /// </summary>
        private bool CanRemoveItem(User item)
        {
            if ((item == null) || (!Contains(item)))
            {
                return false;
            }

            if (_currentUser() != null && _currentUser().ID == item.ID)
            {
                return false;
            }

            if (IsLastAdminUser(item))
            {
                return false;
            }

            return true;
        }

        private bool CanSaveItem(User item)
        {
            // Can the current user save the item?  Yes, do not prevent them.
            // Can't the current user save the item?  List out all of the tenants that the current user has, and the input item, see if there is any overlap.
            //   If there is no overlap, do not allow the save.
            // If there is no current user, allow.

            if (_projsettings != null && _projsettings.SupportTenants &&
                _currentUser() != null && !_currentUser().IsInRole(_roles[SpecialNames.AdministratorRoleName]))
            {
                // Example: a current user in tenants A and B may save a target in B and C; a
                // target with no tenants has no overlap and is refused.
                var currentUserTenants = _currentUser().Tenants.Select(x => x.ID).ToList();

                var itemTenants = item.Tenants.Select(x => x.ID).ToList();

                var common = currentUserTenants.Intersect(itemTenants);


                if (!common.Any())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True when the user holds Administrator and exactly one non-SYSTEM user in the collection
        /// does. With two administrators, either one may be removed. Roles are compared by ID
        /// through IsInRole.
        /// </summary>
        public bool IsLastAdminUser(User item)
        {
            bool thisIsAdmin = item.IsInRole(_roles[SpecialNames.AdministratorRoleName]);
            bool otherAdmins = this.Count(u => u.Name != "SYSTEM" && u.IsInRole(_roles[SpecialNames.AdministratorRoleName])) == 1;

            return (thisIsAdmin && otherAdmins);
        }

        /// <summary>
        /// Imports the users from the legacy tables and then assigns their roles
        /// from the legacy UserRoles table, storing the result in the application database.
        /// </summary>
        /// <param name="conn"></param>

        private void LoadLegacyCollection(IDbConnection conn)
        {
            LoadLegacyUserCollection(conn);

            Role role;

            // One parameterized command is reused for every user, changing only the UserID value.
            // The users come from the application store, which LoadLegacyUserCollection has just
            // filled.
            using (IDbCommand command = conn.CreateCommand())
            {
                command.CommandText = "select RoleID from UserRoles where UserID=@UserID";

                IDataParameter param = command.CreateParameter();
                param.ParameterName = "UserID";
                command.Parameters.Add(param);
                using (var ctx = _dbContextFactory.CreateDbContext())
                {
                    IDataReader reader;

                    foreach (User u in ctx.Users.Include(x => x.Roles))
                    {
                        u.SetReferences(_localizer, this, _roles);
                        param.Value = u.ID.ToString();
                        reader = command.ExecuteReader();
                        using (reader)
                        {
                            while (reader.Read())
                            {
                                string roleString = reader.GetString(0);
                                role = _roles[Guid.Parse(roleString)];
                                if (role != null)
                                {
                                    if (!u.Roles.Any(x => x.ID == role.ID))
                                    {
                                        // Attach marks the role as an existing row, so SaveChanges
                                        // links it instead of inserting a new role. Roles the user
                                        // already has are skipped.
                                        ctx.Roles.Attach(role);
                                        u.Roles.Add(role);
                                    }
                                }
                            }
                            // Each user is saved as soon as its roles have been read.
                            ctx.Users.Update(u);
                            ctx.SaveChanges();
                        }
                        if (u.Roles.Contains(_roles[SpecialNames.AdministratorRoleName]) && u.Roles.Contains(_roles[SpecialNames.TenantAdministratorRoleName]))
                        {
                            // If a user somehow gets to have admin role, remove tenant admin role from the user,
                            // Admin basically contains Tenant Admin functionality
                            u.Roles.Remove(_roles[SpecialNames.TenantAdministratorRoleName]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as the tenant import. A user whose name matches a stored one, ignoring
        /// case, is not inserted, so legacy rows repeating a name yield one user.
        /// </summary>
        private void LoadLegacyUserCollection(IDbConnection conn)
        {
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }

            string tableName = "Users";
            using (IDbCommand command = conn.CreateCommand())
            {
                User item;

                command.CommandText = "select * from " + tableName;
                try
                {
                    IDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        item = CreateItem();
                        item.Loading = true;
                        SetItemProperties(item);
                        try
                        {
                            Deserialize(reader, item);
                        }
                        catch (Exception e)
                        {
                            string errMsg = "Error deserializing user ";
                            if (String.IsNullOrWhiteSpace(item.Name))
                            {
                                errMsg += item.ID.ToString();
                            }
                            else
                            {
                                errMsg += item.Name + "(" + item.ID.ToString() + ")";
                            }
                            errMsg += " in " + this.GetType().Name + ": " + e.ToString();
                            throw new DataException(errMsg, e);
                        }

                        using (var ctx = _dbContextFactory.CreateDbContext())
                        {
                            if (!ctx.Users.Any(x => x.Name.ToUpper() == item.Name.ToUpper()))
                            {
                                // Roles and tenants are attached as existing rows, so adding the
                                // user creates only the user and its links.
                                foreach (var ur in item.UserRoles)
                                {
                                    ctx.Roles.Attach(ur);
                                }
                                foreach (var t in item.Tenants)
                                {
                                    ctx.Tenants.Attach(t);
                                }
                                ctx.Users.Add(item);
                                ctx.SaveChanges();
                            }
                        }
                        item.Loading = false;
                    }
                    reader.Close();
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// No current user sees nobody. An Administrator sees everyone but SYSTEM. With tenants
        /// enabled, a Tenant Administrator sees non-SYSTEM users who share a tenant and aren't
        /// Administrators. Anyone else sees all non-SYSTEM non-Administrators. The Administrator
        /// test on listed users matches role names, unlike IsInRole, which matches IDs.
        /// </summary>
        public List<User> GetAvailableUsers()
        {
            if (_currentUser() == null)
            {
                return new List<User>();
            }
            if (_currentUser().IsInRole(_roles[SpecialNames.AdministratorRoleName]))
            {
                return this.Where(x => x.Name != "SYSTEM").ToList();
            }
            else if (_projsettings.SupportTenants && _currentUser().IsInRole(_roles[SpecialNames.TenantAdministratorRoleName]))
            {
                return this.Where(x =>
                {
                    if (x.Name != "SYSTEM")
                    {
                        // make sure the user is in a common tenant AND NOT an admin
                        if (_currentUser().Tenants.Select(a => a.ID).ToList().Intersect
                            (x.Tenants.Select(b => b.ID).ToList()).Any())
                        {
                            return !x.Roles.Any(c => c.Name == SpecialNames.AdministratorRoleName);
                        }
                    }

                    return false;

                }).ToList();
            }
            else
            {
                return this.Where(x => (x.Name != "SYSTEM" && !x.Roles.Any(a => a.Name == SpecialNames.AdministratorRoleName))).ToList();
            }
        }

        /// <summary>
        /// The key for the two-factor secret is the executing assembly's Guid attribute. If reading
        /// it fails, for example because no such attribute exists, the fixed default string is
        /// used. Serialize and Deserialize both call this, so they always use the same key.
        /// </summary>
        private static string GetKey()
        {
            Assembly currAssembly = Assembly.GetExecutingAssembly();
            string key = "ENCRYPTION-KEY-PLACEHOLDER";
            try
            {
                key = ((GuidAttribute)currAssembly.GetCustomAttributes(typeof(GuidAttribute), true)[0]).Value;
            }
            catch (Exception)
            {
            }
            return key;
        }

        /// <summary>
        /// Routes removal through DeleteItem, so the removal checks and database delete apply.
        /// </summary>
        public override bool Remove(User item)
        {
            return DeleteItem(item);
        }

        /// <summary>
        /// CanRemoveItem decides first. The stored row is found by UId and loaded with its roles
        /// and tenants so the context tracks the links being removed. If no stored row exists, only
        /// the in-memory entry is removed.
        /// </summary>
        public bool DeleteItem(User item)
        {
            if (CanRemoveItem(item))
            {
                if ((item == null) || (!Contains(item)))
                {
                    return false;
                }
                using (var ctx = _dbContextFactory.CreateDbContext())
                {
                    var currentItem = ctx.Users.Include(x=>x.Roles).Include(x => x.Tenants)
                                                .FirstOrDefault(x=>x.UId == item.UId);

                    if(currentItem != null)
                    {
                        ctx.Users.Remove(currentItem);
                        ctx.SaveChanges();
                    }
                }
                return base.Remove(item);
            }
            else
            {
                return false;
            }
        }

        public bool DeleteItem(string ID)
        {
            User item = this[ID];

            if (item == null)
            {
                return false;
            }

            return DeleteItem(item);
        }

        /// <summary>
        /// A refused save returns false without touching the store. An existing row is updated in
        /// place, and a new user is added.
        /// </summary>
        public bool SaveItem(User item)
        {
            if (CanSaveItem(item))
            {
                using(var ctx = _dbContextFactory.CreateDbContext())
                {
                    var currentItem = ctx.Users.Find(item.UId);
                    if (currentItem != null)
                    {
                        currentItem.SetReferences(_localizer, this, _roles);

                        foreach (var navigation in ctx.Entry(currentItem).Navigations)
                        {
                            // Load the current item of each navigation collection.
                            navigation.Load();
                        }

                        // Copies scalar values from the given user onto the tracked one. The
                        // tenant and role collections are then merged by UId through the context's
                        // MergeCollections rather than replaced.
                        ctx.Entry(currentItem).CurrentValues.SetValues(item);

                        ctx.MergeCollections(currentItem.Tenants, item.Tenants, x => x.UId);
                        ctx.MergeCollections(currentItem.Roles, item.Roles, x => x.UId);
                    }
                    else
                    {
                        // For a new user, tenants and roles are rebuilt through MergeCollections
                        // into fresh lists before the add, instead of adding the given related
                        // objects directly.
                        var itemTenants = item.Tenants;
                        item.Tenants = new List<Tenant>();
                        ctx.MergeCollections(item.Tenants, itemTenants, x => x.UId);

                        var itemRoles = new List<Role>();
                        ctx.MergeCollections(itemRoles, item.Roles, x => x.UId);

                        item.UserRoles = itemRoles;

                        ctx.Users.Add(item);
                    }

                    ctx.SaveChanges();
                    return true;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
