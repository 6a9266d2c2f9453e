/*
 * Administrator-only create, read, update and delete endpoints for custom project settings, shaped
 * for DevExtreme grids. Get projects the settings into CustomProjectSetting rows and lets
 * DataSourceLoader apply the grid's load options. Post and Put receive the grid's values as a JSON
 * string, copy the recognised keys onto the entity through PopulateModel, validate it, and save.
 * The constructor reads the current project ID from the distributed cache, and Post uses it to
 * attach new settings to that project. Json is overridden so every response is serialized with the
 * settings built there.
 */
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using DrasaLio.ConfigurationManager;
using Microsoft.AspNetCore.Authorization;
using Newtonsoft.Json;
using System.Collections;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Distributed;

namespace DrasaLio.Web;

[Route("api/[controller]/[action]")]
[Authorize(Policy = "Administrators")]

public class CustomSettingsController : Controller
{
    private readonly DrasaLioContext _context;

    public CustomSettingsController(DrasaLioContext context, IDistributedCache distributedCache)
    {
        _context = context;
        // If the cache has no CurrentProject entry or it is not an integer, TryParse fails and
        // CurrentProj is left unchanged.
        if (int.TryParse(distributedCache.GetString("CurrentProject"), out var currentProj))
            _context.CurrentProj = currentProj;
    }

    [HttpGet]
    public async Task<IActionResult> Get(DataSourceLoadOptions loadOptions)
    {
        // The query is only composed here; DataSourceLoader applies paging, sorting and filtering
        // from loadOptions before it runs. Type is projected as text through ToString.
        var obj = (from i in _context.CustomSettings
                   select new CustomProjectSetting
                   {
                       Id = i.Id,
                       Name = i.Name,
                       Caption = i.Caption,
                       Type = i.Type.ToString(),
                       DefaultValue = i.DefaultValue

                   });

        var loadResult = await DataSourceLoader.LoadAsync<CustomProjectSetting>(obj, loadOptions);
        return Json(loadResult);
    }

    [HttpPost]
    public async Task<IActionResult> Post(string values)
    {
        var newSetting = new CustomProjectSetting();
        // The grid sends only the fields it has, for example {"Name":"My Setting"}, so
        // PopulateModel writes just the keys present and leaves the other properties at their
        // defaults.
        var valuesDict = JsonConvert.DeserializeObject<IDictionary>(values);
        PopulateModel(newSetting, valuesDict);
        // Find returns null when no project has the CurrentProj key, and the setting is then
        // validated with a null Project.
        newSetting.Project = _context.Projects.Find(_context.CurrentProj);
        if (!TryValidateModel(newSetting))
            return BadRequest(GetFullErrorMessage(ModelState));

        var result = _context.CustomSettings.Add(newSetting);
        await _context.SaveChangesAsync();

        // After SaveChangesAsync the entity carries its stored Id, which is returned to the grid.
        return Json(new { result.Entity.Id });
    }

    [HttpPut]
    public async Task<IActionResult> Put(int key, string values)
    {
        var setting = await _context.CustomSettings.FirstOrDefaultAsync(item => item.Id == key);
        if (setting == null)
            return StatusCode(409, "Object not found");

        var valuesDict = JsonConvert.DeserializeObject<IDictionary>(values);
        // This is a partial update: keys absent from the payload keep their stored values. The
        // entity is tracked by the context, so SaveChangesAsync writes whatever PopulateModel
        // changed.
        PopulateModel(setting, valuesDict);
        if (!TryValidateModel(setting))
            return BadRequest(GetFullErrorMessage(ModelState));

        await _context.SaveChangesAsync();

        return Ok();
    }

    [HttpDelete]
    public async Task Delete(int key)
    {
        var setting = await _context.CustomSettings.FirstOrDefaultAsync(item => item.Id == key);
        if (setting == null)
            return;
        _context.CustomSettings.Remove(setting);
        await _context.SaveChangesAsync();
    }

    /// <summary>
    /// Sets only the properties whose key appears in values; each key is the property's own name.
    /// </summary>
    private static void PopulateModel(CustomProjectSetting model, IDictionary values)
    {
        const string IdKey = nameof(CustomProjectSetting.Id);
        const string NameKey = nameof(CustomProjectSetting.Name);
        const string CaptionKey = nameof(CustomProjectSetting.Caption);
        const string TypeKey = nameof(CustomProjectSetting.Type);
        const string DefaultValueKey = nameof(CustomProjectSetting.DefaultValue);

        if (values.Contains(IdKey))
        {
            model.Id = Convert.ToInt32(values[IdKey]);
        }
        if (values.Contains(NameKey))
        {
            // All spaces are removed from the name, so "My Setting" is stored as "MySetting".
            model.Name = Convert.ToString(values[NameKey]).Replace(" ", "");
        }
        if (values.Contains(CaptionKey))
        {
            // Caption, Type and DefaultValue are cast to string before conversion, so these keys
            // expect string values in the JSON.
            model.Caption = Convert.ToString((string)values[CaptionKey]);
        }
        if (values.Contains(TypeKey))
        {
            model.Type = Convert.ToString((string)values[TypeKey]);
        }
        if (values.Contains(DefaultValueKey))
        {
            model.DefaultValue = Convert.ToString((string)values[DefaultValueKey]);

        }

    }

    /// <summary>
    /// Collects every error from every model state entry and joins them with single spaces, for
    /// example "Name is required. Type is required."
    /// </summary>
    private static string GetFullErrorMessage(ModelStateDictionary modelState)
    {
        var messages = new List<string>();

        foreach (var entry in modelState)
        {
            foreach (var error in entry.Value.Errors)
                messages.Add(error.ErrorMessage);
        }

        return String.Join(" ", messages);
    }

    /// <summary>
    /// A null ContractResolver makes Newtonsoft use its default resolver, so property names keep
    /// their C# casing such as Id and Name.
    /// </summary>
    public override JsonResult Json(object data)
    {
        JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = null
        };

        return base.Json(data, settings);

    }
}
