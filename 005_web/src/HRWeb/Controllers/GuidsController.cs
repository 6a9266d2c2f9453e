using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using DrasaLio.ReportEngine;

namespace DrasaLio.Web
{
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class GuidsController : SQBaseApiController
    {
        public IEnumerable<Guid> Get()
        {
            var count = Enumerable.Range(0, 20);
            return count.Select(x => Guid.NewGuid()).ToList();
        }
    }
}
