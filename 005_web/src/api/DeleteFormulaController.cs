/*
 * Deletes a calculated field from the data dictionary by ID after binding the request context. A
 * missing field answers 404. A field that is not a CalculatedField, or one without
 * UserDefinedFormula set, answers 400, so only user-defined formulas reach DeleteItem.
 */
using DrasaLio.DataDictionary;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using Microsoft.Extensions.Caching.Distributed;
using DrasaLio.Security;
using Microsoft.Extensions.DependencyInjection;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.ReportEngine;
using DrasaLio.Localization;
using DrasaLio.Licensing;
using DrasaLio.ConnectionManagement;

namespace DrasaLio.Web
{
	[ApiController]
	[Route("api/[controller]")]
	[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
	public class DeleteFormulaController : SQBaseApiController
	{
		private readonly IDataDictionary _datadictionary;

		public DeleteFormulaController(IDataDictionary datadictionary)
		{
			_datadictionary = datadictionary;
		}

		[HttpPost("{id}")]
        public IActionResult Post(Guid id)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => { IdentityHelper.Signout(this); });

			// SingleOrDefault throws on duplicate IDs and yields null, hence 404, when none match.
			var field = _datadictionary.Fields.Where(x => x.ID == id).SingleOrDefault();
			if (field == null)
				return NotFound();

            if (!(field is CalculatedField))
                return BadRequest();

            var calculatedfield = (CalculatedField)field;

            if (!calculatedfield.UserDefinedFormula)
                return BadRequest();

            _datadictionary.Fields.DeleteItem(field);

            // The reply is 201 Created, pointing back at this action, with the ID as body.
            return CreatedAtAction(nameof(Post), new { id }, id);
		}
	}
}
