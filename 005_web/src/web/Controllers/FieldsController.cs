/*
 * Exposes data dictionary fields to the client as FieldModel objects built with the security
 * service. The list action keeps only non-null fields marked Reportable. The single-field action
 * looks a field up by id, returns 404 when nothing is found, and does not apply the Reportable
 * filter.
 */
using DrasaLio.DataDictionary;
using DrasaLio.Security;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaLio.Web
{
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class FieldsController : SQBaseApiController
    {
        private readonly IDataDictionary _datadictionary;
        private readonly ISecurity _security;

        public FieldsController(IDataDictionary datadictionary, ISecurity security)
        {
            _datadictionary = datadictionary;
            _security = security;
        }

        public IEnumerable<FieldModel> Get()
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));

            // ToList runs the query once, inside the request context set above, instead of leaving
            // a deferred query for the serializer.
            return _datadictionary.Fields.Where(x => x != null && x.Reportable).Select(x => new FieldModel(x, _security)).ToList();
        }

        [HttpGet("{id}")]
        public ActionResult<FieldModel> Get(Guid id)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));

            var field = _datadictionary.Fields[id];
            // No Reportable check is done here, so a field left out of the list above can still be
            // fetched by its id.
            if (field == null)
            {
                return NotFound();
            }

            return new FieldModel(field, _security);
        }
    }
}
