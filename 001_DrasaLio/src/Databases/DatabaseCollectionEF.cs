/*
 * Keeps an in-memory cache of Database records keyed by ID, filled from the database when the
 * collection is constructed and whenever LoadCollection runs. New adds unsaved records to that
 * cache, and SaveItem writes one record back. Every loaded or created record gets SetReferences
 * with this collection, so it can reach the localizer and evaluator factory. Each load and each
 * save opens its own short-lived context.
 */
using DrasaLio.Collections;
using DrasaLio.ConfigurationManager;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Localization;
using DrasaLio.Security;
using Microsoft.EntityFrameworkCore;
using System.Xml.Linq;

namespace DrasaLio.DataDictionary
{
    public class DatabaseCollectionEF : MetaDataCollectionEF<Database>, IDatabaseCollection
    {

        public DatabaseCollectionEF(IDbContextFactory<DrasaLioContext> db, IProjectSettings projectSettings, ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, Microsoft.Extensions.Configuration.IConfiguration config) : base(db, projectSettings, localizer, evaluatorFactory)
        {
            LoadCollection();
        }

        public void LoadCollection()
        {
            // Clearing first makes a reload replace the cache rather than merge into it. TryAdd
            // then keeps the first record for any repeated ID.
            _items.Clear();

            using (DrasaLioContext context = _dbFactory.CreateDbContext())
            {
                // Include loads each database's sharing connection too, so SaveItem can stamp it
                // with the project.
                foreach (Database database in context.Databases.Include(x => x.DatabaseSharingConnection))
                {
                    _items.TryAdd(database.ID, database);
                    database.SetReferences(_localizer, _evaluatorFactory, this);
                }
            }
        }

        public Database New()
        {
            return New("");
        }

        public Database New(string Name)
        {
            Database newDatabase = new()
            {
                ID = Guid.NewGuid(),
                Name = Name,
                Project = _projectSettings as EFModels.ProjectInstance,
            };

            newDatabase.SetReferences(_localizer, _evaluatorFactory, this);

            // The new record is cached only, and is not stored until SaveItem is called.
            _items.TryAdd(newDatabase.ID, newDatabase);

            return newDatabase;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _items.Values.GetEnumerator();
        }

        public bool SaveItem(Database item)
        {
            using (DrasaLioContext context = _dbFactory.CreateDbContext())
            {
                EFModels.ProjectInstance proj = context.Projects.Find(context.CurrentProj);
                item.Project = proj;
                if (item.DatabaseSharingConnection != null)
                {
                    item.DatabaseSharingConnection.Project = proj;
                }

                item.Updated = DateTime.Now.ToUniversalTime();
                // Drops whole milliseconds, for example 12:00:00.750 becomes 12:00:00.000. Ticks
                // finer than a millisecond are kept.
                item.Updated = item.Updated.AddMilliseconds(-item.Updated.Millisecond); //For some reason Dev Express does not like it if there are milliseconds on a date
                context.Update(item);
                context.SaveChanges();
            }
            // Returns true whenever SaveChanges does not throw.
            return true;
        }

    }
}
