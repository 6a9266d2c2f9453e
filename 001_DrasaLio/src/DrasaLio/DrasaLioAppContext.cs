/*
 * Defines the application's Entity Framework model: one DbSet per stored entity, plus the value
 * conversions and relationships set up in OnModelCreating. A StoredDataSource's Roles list is
 * saved as one semicolon-joined string. A Tenant's TenantIDFieldType is saved as a type name.
 * Roles and tags each belong to one tenant, and users link many-to-many to both tenants and roles.
 * OnConfiguring is empty, so provider and connection settings come only through the options
 * constructor.
 */
#nullable disable
using DrasaLio.Connections;
using DrasaLio.EFData;
using DrasaLio.ReportEngine;
using DrasaLio.Scheduling;
using DrasaLio.Security;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaLio
{
    public class DrasaLioAppContext : DbContext
    {
        public DbSet<Role> Roles { get; set; }
        public DbSet<Tenant> Tenants { get; set; }
        public DbSet<User> Users { get; set; }
        public DbSet<Permission> Permissions { get; set; }
        public DbSet<Tag> Tags { get; set; }

        public DbSet<StoredReport> Reports { get; set; }

        public DbSet<StoredTemplate> Templates { get; set; }

        public DbSet<UsageEntry> Usage { get; set; }
        public DbSet<StoredAppSettings> AppSettings { get; set; }

        public DbSet<StoredUserSettings> UserSettings { get; set; }

        public DbSet<FormulaRecord> Formulas { get; set; }

        public DbSet<StoredDataSource> DataSources { get; set; }

        public DbSet<StoredSchedule> Schedules { get; set; }

        public DrasaLioAppContext()
        {
        }

        public DrasaLioAppContext(DbContextOptions<DrasaLioAppContext> options)
            : base(options)
        {
        }

        protected override void OnConfiguring(DbContextOptionsBuilder options)
        {
        }

        protected override void OnModelCreating(ModelBuilder builder)
        {
           
            #region "Conversions"
              

            // On write the list becomes "a;b" for ["a","b"], and reading passes it back through
            // ListConvertFrom; an empty list is written as "" and so reads back as null.
            var convList = new ValueConverter<List<string>, string>(v => ListConvertTo(v), v => ListConvertFrom(v));
            // Lets change tracking notice edits made inside the same list object: equality
            // compares the comma-joined contents, the hash folds in each element's hash, and the
            // snapshot is a copy made with ToList.
            var comparerList = new ValueComparer<List<string>>(
                    (c1, c2) => string.Join(",", c1.ToArray()) == string.Join(",", c2.ToArray()),
                    c => c.Aggregate(0, (a, v) => HashCode.Combine(a, v.GetHashCode())),
                    c => c.ToList());


            builder.Entity<StoredDataSource>()
                  .Property("Roles")
                  .HasConversion(convList, comparerList);


            // Saves the type's ToString name and restores it with Type.GetType, which yields null
            // when that name can't be resolved at load time.
            var convType = new ValueConverter<Type, string>(v => v.ToString(), v => Type.GetType(v));

            builder.Entity<Tenant>()
                .Property("TenantIDFieldType")
                .HasConversion(convType);



            #endregion

            #region Relationships

            builder.Entity<Role>()
                .HasOne(m => m.Tenant)
                .WithMany();


            // Both many-to-many links have no navigation back from Tenant or Role, so they can be
            // reached only from User.
            builder.Entity<User>()
                .HasMany(x => x.Tenants)
                .WithMany();
            builder.Entity<User>()
                .HasMany(x => x.Roles)
                .WithMany();

            builder.Entity<Tag>().HasOne(m => m.Tenant).WithMany();
            #endregion



            base.OnModelCreating(builder);
        }

        #region Conversions
        public static string ListConvertTo(List<string> v)
        {
            return string.Join(";", v);
        }
        /// <summary>
        /// Reverses ListConvertTo: null or "" gives null rather than an empty list, "a;b" gives
        /// ["a","b"], and a value without ';' such as "x" gives a one-element list.
        /// </summary>
        public static List<string> ListConvertFrom(string v)
        {
            if (string.IsNullOrEmpty(v))
                return null;

            if (v.Contains(';'))
            {
                return v.Split(';').ToList();
            }
            else
            {
                return new List<string>() { v };
            }
        }

        #endregion

    }
}
