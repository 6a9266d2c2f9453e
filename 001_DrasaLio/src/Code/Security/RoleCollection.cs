/*
 * Keeps an in-memory keyed set of roles in step with the database through an Entity Framework Core
 * context factory. LoadCollection clears the set, imports rows from an older "Roles" table over a
 * raw connection when the EF roles table is empty and a connection is given, then adds every
 * stored role with its tenant loaded. Each save or delete opens a short-lived context and writes
 * the change before the in-memory set is touched. Internal or metadata roles cannot be removed
 * through Remove or DeleteItem, and metadata roles are never saved.
 */
using DrasaLio.Collections;
using DrasaLio.Library;
using DrasaLio.Localization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DrasaLio.Security
{
    public class RoleCollection : BaseKeyedCollection<Role>, IRoleCollection
    {
        private readonly ITenantCollection _tenants;
        private readonly IDbContextFactory<DrasaLioAppContext> _dbContextFactory;
        private readonly ILocalizer _localizer;

        public RoleCollection(ILocalizer localizer, ITenantCollection tenants,
            IDbContextFactory<DrasaLioAppContext> dbContextFactory)
        {
            _tenants = tenants;
            _dbContextFactory = dbContextFactory;
            _localizer = localizer;
        }

        public void LoadCollection(IDbConnection conn = null)
        {
            // Clearing first means a repeated load replaces the contents instead of adding
            // duplicates.
            Clear();
            using (var context = _dbContextFactory.CreateDbContext())
            {
                // The legacy import only writes rows to the EF table; the roles reach this
                // collection through the loop below, which reads them back. Once any row exists
                // the import is skipped, so it runs at most until the first roles are stored.
                if (!context.Roles.Any() && conn != null)
                {
                    // Load legacy
                    LoadLegacyCollection(conn);
                }

                // Include loads each role's tenant with it, so the tenant's references can be set
                // before the role is added.
                foreach (var role in context.Roles
                    .Include(r => r.Tenant)
                    )
                {
                    if (role.Tenant != null)
                    {
                        role.Tenant.SetReferences(_localizer);
                    }
                    Add(role);
                    role.SetReferences(_localizer);
                }
            }
        }

        private void LoadLegacyCollection(IDbConnection conn)
        {
            // An already open connection is used as is, and the connection is not closed here.
            if (conn.State != ConnectionState.Open)
                conn.Open();

            string tableName = "Roles";
            using (IDbCommand cmd = conn.CreateCommand())
            {
                // Deserialize reads columns by position, so the table's columns must come in the
                // order ID, Name, Internal, tenant.
                cmd.CommandText = "select * from " + tableName;

                try
                {
                    Role item;
                    var reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        item = CreateItem();
                        // Loading stays true while the row is read and saved, and is reset only
                        // after the save succeeds.
                        item.Loading = true;
                        SetItemProperties(item);

                        try
                        {
                            Deserialize(reader, item);
                        }
                        catch (Exception ex)
                        {
                            // For a role with a blank name the message names only its ID,
                            // otherwise "Name(ID)", followed by the runtime type name and the full
                            // exception text.
                            string errMessage = "Error deserializing role ";
                            if (string.IsNullOrWhiteSpace(item.Name))
                            {
                                errMessage += item.ID.ToString();
                            }
                            else
                            {
                                errMessage += item.Name + "(" + item.ID.ToString() + ")";
                            }
                            errMessage += " in " + this.GetType().Name + ": " + ex.ToString();
                            throw new DataException(errMessage, ex);
                        }

                        // Each row gets its own context and SaveChanges, so a failure on a later
                        // row leaves the earlier rows already stored.
                        using (var context = _dbContextFactory.CreateDbContext())
                        {
                            if (item.Tenant != null)
                            {
                                // Attaching the tenant makes EF treat it as an existing row rather
                                // than inserting a new tenant with the role.
                                context.Attach(item.Tenant);
                            }
                            context.Roles.Add(item);
                            context.SaveChanges();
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

        protected override Role CreateItem()
        {
            return new Role();
        }

        protected override void SetItemProperties(Role item)
        {
            item.SetReferences(_localizer);
        }

        private bool CanRemoveItem(Role item)
        {
            bool canRemove = true;

            if (item == null || !Contains(item))
            {
                canRemove = false;
            }
            else if (item.Internal)
            {
                canRemove = false;
            }
            else if (item.MetaData)
            {
                canRemove = false;
            }

            return canRemove;
        }

        /// <summary>
        /// An exact key lookup is tried first, then a case-insensitive match on Name or
        /// DisplayName. For example, "admin" finds a role named "Admin" when the key lookup returns
        /// null.
        /// </summary>
        public override Role this[string name]
        {
            get
            {
                Role item = base[name];
                if (item == null)
                {
                    string nameUpper = name.ToUpper();
                    item = (from r in this
                            where r.Name.ToUpper() == nameUpper ||
                                r.DisplayName.ToUpper() == nameUpper
                            select r).FirstOrDefault();
                }

                return item;
            }
        }

        /// <summary>
        /// The role is added only to the collection; it reaches the database only through SaveItem.
        /// </summary>
        public Role New(string name, Guid ID, bool builtIn)
        {
            Role item = new Role(name, ID);
            item.Internal = builtIn;
            Add(item);
            return item;
        }

        private void Deserialize(IDataReader reader, Role item)
        {
            // Column 0 must hold a GUID string; Guid.Parse throws otherwise, and the caller wraps
            // that in a DataException.
            item.ID = Guid.Parse(reader.GetString(0));
            item.Name = reader.GetString(1);
            item.Internal = reader.GetBoolean(2);

            // A null or blank tenant column leaves Tenant unset; otherwise the tenant is looked up
            // by its parsed ID in the tenant collection.
            object tenantID = reader.GetValue(3);
            if (tenantID is not DBNull &&
                !string.IsNullOrWhiteSpace(tenantID.ToString()))
            {
                Guid id = Guid.Parse(tenantID.ToString());
                item.Tenant = _tenants[id];
            }
        }

        /// <summary>
        /// Adds Name, Internal and Tenant parameters; the tenant goes in as its ID string, or
        /// DBNull when there is none. No ID parameter is added.
        /// </summary>
        private void Serialize(IDbCommand command, Role item)
        {
            DataFunctions.AddParameterWithValue(command, "Name", item.Name);
            DataFunctions.AddParameterWithValue(command, "Internal", item.Internal);
            if (item.Tenant != null)
            {
                DataFunctions.AddParameterWithValue(command, "Tenant", item.Tenant.ID.ToString());
            }
            else
            {
                DataFunctions.AddParameterWithValue(command, "Tenant", DBNull.Value);
            }
        }

        private bool CanSaveItem(Role item)
        {
            return !item.MetaData;
        }

        /// <summary>
        /// Removal goes through DeleteItem, so it also deletes the database row and keeps the
        /// internal and metadata rules.
        /// </summary>
        public override bool Remove(Role item)
        {
            return DeleteItem(item);
        }

        public bool DeleteItem(Role item)
        {
            if (CanRemoveItem(item))
            {
                if (item == null || !this.Contains(item))
                {
                    return false;
                }

                // The database row is deleted before the in-memory removal, so if SaveChanges
                // throws, the role stays in the collection.
                using (var context = _dbContextFactory.CreateDbContext())
                {
                    context.Roles.Remove(item);
                    context.SaveChanges();
                }

                return base.Remove(item);
            }

            return false;
        }

        public bool DeleteItem(string ID)
        {
            // Looks the role up through the indexer, so a key or a case-insensitive name or
            // display name match will do.
            Role role = this[ID];
            if (role == null)
            {
                return false;
            }

            return DeleteItem(role);
        }

        public bool SaveItem(Role item)
        {
            // Metadata roles return false without opening a context.
            if (CanSaveItem(item))
            {
                using (var context = _dbContextFactory.CreateDbContext())
                {
                    context.Update(item);
                    context.SaveChanges();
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
