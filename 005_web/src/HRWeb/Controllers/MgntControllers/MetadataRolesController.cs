/*
 * Provides a DevExtreme-style CRUD API for metadata roles, limited to the Administrators policy
 * and scoped to a current project. The constructor reads the project number from the distributed
 * cache. Post stamps new roles with that project, and Put and Delete find rows by their integer
 * UId. Incoming form values arrive as a JSON string, which PopulateModel copies onto the entity
 * only for the keys present. The entity is then validated, and any errors are flattened into one
 * message. JSON responses are serialized with the serializer's default contract resolver instead
 * of the application-wide settings.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.EntityFrameworkCore;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using DrasaLio.DataDictionary;
using DrasaLio.Web.Controllers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Caching.Distributed;

namespace DrasaLio.Web
{
    [Route("api/[controller]/[action]")]
    [Authorize(Policy = "Administrators")]
    public class MetaDataRolesController : Controller
    {
        private readonly DrasaLioContext _context;

        public MetaDataRolesController(DrasaLioContext context, IDistributedCache distributedCache)
        {
            _context = context;
            // If the cached value is missing or not an integer, CurrentProj keeps whatever value
            // the context already had.
            if (int.TryParse(distributedCache.GetString("CurrentProject"), out var currentProj))
                _context.CurrentProj = currentProj;
        }

        [HttpGet]
        public async Task<IActionResult> Get(DataSourceLoadOptions loadOptions)
        {
            // Projects each role to a Value/Text pair so it can be used directly as a DevExtreme
            // lookup source.
            var lookup = from i in _context.MetaDataRoles
                         select new
                         {
                             Value = i.UId,
                             Text = i.Name
                         };

            return Json(await DataSourceLoader.LoadAsync(lookup, loadOptions));
        }

        [HttpPost]
        public async Task<IActionResult> Post(string values)
        {
            var model = new MetaDataRole();
            var valuesDict = JsonConvert.DeserializeObject<IDictionary>(values);
            PopulateModel(model, valuesDict);

            // Set after PopulateModel, so any ID sent by the client is overwritten with a new
            // Guid.
            model.ID = Guid.NewGuid();
            model.Project = _context.Projects.Find(_context.CurrentProj);

            // Validation runs after the project is attached, so rules on Project see the real
            // value.
            if (!TryValidateModel(model))
                return BadRequest(GetFullErrorMessage(ModelState));

            var result = _context.MetaDataRoles.Add(model);
            await _context.SaveChangesAsync();

            // Returns the UId after SaveChangesAsync, so the client learns the key of the saved
            // row.
            return Json(new { key = result.Entity.UId });
        }

        [HttpPut]
        public async Task<IActionResult> Put(int key, string values)
        {
            var model = await _context.MetaDataRoles.FirstOrDefaultAsync(item => item.UId == key);
            if (model == null)
                return StatusCode(409, "Object not found");

            var valuesDict = JsonConvert.DeserializeObject<IDictionary>(values);
            PopulateModel(model, valuesDict);

            if (!TryValidateModel(model))
                return BadRequest(GetFullErrorMessage(ModelState));

            await _context.SaveChangesAsync();
            return Ok();
        }

        [HttpDelete]
        public async Task Delete(int key)
        {
            var model = await _context.MetaDataRoles.FirstOrDefaultAsync(item => item.UId == key);
            // Deleting a key that does not exist is a silent no-op that still returns success.
            if (model == null)
                return;

            _context.MetaDataRoles.Remove(model);
            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Assigns only the properties whose names appear as keys, so a partial update such as
        /// {"Name":"X"} changes Name and leaves everything else alone. Keys must match the property
        /// names exactly.
        /// </summary>
        private static void PopulateModel(MetaDataRole model, IDictionary values)
        {
            string UID = nameof(MetaDataRole.UId);
            string ID = nameof(MetaDataRole.ID);
            string VERSION = nameof(MetaDataRole.Version);
            string UPDATED = nameof(MetaDataRole.Updated);
            string NAME = nameof(MetaDataRole.Name);
            string USER_DEFINED = nameof(MetaDataRole.UserDefined);

            if (values.Contains(UID)) {
                model.UId = Convert.ToInt32(values[UID]);
            }

            if (values.Contains(ID)) {
                model.ID = ConvertTo<System.Guid>(values[ID]);
            }

            if (values.Contains(VERSION)) {
                model.Version = Convert.ToString(values[VERSION]);
            }

            if (values.Contains(UPDATED)) {
                model.Updated = Convert.ToDateTime(values[UPDATED]);
            }

            if (values.Contains(NAME)) {
                model.Name = Convert.ToString(values[NAME]);
            }

            if (values.Contains(USER_DEFINED)) {
                model.UserDefined = Convert.ToString(values[USER_DEFINED]);
            }
        }

        /// <summary>
        /// Uses the type's TypeDescriptor converter with the invariant culture, so a Guid can
        /// arrive as its string form.
        /// </summary>
        private static T ConvertTo<T>(object value)
        {
            var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
            if(converter != null)
                return (T)converter.ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, value);

            throw new System.NotImplementedException();
        }

        private static string GetFullErrorMessage(ModelStateDictionary modelState)
        {
            var messages = new List<string>();

            foreach (var entry in modelState)
            {
                foreach (var error in entry.Value.Errors)
                    messages.Add(error.ErrorMessage);
            }

            // Joins every error from every field with single spaces, so errors "A" and "B" become
            // "A B".
            return String.Join(" ", messages);
        }

        public override JsonResult Json(object data)
        {
            // A null ContractResolver makes Newtonsoft use its default resolver, so property names
            // are written as declared, for example Value, Text and key.
            var settings = new JsonSerializerSettings
            {
                ContractResolver = null
            };

            return base.Json(data, settings);
        }

    }

}
