/*
 * Represents a persisted tag with an integer database key, an optional parent tag found by its
 * GUID string, and permissions held by an ISecurity reference. SetReferences has to supply that
 * reference before permission reads, permission changes and access checks use real data. Without
 * it, Permissions is empty, AddPermission does nothing and CanUserAccess grants access. The tag
 * whose ID is ALL_REPORTS_TAG_ID is handled specially: it is always accessible, it reports Full
 * rights for the Everyone role, and requests to add or remove its permissions are ignored.
 */
using System;
using System.Linq;
using DrasaLio.Collections;
using DrasaLio.Security;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DrasaLio.ReportEngine
{
    public class Tag : BaseNamedItemPersistent, ITag
    {
        //Useful ID of Everyone/AllReports tag
        public static readonly Guid ALL_REPORTS_TAG_ID = new Guid("BF2B9420-B7E1-4151-9B3B-7CE21FE9320B");

        /// <summary>
        /// Assigned only through SetReferences; while it is null, Permissions is empty and
        /// CanUserAccess returns true.
        /// </summary>
        internal ISecurity _security = null;
        /// <summary>
        /// ParentTag reads this to resolve ParentTagID, so it must be assigned before that getter
        /// runs while a parent ID is set and nothing is cached yet.
        /// </summary>
        internal TagCollection _tags;
        private ITag _parentTag = null;

        [Key]
        public int UId { get; set; }
        public string? ParentTagID { get; set; }

        [NotMapped]
        public ITag? ParentTag {
            get {
                // Resolves the parent once and caches it. A non-GUID ParentTagID makes Guid.Parse
                // throw. After caching, a write through SetParentTagID alone does not replace the
                // cached tag; only the ParentTag setter does.
                if (_parentTag == null && !String.IsNullOrWhiteSpace(this.ParentTagID) )
                {
                    _parentTag = _tags[Guid.Parse(ParentTagID)];
                }
                return _parentTag;
            }
            set
            {
                // Keeps the cached object and the persisted string ID in step, storing the ID in
                // Guid's default string form so Guid.Parse can read it back.
                _parentTag = value;
                if (value == null)
                {
                    this.ParentTagID = null;
                }
                else
                {
                    this.ParentTagID = value.ID.ToString();
                }
            }
        }
        public string? Expression { get; set; }
        public bool Internal { get; set; }
        public Tenant? Tenant { get; set; }

        public Tag()
        {
            this.Internal = false;
        }

        public void SetReferences(ISecurity security)
        {
            this._security = security;
        }

        [NotMapped]
        public ReadOnlyObservableCollection<Permission> Permissions
        {
            get
            {
                ReadOnlyObservableCollection<Permission> allPermissions;
                if (_security != null)
                {
                    // The resource is addressed by the name "Tag: " plus the tag name and by the
                    // ID string; AddPermission uses the same pair.
                    var tempPermissions = _security.GetPermissionsForResource("Tag: " + this.Name, this.ID.ToString(), true);
                    // The Everyone/Full entry appears only in the returned list and is never
                    // written through SetResourcePermission.
                    if (this.ID == ALL_REPORTS_TAG_ID)
                    {
                        tempPermissions.Add(new Permission(_security.EveryoneRole, AccessRights.Full));
                    }
                    // Each read builds a new read-only wrapper over a copied list, so callers
                    // cannot change permissions through it, and later changes show up only on the
                    // next read.
                    allPermissions = new ReadOnlyObservableCollection<Permission>(new ObservableCollection<Permission>(tempPermissions));
                }
                else
                {
                    allPermissions = new ReadOnlyObservableCollection<Permission>(new ObservableCollection<Permission>());
                }
                return allPermissions;
            }
        }

        /// <summary>
        /// Adds a permission to this tag
        /// </summary>
        public void AddPermission(Permission permission)
        {
            // Skipped for the all-reports tag so that its rights stay the computed Everyone/Full
            // set; with no security reference the call does nothing.
            if (this.ID != ALL_REPORTS_TAG_ID)
            {
                _security?.SetResourcePermission("Tag: " + this.Name, this.ID.ToString(), permission.Role, permission.Access, false);
            }
        }
        /// <summary>
        /// Removes a permission from this tag
        /// </summary>
        public void RemovePermission(Permission permission)
        {
            if (this.ID != ALL_REPORTS_TAG_ID)
            {
                _security.RemoveResourcePermission(this.ID.ToString(), permission.Role);
            }
        }
        

        public bool CanUserAccess()
        {
            // The all-reports tag bypasses both the rights check and the tenant check.
            if (this.ID == ALL_REPORTS_TAG_ID) return true;

            bool canAccess;
            if (_security == null || _security.CurrentUser == null)
            {
                canAccess = true;
            }
            else
            {
                // Only an exact Full result grants access; any lesser right denies it.
                canAccess = (this._security.GetCurrentUserAccessToResource(this.ID.ToString(), this.Name, AccessRights.Full) == AccessRights.Full);
            }

            // The tenant rule can override the rights result. For example, a user with Full rights
            // whose tenants do not include this tag's tenant gets false unless they are in the
            // administrator role, and an administrator outside the tenant gets true.
            if (Tenant != null)
            {
                if (_security?.CurrentUser != null && !_security.CurrentUser.Tenants.Select(x=>x.ID).ToList()
                        .Contains(Tenant.ID))
                {
                    canAccess = _security.CurrentUser.IsInRole(_security.AdministratorRole);
                }
            }
            return canAccess;
        }



        /// <summary>
        /// Only the string ID changes; a parent already cached in _parentTag is still returned by
        /// ParentTag.
        /// </summary>
        public void SetParentTagID(string tagID)
        {
            this.ParentTagID = tagID;
        }
    }
}
