/*
 * Keeps a keyed in-memory collection of templates backed by the Templates table, opening a new
 * short-lived DbContext for each operation. The constructor runs four steps in order. It seeds the
 * table from legacy .sqt files only when the table is empty, then imports newer files from the
 * application's Templates folder. Next it loads every stored row into memory, and finally it
 * starts parsing all layouts in the background. Add rejects a second template with the same name
 * but a different ID. Remove deletes the database row before the in-memory entry, and SaveTemplate
 * and CopyTemplate write through Template.ToStoredTemplate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrasaLio.Collections;
using System.IO;
using DrasaLio.ConfigurationManager;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;

namespace DrasaLio.ReportEngine
{
    public class TemplateCollection : BaseKeyedCollection<ITemplate>, ITemplateCollection
    {
        /// <summary>
        /// Filters only the legacy folder scan; the Templates folder import takes every file.
        /// </summary>
        public const string TemplateExtension = "sqt";
        private IDbContextFactory<DrasaLioAppContext> _contextFactory;

        public TemplateCollection(IDbContextFactory<DrasaLioAppContext> contextFactory, IEnvironmentSettings? env, IApplicationSettings appSettings)
        {
            _contextFactory = contextFactory;
            // Seeding runs before the import so that the import can match file names against
            // seeded rows, and loading comes after both so that memory reflects the final table.
            LoadLegacyTemplates(appSettings.TemplatesDataFolder);
            string appRoot = env is null ? AppDomain.CurrentDomain.BaseDirectory : env.ApplicationDirectory;
            ImportUpdatedTemplates(Path.Combine(appRoot, "Templates"));
            LoadTemplates();
            LoadTemplateLayouts();
        }

        private void LoadTemplates()
        {
            using (var _context = _contextFactory.CreateDbContext())
            {
                foreach (var stored in _context.Templates)
                {
                    this.LoadTemplate(stored);
                }
            }
        }

        private void LoadLegacyTemplates(string source)
        {
            try
            {
                using (var _context = _contextFactory.CreateDbContext())
                {
                    // A missing folder makes GetFiles throw, and the catch below then skips
                    // seeding.
                    string[] files = Directory.GetFiles(source, "*." + TemplateExtension);

                    // Seeds only an empty table; if even one row exists, no legacy file is read.
                    if (!_context.Templates.Any() && files.Any())
                    {
                        foreach (string file in files)
                        {
                            var item = new StoredTemplate();
                            item.TemplateData = File.ReadAllText(file);
                            item.Updated = File.GetLastWriteTimeUtc(file);
                            // The row takes the file name, extension included, and its ID comes
                            // from the template header parsed by Load.
                            item.Name = Path.GetFileName(file);
                            Template template = new Template();
                            template.Load(item);
                            item.ID = template.ID;
                            _context.Templates.Add(item);
                        }
                        // A single SaveChanges after all files means that a file that fails to
                        // parse stops the loop before anything is saved.
                        _context.SaveChanges();
                    };
                }
            }
            catch (Exception ex)
            {
                return;
            }
        }

        private void ImportUpdatedTemplates(string source)
        {
            if (Directory.Exists(source))
            {
                using (var _context = _contextFactory.CreateDbContext())
                {
                    string[] files = Directory.EnumerateFiles(source).ToArray();
                    foreach (string file in files)
                    {
                        StoredTemplate item = new StoredTemplate();
                        string templatename = Path.GetFileName(file);
                        // A file with no row of the same name keeps a fresh StoredTemplate whose
                        // Updated is DateTime.MinValue, so it always counts as newer and is added.
                        if (_context.Templates.Any(x => x.Name == templatename))
                        {
                            item = _context.Templates.FirstOrDefault(x => x.Name == templatename);
                        }
                        // Both sides are UTC. A template saved in the application after the file's
                        // last write has a later Updated from SaveTemplate, so the file does not
                        // overwrite it.
                        if (item.Updated < File.GetLastWriteTimeUtc(file))
                        {
                            item.TemplateData = File.ReadAllText(file);
                            item.Updated = File.GetLastWriteTimeUtc(file);
                            item.Name = templatename;
                            Template template = new Template();
                            // This method has no catch, so a file without a header raises out of
                            // the constructor.
                            template.Load(item);
                            item.ID = template.ID;
                            _context.Templates.Update(item);
                            _context.SaveChanges();
                        }
                    }
                }
            }
        }

        private ITemplate LoadTemplate(StoredTemplate stored)
        {
            // A template that fails to load is left out of the collection; LoadTemplates ignores
            // the returned object.
            ITemplate template = new Template();
            try
            {
                template.Load(stored);
                this.Add(template);
            }
            catch (Exception ex)
            {
            }
            return template;
        }

        public ITemplate CopyTemplate(ITemplate template, string name)
        {
            var newTemplate = this.New(name);
            newTemplate.Loading = true;
            newTemplate.Comment = template.Comment;
            // Because CreatedBy is copied, ToStoredTemplate keeps the original creation stamp and
            // only restamps the modification fields.
            newTemplate.CreatedBy = template.CreatedBy;
            newTemplate.ModifiedBy = template.ModifiedBy;
            newTemplate.CreatedAt = template.CreatedAt;
            newTemplate.ModifiedAt = template.ModifiedAt;
            // Copying through XML gives the new template its own ReportLayout instead of sharing
            // the source's object; reading the source's TemplateLayout parses it first if needed.
            MemoryStream memStream = new MemoryStream();
            ((ReportLayout)template.TemplateLayout).SaveLayoutToXml(memStream);
            memStream.Position = 0;
            newTemplate.TemplateLayout = new ReportLayout();
            ((ReportLayout)newTemplate.TemplateLayout).LoadLayoutFromXml(memStream, false);
            memStream.Dispose();
            newTemplate.Name = name;
            newTemplate.Loading = false;
            // The copy is persisted at once, and ToStoredTemplate then stamps it with the copy's
            // UserName.
            this.SaveTemplate(newTemplate);
            return newTemplate;
        }

        public override bool Remove(ITemplate item)
        {
            // first, remove the template from the database
            using (var _context = _contextFactory.CreateDbContext())
            {
                // A template with no row is still removed from memory.
                var itemToRemove = _context.Templates.FirstOrDefault(x => x.ID == item.ID);
                if(itemToRemove != null) {
                    _context.Remove(itemToRemove);
                    _context.SaveChanges();
                }
            }
            // now remove it from the collection
            return base.Remove(item);
        }


        public override void Add(ITemplate item)
        {
            var existing = this[item.Name];
            // A name matching the same ID goes on to base.Add; only a different ID under the same
            // name throws.
            if (existing != null && existing.ID != item.ID)
            {
                throw new ArgumentException("A template with that Name already exists.");
            }
            base.Add(item);
        }

        public void SaveTemplate(ITemplate item)
        {
            using (var _context = _contextFactory.CreateDbContext())
            {
                StoredTemplate storedTemplate = new StoredTemplate();
                // An existing row with this ID is reused so that its values are overwritten;
                // otherwise a new entity is passed to Update.
                if (_context.Templates.Any(x => x.ID == item.ID))
                {
                    storedTemplate = _context.Templates.FirstOrDefault(x => x.ID == item.ID);
                }
                // The cast needs the concrete Template type; any other ITemplate implementation
                // throws InvalidCastException.
                var template = (Template)item;
                var updatedItem = template.ToStoredTemplate();
                storedTemplate.TemplateData = updatedItem.TemplateData;
                // Stored in UTC so that ImportUpdatedTemplates can compare it with file write
                // times.
                storedTemplate.Updated = DateTime.UtcNow;
                storedTemplate.Name = updatedItem.Name;
                storedTemplate.ID = item.ID;
            
                _context.Update(storedTemplate);
                _context.SaveChanges();
            }
        }

        protected override ITemplate CreateItem()
        {
            return new Template();
        }

        private void LoadTemplateLayouts()
        {
            try
            {
                // Reads each layout on a worker thread to parse it ahead of use, relying on
                // Template's lock for concurrent reads. ToList takes a snapshot, so changes to the
                // collection during the loop do not affect it. The try covers only starting the
                // task, not failures inside it.
                Task.Run(() =>
                    {
                        foreach (var template in this.ToList())
                        {
                            var layout = template.TemplateLayout;
                        }
                    });
            }
            catch (Exception) { }
        }

    }
}
