/*
 * TenantModel copies a tenant's data source, ID, name, tenant ID and licence limit in its
 * constructor, and writes the same five values back in SetModelProperties. ModelType holds the
 * runtime class name. Theme pairs a name with a primary stylesheet and an optional extra one.
 */
using DrasaLio.Security;
using System.ComponentModel.DataAnnotations;

namespace DrasaLio.Web
{
    public class TenantModel
    {
        public TenantModel()
        {
            ModelType = GetType().Name;
        }
        public TenantModel(Tenant tenant)
        {
            ModelType = GetType().Name;
            DataSource = tenant.DataSource;
            ID = tenant.ID;
            Name = tenant.Name;
            TenantID = tenant.TenantID;
            LicenseLimit = tenant.LicenseLimit;
        }

        public void SetModelProperties(Tenant tenant)
        {
            tenant.DataSource = DataSource;
            tenant.ID = ID;
            tenant.Name = Name;
            // TenantID is typed object, and the null-forgiving operator does not stop a null from
            // being written to the tenant.
            tenant.TenantID = TenantID!;
            tenant.LicenseLimit = LicenseLimit;
        }
        public string DataSource { get; set; }
        public Guid ID { get; set; }
        public string Name { get; set; }
        public object TenantID { get; set; }
        public int LicenseLimit { get; set; }
        public string ModelType { get; set; }
    }
    
    public class Theme
    {
        public string Name { get; set; }
        public string PrimaryStylesheet { get; set; }
        public string ExtraStyleSheet { get; set; }

        public Theme()
        {
        }

        /// <summary>
        /// files must hold at least one entry, or files[0] throws IndexOutOfRangeException. A
        /// second entry becomes ExtraStyleSheet, and any further entries are ignored.
        /// </summary>
        public Theme(string name, params string[] files)
        {
            Name = name;
            PrimaryStylesheet = files[0];
            if (files.Length > 1)
            {
                ExtraStyleSheet = files[1];
            }
        }
    }

    
}
