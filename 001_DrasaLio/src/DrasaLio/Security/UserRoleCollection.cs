using System;
using System.Linq;
using System.Collections.ObjectModel;

namespace DrasaLio.Security
{
    public class UserRoleCollection : Collection<Role>, IUserRoleCollection
    {
        private readonly User _user;

        internal UserRoleCollection(User user)
        {
            _user = user;
        }

        protected override void InsertItem(int index, Role item)
        {
            if (!this.Contains(item))
                base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            Role role = this[index];
            switch (_user.CanRemoveRole(role))
            {
                case RemoveRoleStatus.CantRemoveEveryone:
                    throw new InvalidOperationException("The Everyone role cannot be removed.");
                case RemoveRoleStatus.CantRemoveLastAdmin:
                    throw new InvalidOperationException("The Administrator role cannot be removed from the last user in that role.");
            }
            base.RemoveItem(index);
        }
    }
}
