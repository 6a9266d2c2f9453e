/*
 * Maps a per-project data-dictionary model (databases, data groups, tables, fields, joins, join
 * trees, roles, stored procedures and their parameters) onto a database through Entity Framework
 * Core. OnModelCreating stores list-valued properties as single semicolon-joined text columns,
 * using the static convert methods together with value comparers. It also adds query filters that
 * limit most of these entity sets to rows whose Project.Id equals CurrentProj, so CurrentProj must
 * be set before querying. The options constructor hooks the change tracker so that projects loaded
 * by a query keep only their stored user resources.
 */
#nullable disable
using DrasaLio.EFModels;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Collections.Generic;
using DrasaLio.DataDictionary;
using DrasaLio.ConfigurationManager;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace DrasaLio
{
    public class DrasaLioContext : DbContext
    {
        public DbSet<ProjectInstance> Projects { get; set; }
        public DbSet<ResourceSettings> ResourceSettings { get; set; }
        public DbSet<Database> Databases { get; set; }
        public DbSet<DataGroup> DataGroups { get; set; }
        public DbSet<Table> Tables { get; set; }
        public DbSet<Join> Joins { get; set; }
        public DbSet<Field> Fields { get; set; }
        public DbSet<CalculatedField> CalculatedFields { get; set; }
        public DbSet<JoinTree> JoinTrees { get; set; }
        public DbSet<MetaDataRole> MetaDataRoles { get; set; }
        public DbSet<StoredProcedure> StoredProcedures { get; set; }
        public DbSet<Parameter> Parameters { get; set; }
        public DbSet<UserResource> UserResources { get; set; }
        public DbSet<CustomProjectSetting> CustomSettings { get; set; }

        /// <summary>
        /// Read by the query filters each time a query runs on this instance, so changing it
        /// affects later queries. Left at 0, the filtered sets return only rows whose project has
        /// Id 0.
        /// </summary>
        public int CurrentProj { get; set; }
        /// <summary>
        /// Unlike the options constructor, this one does not subscribe DropDefaultResources, so
        /// projects queried through such an instance keep resources with Id 0.
        /// </summary>
        public DrasaLioContext()
        {
        }

        public DrasaLioContext(DbContextOptions<DrasaLioContext> options)
            : base(options)
        {
            // Tracked fires for every entity the context starts tracking, including ones from Add
            // and Attach; the handler itself narrows this to query results.
            ChangeTracker.Tracked += DropDefaultResources;
        }

        // A project read from the database holds the user resources stored with it, not the defaults its constructor adds.
        private static void DropDefaultResources(object sender, EntityTrackedEventArgs e)
        {
            if (e.FromQuery && e.Entry.Entity is ProjectInstance project)
            {
                project._userResources.RemoveAll(x => x.Id == 0);
            }
        }

        protected override void OnConfiguring(DbContextOptionsBuilder options)
        {
        }

        /// <summary>
        /// Flattens the pairs into key;value;key;value, e.g. {"a":"1","b":"2"} becomes "a;1;b;2".
        /// An empty dictionary becomes "".
        /// </summary>
        public static string DicConvertTo(Dictionary<string,string> v)
        {
            return string.Join(";", v.SelectMany(x => new[] { x.Key, x.Value }));
        }
        /// <summary>
        /// "" splits into one empty element, an odd count, so ToDic returns an empty dictionary and
        /// an empty dictionary round-trips.
        /// </summary>
        public static Dictionary<string,string> DicConvertFrom(string v)
        {
            return ToDic(v.Split(';'));
        }

        public static string ListConvertTo(List<string> v)
        {
            return string.Join(";", v);
        }
        public static List<string> ListConvertFrom(string v)
        {
            // A null or empty column reads back as an empty list rather than a list holding one
            // empty string.
            if (string.IsNullOrEmpty(v))
                return new List<string>();

            if (v.Contains(';'))
            {
                return v.Split(';').ToList();
            }
            else
            {
                return new List<string>() { v };
            }
        }

        /// <summary>
        /// Each Guid is written with its default ToString form, the hyphenated 36-character one,
        /// which Guid.Parse reads back.
        /// </summary>
        public static string ListGuidConvertTo(List<Guid> v)
        {
            return string.Join(";", v);
        }
        /// <summary>
        /// Guid.Parse throws FormatException if any segment between semicolons is not a valid Guid,
        /// so one bad entry fails the whole read.
        /// </summary>
        public static List<Guid> ListGuidConvertFrom(string v)
        {
            if (string.IsNullOrEmpty(v))
                return new List<Guid>();

            if (v.Contains(';'))
            {
                return v.Split(';').Select(x => Guid.Parse(x)).ToList();
            }
            else
            {
                return new List<Guid>() { Guid.Parse(v) };
            }
        }



        protected override void OnModelCreating(ModelBuilder builder)
        {
            var dicvalConv = new ValueConverter<Dictionary<string, string>, string>(v => DicConvertTo(v), v => DicConvertFrom(v));

            var dicvalComp = new ValueComparer<Dictionary<string, string>>(
                    (c1, c2) => string.Join(",", c1.Keys.ToArray()) == string.Join(",", c2.Keys.ToArray()),
                    c => c.Aggregate(0, (a, v) => HashCode.Combine(a, v.GetHashCode())),
                    c => c.ToDictionary(x => x.Key,x => x.Value));  

            


            // The converter turns the list into one text column. The comparer lets change tracking
            // notice edits made inside a list: the snapshot is a copy made with ToList, and
            // equality compares the joined contents. For example, ["a"] then ["a","b"] compares
            // "a" with "a,b", so the column is marked modified.
            var convList = new ValueConverter<List<string>, string>(v => ListConvertTo(v), v => ListConvertFrom(v));
            var comparerList = new ValueComparer<List<string>>(
                    (c1, c2) => string.Join(",", c1.ToArray()) == string.Join(",", c2.ToArray()),
                    c => c.Aggregate(0, (a, v) => HashCode.Combine(a, v.GetHashCode())),
                    c => c.ToList());

            var convGuidList = new ValueConverter<List<Guid>, string>(v => ListGuidConvertTo(v), v => ListGuidConvertFrom(v));
            // Same scheme for Guid lists. Equality joins the Guids' string forms, so two lists
            // match only when they hold the same Guids in the same order.
            var comparerGuidList = new ValueComparer<List<Guid>>(
                    (c1, c2) => string.Join(",", c1.ToArray()) == string.Join(",", c2.ToArray()),
                    c => c.Aggregate(0, (a, v) => HashCode.Combine(a, v.GetHashCode())),
                    c => c.ToList());





            //Table related stuff
                builder.Entity<DrasaLio.DataDictionary.Table>()
                    .HasOne(x => x.Database);

                // Properties are named by string, so each listed name must match a mapped member
                // on the entity, including names like _tableIDs.
                builder.Entity<DrasaLio.DataDictionary.Table>()
                    .Property("MetaDataRoles")
                    .HasConversion(convGuidList, comparerGuidList);

                builder.Entity<DrasaLio.DataDictionary.Table>()
                    .Property("DataGroupIDs")
                    .HasConversion(convGuidList, comparerGuidList);



                //Field
                builder.Entity<DrasaLio.DataDictionary.Field>()
                    .HasOne(x => x.Table);

                builder.Entity<DrasaLio.DataDictionary.Field>()
                   .Property("MetaDataRoles")
                   .HasConversion(convGuidList, comparerGuidList);


                builder.Entity<DrasaLio.DataDictionary.Field>()
                   .Property("FieldRefs")
                   .HasConversion(convList, comparerList);


                builder.Entity<DrasaLio.DataDictionary.Field>()
                   .Property("AppearsInTableIDs")
                   .HasConversion(convList, comparerList);



                //CalculatedField

                builder.Entity<DrasaLio.DataDictionary.CalculatedField>()
                   .Property("FieldRefs")
                   .HasConversion(convList, comparerList);


                //Join
                builder.Entity<DrasaLio.DataDictionary.Join>()
                    .Property("ParentFields")
                    .HasConversion(convList, comparerList);

                builder.Entity<DrasaLio.DataDictionary.Join>()
                    .Property("ChildFields")
                    .HasConversion(convList, comparerList);

                // Deleting a Join also deletes its Expressions, because this is set to cascade.
                builder.Entity<DrasaLio.DataDictionary.Join>()
                    .HasMany(x => x.Expressions)
                    .WithOne(x => x.Join)
                    .OnDelete(DeleteBehavior.Cascade);




                //JoinTree
                builder.Entity<DrasaLio.DataDictionary.JoinTree>()
                    .Property("_tableIDs")
                    .HasConversion(convList, comparerList);

                builder.Entity<DrasaLio.DataDictionary.JoinTree>()
                    .Property("_joinIDs")
                    .HasConversion(convList, comparerList);


                //StoredProcedure/Parameters
                builder.Entity<DrasaLio.DataDictionary.StoredProcedure>()
                    .HasMany(x => x.Parameters);

                // WithMany() has no collection on the project side. Cascade means removing a
                // project removes its databases, and the same setup is used for the other entities
                // below.
                builder.Entity<Database>()
                    .HasOne(a => a.Project)
                    .WithMany()
                    .OnDelete(DeleteBehavior.Cascade);

                // EF evaluates CurrentProj from this context instance per query. Rows whose
                // Project is missing never match, and IgnoreQueryFilters is needed to see other
                // projects.
                builder.Entity<Database>().HasQueryFilter(x => x.Project.Id == CurrentProj);


                builder.Entity<DataGroup>()
                    .HasOne(a => a.Project)
                    .WithMany()
                    .OnDelete(DeleteBehavior.Cascade);
                builder.Entity<DataGroup>().HasQueryFilter(x => x.Project.Id == CurrentProj);

                // Table, Field and Parameter are filtered by project the same way, though no
                // cascade relationship to Project is set for them here.
                builder.Entity<Table>().HasQueryFilter(x => x.Project.Id == CurrentProj);


                builder.Entity<Join>()
                    .HasOne(a => a.Project)
                    .WithMany()
                    .OnDelete(DeleteBehavior.Cascade);
                builder.Entity<Join>().HasQueryFilter(x => x.Project.Id == CurrentProj);

                builder.Entity<Field>().HasQueryFilter(x => x.Project.Id == CurrentProj);


                builder.Entity<JoinTree>()
                    .HasOne(a => a.Project)
                    .WithMany()
                    .OnDelete(DeleteBehavior.Cascade);
                builder.Entity<JoinTree>().HasQueryFilter(x => x.Project.Id == CurrentProj);


                builder.Entity<MetaDataRole>()
                    .HasOne(a => a.Project)
                    .WithMany()
                    .OnDelete(DeleteBehavior.Cascade);
                builder.Entity<MetaDataRole>().HasQueryFilter(x => x.Project.Id == CurrentProj);

                builder.Entity<StoredProcedure>()
                    .HasOne(a => a.Project)
                    .WithMany()
                    .OnDelete(DeleteBehavior.Cascade);
                builder.Entity<StoredProcedure>().HasQueryFilter(x => x.Project.Id == CurrentProj);

                builder.Entity<Parameter>().HasQueryFilter(x => x.Project.Id == CurrentProj);

        }








        /// <summary>
        /// Pairs consecutive entries as key then value, e.g. ["x","1","y","2"] gives {x:1, y:2}. An
        /// empty or odd-length array, such as "a;1;b", yields an empty dictionary instead of a
        /// partial one. A repeated key makes Add throw ArgumentException.
        /// </summary>
        private static Dictionary<string,string> ToDic(string[] vals)
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();
            if (vals.Length > 0 && (vals.Length % 2) == 0)
            {
                for (int i = 0; i < vals.Length; i += 2)
                {
                    ret.Add(vals[i], vals[i + 1]);
                }
            }

            return ret;

        }

    }
}
