/*
 * Checks a SQL statement that arrives as a raw JSON string body. All the checking work happens in
 * the VerifySQLModel constructor, which receives the data dictionary and the localizer. The model
 * it builds is serialized as the response.
 */
using DrasaLio.DataDictionary;
using DrasaLio.Localization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;

namespace DrasaLio.Web
{

    [Route("api/[controller]")]
    [ApiController]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class VerifySQLController : SQBaseApiController
    {
        private readonly IDataDictionary _dataDictionary;
        private readonly ILocalizer _localizer;

        public VerifySQLController(IDataDictionary dataDictionary,
            ILocalizer localizer)
        {
            _dataDictionary = dataDictionary;
            _localizer = localizer;
        }

        [HttpPost]
        public VerifySQLModel Post([FromBody] string sql)
        {
            var result = new VerifySQLModel(sql, _dataDictionary, _localizer);
            return result;
        }

    }
}
