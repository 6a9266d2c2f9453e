/*
 * Returns the distinct values of a data dictionary field, looked up by id, through the current
 * data engine, for pick lists. The first Get returns every value. The second filters on a search
 * text with a Contains condition, and returns an empty list when there is no text or when the
 * field has a value converter.
 */
using DrasaLio.DataDictionary;
using DrasaLio.DataEngine;
using DrasaLio.Filtering;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DrasaLio.Web
{
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class FieldValuesController : SQBaseApiController
    {
        private readonly IDataDictionary _datadictionary;
        private readonly IDataEngineManager _dataenginemanager;

        public FieldValuesController(IDataDictionary datadictionary, IDataEngineManager dataenginemanager)
        {
            _datadictionary = datadictionary;
            _dataenginemanager = dataenginemanager;
        }

        [HttpGet("{id}")]
        public async Task<IList> Get(Guid id)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));

            var dataengine = _dataenginemanager.GetDataEngine();
            var field = _datadictionary.Fields[id];

            // The result list comes from the data engine unchanged, so its order and size are
            // whatever GetValuesForField returns.
            return await dataengine.GetValuesForField(field);
        }

        public async Task<IList> Get(Guid id, string q)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));

            var dataengine = _dataenginemanager.GetDataEngine();
            var field = _datadictionary.Fields[id];

            // Searching is skipped for fields with a value converter, and for an empty q. For
            // example, a field with no converter and q = "lon" becomes a filter on values
            // containing "lon".
            if (string.IsNullOrEmpty(field.ValueConverter) && !string.IsNullOrEmpty(q))
            {
                var filterCondition = new FilterCondition(field, new OperatorContains());
                filterCondition.Values.Add(q);
                return await dataengine.GetValuesForField(field, filterCondition);
            }
            else
                return new List<object>();
        }
    }
}
