/*
 * An admin-only JSON API behind a DevExtreme data grid that lists, creates, edits and deletes data
 * groups, and offers a table lookup for the grid's DefaultTable column. The constructor copies the
 * cached current project into the shared context. Post and Put both follow the same steps: read
 * the JSON-encoded values, apply them with PopulateModel, validate, then save. After saving, they
 * add the group's ID to its default table's DataGroupIDs list and reload the data dictionary.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using System.Threading.Tasks;
using DevExtreme.AspNet.Data.ResponseModel;
using DrasaLio.DataDictionary;
using Microsoft.EntityFrameworkCore;
using DevExtreme.AspNet.Data;
using System.Linq;
using Microsoft.Extensions.Caching.Distributed;
using DevExtreme.AspNet.Mvc;
using DrasaLio.Localization;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Security;
using System;
using Newtonsoft.Json;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;

namespace DrasaLio.Web
{
	[Route("api/[controller]/[action]")]
	[Authorize(Policy = "Administrators")]
	public class DataGroupsGridController : Controller
	{
		private readonly DrasaLioContext _context;
        ILocalizer _localizer { get; set; }
        IEvaluatorFactory<string> _evaluatorFactory { get; set; }
        ISecurity _security { get; set; }
        IDataDictionary _dataDictionary { get; set; }

        public DataGroupsGridController(DrasaLioContext context, IDistributedCache distributedCache, ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, ISecurity security, IDataDictionary dataDictionary)
		{
			_context = context;
			// If the cached value is missing or not an integer, CurrentProj keeps the value the
			// context already had. Post later uses CurrentProj to find the owning project.
			if (int.TryParse(distributedCache.GetString("CurrentProject"), out var currentProj))
				_context.CurrentProj = currentProj;
			_localizer = localizer;
			_evaluatorFactory = evaluatorFactory;
			_security = security;
			_dataDictionary = dataDictionary;
		}

		[HttpGet]
		public async Task<IActionResult> Get(DataSourceLoadOptions loadOptions)
		{
			// The projection sends the grid only UId, Name and DefaultTable. DataSourceLoader then
			// applies the grid's paging, sorting and filtering to this query.
			var result = await DataSourceLoader.LoadAsync(_context.DataGroups
				.Select(i => new {
                    i.UId,
                    i.Name,
					i.DefaultTable
			}), loadOptions);
			return Json(result);
		}

		[HttpPost]
		public async Task<IActionResult> Post(string values)
		{
			var model = new DataGroup();

			model.SetReferences(_localizer, _evaluatorFactory, _security);
			// The grid posts a JSON object holding only the fields it sends, so PopulateModel sets
			// just the keys that are present.
			var newValues = JsonConvert.DeserializeObject<IDictionary>(values);
			PopulateModel(model, newValues);

			// The ID is assigned before saving because AddDatagroupToTable stores this Guid in the
			// table's list.
			model.ID = Guid.NewGuid();

			model.Project = _context.Projects.Find(_context.CurrentProj);

			if (!TryValidateModel(model))
				return BadRequest(GetFullErrorMessage(ModelState));

			var result = _context.DataGroups.Add(model);
			await _context.SaveChangesAsync();

			// This runs after the first save, so the group exists before the table refers to it.
			// The dictionary reload then sees both changes.
			await AddDatagroupToTable(model);
			_dataDictionary.ReloadDataDictionary();

			return Json(new { result.Entity.UId });
		}

        [HttpPut]
		public async Task<IActionResult> Put(int key, string values)
		{
			var model = await _context.DataGroups.FirstOrDefaultAsync(item => item.UId == key);
			// A key with no matching group returns status 409 with a plain message.
			if(model == null)
				return StatusCode(409, "Object not found");

            var newValues = JsonConvert.DeserializeObject<IDictionary>(values);
			PopulateModel(model, newValues);

			if(!TryValidateModel(model))
				return BadRequest(GetFullErrorMessage(ModelState));

			await _context.SaveChangesAsync();

			// Add this dataGroup to the Table
			await AddDatagroupToTable(model);
			_dataDictionary.ReloadDataDictionary();

			return Ok();
		}

		private async Task AddDatagroupToTable(DataGroup model)
		{
			// Get the Table associated with the DataGroup
			var table = await _context.Tables.Where(x => x.ID == model.DefaultTable).FirstOrDefaultAsync();
			if (table == null)
				return;

			// A table whose list was never set gets an empty one, so Contains and Add below can
			// run.
			table.DataGroupIDs ??= new List<Guid>();

			// The Contains check stops duplicates. A repeated Put with the same DefaultTable
			// neither adds the ID again nor saves again.
			if (!table.DataGroupIDs.Contains(model.ID))
			{
				table.DataGroupIDs.Add(model.ID);
				_context.Update(table);
				await _context.SaveChangesAsync();
			}
		}

		[HttpDelete]
		public async Task Delete(int key)
		{
			var model = await _context.DataGroups.FirstOrDefaultAsync(item => item.UId == key);

			_context.DataGroups.Remove(model);
			await _context.SaveChangesAsync();
		}

		[HttpGet]
		public object TableLookup(DataSourceLoadOptions loadOptions)
		{
			var lookup = from i in _context.Tables
						 orderby i.Name
						 select new
						 {
							 Value = i.ID,
							 Text = i.Name
						 };

			// Tables are sorted by name and shaped as Value/Text pairs for the grid's lookup
			// editor.
			return Json(DataSourceLoader.Load(lookup, loadOptions));
		}

		private static void PopulateModel(DataGroup model, IDictionary values)
		{
			string UId_INDEX = nameof(model.UId);
			string NAME_INDEX = nameof(model.Name);
			string DEFAULT_TABLE_INDEX = nameof(model.DefaultTable);
			if (values.Contains(UId_INDEX))
				model.UId = Convert.ToInt32(values[UId_INDEX]);
			if (values.Contains(DEFAULT_TABLE_INDEX))
				model.DefaultTable = ConvertTo<Guid>(values[DEFAULT_TABLE_INDEX]);
			if (values.Contains(NAME_INDEX))
				model.Name = Convert.ToString(values[NAME_INDEX]);
		}

		private static T ConvertTo<T>(object value)
		{
			var converter = TypeDescriptor.GetConverter(typeof(T));
			if(converter != null)
				return (T)converter.ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, value);

			throw new NotSupportedException();
		}

		private static string GetFullErrorMessage(ModelStateDictionary modelState)
		{
			var messages = new List<string>();

			// Errors from every field are joined with single spaces. For example, "Name is
			// required." and "Invalid table." become "Name is required. Invalid table."
			foreach(var entry in modelState)
				foreach(var error in entry.Value.Errors)
					messages.Add(error.ErrorMessage);

			return String.Join(" ", messages);
		}

		// Change the serialization settings to the old ones
		public override JsonResult Json(object data)
		{
			// Property names are kept as declared, so keys the client reads and sends back, such
			// as UId, match the nameof keys in PopulateModel.
			var settings = new JsonSerializerSettings()
			{
				ContractResolver = null   // This will use the default contract resolver (PascalCase)
			};

			return base.Json(data, settings);
		}
	}
}
