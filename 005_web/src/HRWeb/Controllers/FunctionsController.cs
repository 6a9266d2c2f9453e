using System.Collections.Generic;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

using DrasaLio.Security;
using DrasaLio.Collections;
using DrasaLio.ReportEngine;
using DrasaLio.DataDictionary;
using DrasaLio.Plugins;

using Microsoft.Extensions.FileProviders;

namespace DrasaLio.Web
{
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class FunctionsController : SQBaseApiController
    {
        private readonly IPluginRepository _plugins;

        public FunctionsController (IPluginRepository plugins)
        {
            _plugins = plugins;
        }

        public IEnumerable<FunctionModel> Get()
        {
            RequestHelper.SetRequestContext(SessionCache, this.Security, User.Identity, () => IdentityHelper.Signout(this));

            List<FunctionModel> ans = new List<FunctionModel>();

            foreach (var type in _plugins.UDF.FunctionTypes)
            {
                foreach (var method in type.StaticMethods)
                {
                    ans.Add(new FunctionModel(method));
                }
            }

            return ans;
        }
    }
}
