/*
 * Keeps stored-procedure metadata in memory, keyed by ID, and writes single procedures back
 * through Entity Framework. The constructor loads every procedure before it sets references. New
 * only adds to memory, and nothing reaches the database until SaveItem is called for that
 * procedure.
 */
using DrasaLio.Collections;
using DrasaLio.ConfigurationManager;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Localization;
using DrasaLio.Security;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using DrasaLio.Storage;
using DrasaLio.Library;

namespace DrasaLio.DataDictionary
{
    public class StoredProcedureCollectionEF : MetaDataCollectionEF<StoredProcedure>, IStoredProcedureCollection
    {
        public StoredProcedureCollectionEF(IDbContextFactory<DrasaLioContext> db, IProjectSettings projectSettings, ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, IConfiguration config) :
            base(db, projectSettings, localizer, evaluatorFactory)
        {
            LoadCollection();
            SetReferences();
        }

        /// <summary>
        /// Replaces the whole in-memory set, so a reload drops procedures made with New but never
        /// saved. Parameters are loaded eagerly because the context is disposed before the items
        /// are used.
        /// </summary>
        public void LoadCollection()
        {
            _items.Clear();
            using (DrasaLioContext context = _dbFactory.CreateDbContext())
            {
                foreach (StoredProcedure table in context.StoredProcedures.Include(x => x.Parameters))
                {
                    // A second row with an ID already present is not added.
                    _items.TryAdd(table.ID, table);
                }
            }
        }

        public static bool UsingRoles => false;

        public bool Any(Func<StoredProcedure, bool> predicate)
        {
            return _items.Values.Any(predicate);
        }

        public StoredProcedure New()
        {
            return New("");
        }

        public StoredProcedure New(string Name)
        {
            // The project comes from an 'as' cast of the project settings, so it is null when
            // those settings are not a ProjectInstance; SaveItem replaces it.
            StoredProcedure proc = new StoredProcedure() { ID = Guid.NewGuid(), Name = Name, Project = _projectSettings as EFModels.ProjectInstance};
            _items.TryAdd(proc.ID, proc);
            return proc;
        }

        public IEnumerable<StoredProcedure> Where(Func<StoredProcedure, bool> predicate)
        {
            return _items.Values.Where(predicate);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _items.Values.GetEnumerator();
        }

        public bool SaveItem(StoredProcedure item)
        {
            using (DrasaLioContext db = _dbFactory.CreateDbContext())
            {
                // Reads the current project in this context and gives it to the procedure and to
                // each parameter before Update, so the saved graph points at the project entity
                // this context tracks.
                item.Project = db.Projects.Find(db.CurrentProj);
                foreach (Parameter parameter in item.Parameters)
                {
                    parameter.Project = item.Project;
                }

                item.Updated = DateTime.Now.ToUniversalTime();
                // Drops the millisecond part, e.g. 10:15:30.742 becomes 10:15:30.
                item.Updated = item.Updated.AddMilliseconds(-item.Updated.Millisecond);

                db.Update(item);
                db.SaveChanges();
            }

            // Returns true whenever SaveChanges returns; a failure surfaces as an exception
            // instead.
            return true;
        }
    }
}
