/*
 * Gives administrators a JSON CRUD API over UserResources in the shape DevExtreme data sources
 * expect. The constructor copies the current project id from the distributed cache into the shared
 * context before any action runs. Get projects entities to StudioResourceModel, turning Rights
 * into the boolean DefaultAccess. Post and Put deserialize a JSON object into a dictionary and map
 * it back through PopulateModel, then validate and save. The Json override keeps property names
 * exactly as declared, so clients send back the same keys that PopulateModel looks for.
 */
#region using

using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Data.ResponseModel;
using DevExtreme.AspNet.Mvc;
using DrasaLio.Collections;
using DrasaLio.ConfigurationManager;
using DrasaLio.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Distributed;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

#endregion

namespace DrasaLio.Web {

    [Route("api/[controller]/[action]")]
    [Authorize(Policy = "Administrators")]
    public class UserResourcesController : Controller
    {
        DrasaLioContext _context;

        public UserResourcesController(DrasaLioContext context, IDistributedCache distributedCache)
        {
            _context = context;
            // If the cache key is missing or not numeric, CurrentProj keeps whatever value the
            // context already had.
            if (int.TryParse(distributedCache.GetString("CurrentProject"), out var currentProj))
                _context.CurrentProj = currentProj;
        }

        [HttpGet]
        public async Task<IActionResult> Get(DataSourceLoadOptions loadOptions)
        {
            // The query is not run here; DataSourceLoader applies the paging, filtering and
            // sorting in loadOptions to it. Only Allowed maps to true, and every other Rights
            // value maps to false.
            var items = _context.UserResources
                .Select(i => new StudioResourceModel
                {
                    id = i.Id,
                    Name = i.Name,
                    DefaultAccess=i.Rights==AccessRights.Allowed
                });

            var result = await DataSourceLoader.LoadAsync(items, loadOptions);
            return Json(result);
        }

        [HttpPost]
        public async Task<IActionResult> Post(string values)
        {
            var user = new UserResource();
            // Only keys present in the JSON are applied, so a partial object leaves the other
            // properties unchanged.
            var valuesDict = JsonConvert.DeserializeObject<IDictionary>(values);
            PopulateModel(user, valuesDict);

            // Find returns null when no project has the CurrentProj id, which leaves Project
            // unset.
            user.Project=_context.Projects.Find(_context.CurrentProj);
            
            if(!TryValidateModel(user))
            {
                return BadRequest(GetFullErrorMessage(ModelState));
            }

            var result=_context.UserResources.Add(user);
            await _context.SaveChangesAsync();
                 
            return Json(new { result.Entity.Id});
        }

        [HttpPut]
        public async Task<IActionResult> Put(int key, string values)
        {
            // A missing key returns 409 rather than 404.
            var user = await _context.UserResources.FirstOrDefaultAsync(item => item.Id == key);
            if (user == null)
                return StatusCode(409, "Object not found");

            var valuesDict = JsonConvert.DeserializeObject<IDictionary>(values);
            PopulateModel(user, valuesDict);

            if(!TryValidateModel(user))
            {
                return BadRequest(GetFullErrorMessage(ModelState));
            }
            await _context.SaveChangesAsync();

            return Ok();
        }
        
        [HttpDelete]
        public async Task Delete(int key)
        {
            // Deleting a key that does not exist does nothing and still completes successfully.
            var user = await _context.UserResources.FirstOrDefaultAsync(item => item.Id == key);
            if (user == null)
                return;

            _context.UserResources.Remove(user);
            await _context.SaveChangesAsync();
        }

        private static void PopulateModel(UserResource model, IDictionary values)
        {
            // The keys are "id", "Name" and "DefaultAccess", matching the property names that Get
            // sends.
            string idKey = nameof(StudioResourceModel.id);
            string nameKey = nameof(model.Name);
            string defaultAccessKey = nameof(StudioResourceModel.DefaultAccess);

            if (values.Contains(idKey))
            {
                // Convert.ToInt32 throws on non-numeric text, and the exception is not caught in
                // this controller.
                model.Id = Convert.ToInt32(values[idKey]);
            }

            if (values.Contains(nameKey))
            {
                model.Name=Convert.ToString(values[nameKey]); 
            }
            if (values.Contains(defaultAccessKey))
            {
                // Convert.ToBoolean accepts true or false as booleans or strings; for example,
                // false sets Rights to Denyed.
                bool defaultAccess = Convert.ToBoolean(values[defaultAccessKey]);
                model.Rights=(defaultAccess)?AccessRights.Allowed:AccessRights.Denyed;
            }
        }

        private static string GetFullErrorMessage(ModelStateDictionary modelState)
        {
            var messages = new List<string>();

            foreach (var entry in modelState)
            {
                foreach (var error in entry.Value.Errors)
                    messages.Add(error.ErrorMessage);
            }

            // Messages from every field are joined with single spaces; for example, errors "A" and
            // "B" become "A B".
            return String.Join(" ", messages);
        }

        public override JsonResult Json(object data)
        {
            // With no contract resolver, Newtonsoft writes names as declared, so the lowercase
            // "id" is kept.
            var settings = new Newtonsoft.Json.JsonSerializerSettings()
            {
                ContractResolver = null // returns property names as they are
            };
            return base.Json(data, settings);
        }
    
    }

    public class StudioResourceModel
    {
        public int id { get; set; }
        public string Name {  get; set; }
        public bool DefaultAccess { get; set; }
    }
}
