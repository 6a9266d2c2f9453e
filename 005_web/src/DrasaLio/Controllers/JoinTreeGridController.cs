/*
 * Admin-only JSON endpoints behind a DevExtreme grid of join trees. Get flattens each join tree
 * into a JoinTreeModel and lets DataSourceLoader apply the grid's load options. Post and Put parse
 * the grid's JSON values, copy only the keys present onto the entity through PopulateModel, save,
 * then reload the data dictionary. Delete removes the tree found by UId. The constructor reads the
 * current project from the distributed cache and sets it on the context before any action runs.
 */
using System.Linq;
using DevExtreme.AspNet.Data;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;
using DevExtreme.AspNet.Mvc;
using System;
using System.Collections.Generic;
using System.Collections;
using Newtonsoft.Json;
using System.Text.Json;
using DrasaLio.DataDictionary;
using Microsoft.Extensions.Caching.Distributed;



namespace DrasaLio.Web
{
    [Route("api/[controller]/[action]")]
    [Authorize(Policy = "Administrators")]
    public class JoinTreeGridController : Controller
    {
        private readonly DrasaLioContext _context;
        private readonly IDataDictionary _dataDictionary;

        public JoinTreeGridController(DrasaLioContext context, Microsoft.Extensions.Caching.Distributed.IDistributedCache distributedCache, IDataDictionary dataDictionary)
        {
            _context = context;
            _dataDictionary = dataDictionary;
            // If the cache entry is missing or not an integer, CurrentProj is left as the context
            // already had it.
            if (Int32.TryParse(distributedCache.GetString("CurrentProject"), out var currentProj))
                _context.CurrentProj = currentProj;
        }

        [HttpGet]
        public async Task<IActionResult> Get(DataSourceLoadOptions loadOptions)
        {
            // The projection stays an IQueryable, so paging, filtering and sorting from
            // loadOptions are composed onto it. Joins stays null when the entity has no join IDs,
            // while Tables is always converted.
            var query = _context.JoinTrees
                .Select(i => new JoinTreeModel
                {
                    uid = i.UId,
                    name = i.Name,
                    Tables = i._tableIDs.ToList(),
                    Joins = i._joinIDs != null ? i._joinIDs.ToList() : null
                });

            var result = await DataSourceLoader.LoadAsync(query, loadOptions);
            return Json(result);
        }

        [HttpPost]
        public async Task<IActionResult> Post(string values)
        {
            var model = new JoinTree();
            var valuesDict = JsonConvert.DeserializeObject<IDictionary>(values);
            PopulateModel(model, valuesDict);

            // The Guid is created here; Project comes from the id read in the constructor.
            model.ID = Guid.NewGuid();
            model.Project = _context.Projects.Find(_context.CurrentProj);
            var result = _context.JoinTrees.Add(model);
            await _context.SaveChangesAsync();
            // The data dictionary is reloaded after the save, so it includes the new tree.
            _dataDictionary.ReloadDataDictionary();

            return Json(new { result.Entity.UId });
        }

        [HttpPut]
        public async Task<IActionResult> Put(int key, string values)
        {
            var model = await _context.JoinTrees.FirstOrDefaultAsync(item => item.UId == key);
            // A missing key is answered with 409 and a message.
            if (model == null)
                return StatusCode(409, "Object not found");

            var valuesDict = JsonConvert.DeserializeObject<IDictionary>(values);
            PopulateModel(model, valuesDict);

            await _context.SaveChangesAsync();
            _dataDictionary.ReloadDataDictionary();

            return Ok();
        }

        [HttpDelete]
        public async Task Delete(int key)
        {
            var model = await _context.JoinTrees.FirstOrDefaultAsync(item => item.UId == key);

            _context.JoinTrees.Remove(model);
            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Keys are the JoinTreeModel property names, and keys that are absent leave their fields
        /// unchanged. For list fields, the value's string form is parsed as a JSON array of
        /// strings. For example, ["T1","T2"] gives two IDs, and an element that is not a string
        /// makes deserialization throw.
        /// </summary>
        private static void PopulateModel(JoinTree model, IDictionary values)
        {
            string UID = nameof(JoinTreeModel.uid);
            string Name = nameof(JoinTreeModel.name);
            string TABLES = nameof(JoinTreeModel.Tables);
            string JOINS = nameof(JoinTreeModel.Joins);

            if (values.Contains(UID))
            {
                // Convert.ToInt32 throws on a value that is not numeric.
                model.UId = Convert.ToInt32(values[UID]);
            }

            if (values.Contains(Name))
            {
                model.Name = Convert.ToString(values[Name]);
            }

            if (values.Contains(TABLES))
            {
                string tables = values[TABLES].ToString();
                model._tableIDs = System.Text.Json.JsonSerializer.Deserialize<List<string>>(tables);
            }

            if (values.Contains(JOINS))
            {
                string joins = values[JOINS].ToString();
                model._joinIDs = System.Text.Json.JsonSerializer.Deserialize<List<string>>(joins);
            }
        }

        /// <summary>
        /// A null ContractResolver makes names serialize as declared (uid, name, Tables, Joins).
        /// These match the keys PopulateModel reads back.
        /// </summary>
        public override JsonResult Json(object data)
        {
            var settings = new JsonSerializerSettings
            {
                ContractResolver = null
            };
            return base.Json(data, settings);
        }
    }

    /// <summary>
    /// This is the wire shape sent to the grid, and its property names double as the keys
    /// PopulateModel looks for.
    /// </summary>
    public class JoinTreeModel
    {
        public int uid { get; set; }
        public string name { get; set; }
        public List<string> Tables { get; set; } = new List<string>();
        public List<string> Joins { get; set; } = new List<string>();
    }
}
