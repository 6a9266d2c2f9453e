/*
 * Keeps a report lock alive: each GET refreshes the lock held in the session cache for the given
 * Guid and answers 200.
 */
using System;
using DrasaLio.Security;
using Microsoft.AspNetCore.Mvc;

namespace DrasaLio.Web
{
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public class LockReportController : SQBaseApiController
    {
        public LockReportController() { }


        [HttpGet("{id}")]
        public IActionResult Get(Guid id)
        {
           
            RequestHelper.RefreshLock(SessionCache, id);
            return Ok();
        }
    }
}
