using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations.Schema;
using DrasaLio.Library;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Security;
using DrasaLio.Localization;

namespace DrasaLio.DataDictionary
{
    public class DataGroup:MetaDataObject, IDataGroup
    {
        private ISecurity _security;

        private Guid _defaultTable;
        public Guid DefaultTable { get { return _defaultTable; } set { if (_defaultTable != value) { _defaultTable = value; OnPropertyChanged("DefaultTable"); } } }

        private Guid _defaultAppView;
        public Guid DefaultAppView { get { return _defaultAppView; } set { if (_defaultAppView != value) { _defaultAppView = value; OnPropertyChanged("DefaultAppView"); } } }

        public string DisplayCaption { get { if (_localizer != null) { return _localizer.LanguageResources[Name]; } else { return Name; } } }

        [DontAutomaticallyTest]
        [NotMapped()]
        public List<Permission> Permissions
        {
            get
            {
                List<Permission> permissions;
                if (_security != null)
                {
                    var resourcepermissions = _security.GetPermissionsForResource("Data group: " + Name, ID.ToString(), true);

                    permissions = new List<Permission>();

                    permissions.AddRange(resourcepermissions.Select(x => x));
                }
                else
                {
                    permissions = new List<Permission>();
                }

                return permissions;
            }
        }

        public void AddPermission(Permission permission)
        {
            _security?.SetResourcePermission("Data group: " + Name, ID.ToString(), permission.Role, permission.Access, false);
        }

        public void RemovePermission(Permission permission)
        {
            _security.RemoveResourcePermission(ID.ToString(), permission.Role);
        }

        public bool CanUserAccess()
        {
            bool retval;
            if (_security == null || _security.CurrentUser == null)
            {
                retval = true;
            }
            else
            {
                retval = _security.GetCurrentUserAccessToResource(ID.ToString(), Name, AccessRights.Full) == AccessRights.Full;
            }

            return retval;
        }

        public void SetReferences(ILocalizer localizer,IEvaluatorFactory<string> evaluatorfactory, ISecurity security)
        {
            _security = security;

            base.SetReferences(localizer, evaluatorfactory);
        }
    }
}
