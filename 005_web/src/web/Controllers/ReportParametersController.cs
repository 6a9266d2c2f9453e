#region Includes

using DrasaLio.DataDictionary;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.Web;
using Microsoft.AspNetCore.Mvc;

#endregion

namespace DrasaLio.Web;

[ApiController]
[Route("api/[controller]")]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public class ReportParametersController(IDataDictionary datadictionary, IPluginRepository plugins, IReportEngine reportengine, ILogger<ReportParametersController> logger) : SQBaseApiController
{
    private readonly IDataDictionary _datadictionary = datadictionary;
    private readonly IPluginRepository _plugins = plugins;
    private readonly IReportEngine _reportengine = reportengine;
    private readonly ILogger _logger = logger;

    [HttpPost]
    public IEnumerable<ParameterModel> Post(ReportFieldsModel reportfields)
    {
        RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));
        var ret = new List<ParameterModel>();
        try
        {
            foreach (Guid f in reportfields.Fields.Distinct())
            {
                Field field = _datadictionary.Fields[f];
                AddParameterForField(field, ret);
            }
            foreach (Guid r in reportfields.SubReports)
            {
                var report = _reportengine.Reports[r] as IReport;
                foreach (Field field in report.GetFields().Select(x => x.Field).Distinct())
                {
                    AddParameterForField(field, ret);
                }
            }
            var mainreport = _reportengine.Reports[reportfields.MainReport] as IReport;
            mainreport ??= RequestHelper.GetContextPropertyValue<IReport>(SessionCache, HttpContext.RequestServices, User.Identity, ContextPropertyTypes.CurrentReport, reportfields.MainReport.ToString());
        }
        catch (Exception ex)
        {
            _logger.Error(ex.ToString());
            return ret;
        }

        return ret;
    }

    private void AddParameterForField(Field field, List<ParameterModel> parameters)
    {
        if (field != null)
        {
            Parameter param = field.ToReportParameter();
            if (param != null)
            {
                parameters.Add(new ParameterModel(param));
            }

            if (field.Table.Virtual)
            {
                Lazy<IVirtualTablePlugin, IVirtualTablePluginMetaData> instance = null;
                if (!string.IsNullOrWhiteSpace(field.Table.Plugin))
                {
                    instance = _plugins.VirtualTables.Instances.Where(x => x.Metadata.Name == field.Table.Plugin).SingleOrDefault();
                }
                instance ??= _plugins.VirtualTables.Instances.Where(x => x.Metadata.TableName.ToUpper() == field.Table.Name.ToUpper()).SingleOrDefault();
                if (instance == null)
                {
                    throw new MissingMethodException("Plugin not found error");
                }
                _logger.InfoFormat("Calling GetParameters method of plugin {0}", instance.Metadata.Name);
                List<Parameter> virtparams = instance.Value.GetParameters(field.Table);
                if (virtparams != null)
                {
                    _logger.InfoFormat("Plugin GetParameters method returned {0} items", virtparams.Count);
                    foreach (Parameter param2 in virtparams)
                    {
                        var skip = false;
                        foreach (ParameterModel prm in parameters)
                        {
                            if (prm.Name == param2.Name)
                            {
                                skip = true; break;
                            }
                        }
                        if (!skip)
                        {
                            parameters.Add(new ParameterModel(param2));
                        }
                    }
                }
                else
                {
                    _logger.InfoFormat("Plugin GetParameters method returned null");
                }
            }

            if (field is GroupingCalculatedField gc)
            {
                foreach (Filtering.IFilterCondition filter in gc.FilterConditions.Where(x => x.AskAtRuntime))
                {
                    for (var v = 0; v < filter.Values.Count; v++)
                    {
                        var p = new Parameter();
                        var counter = parameters.Where(x => x.Name.Contains(filter.ID.ToString())).Count();
                        p.Caption = gc.Caption + " filter #" + (counter + 1).ToString();
                        p.Name = filter.ID.ToString() + "," + (counter + 1).ToString();
                        p.ID = Guid.NewGuid();
                        p.Type = filter.Values[v].ValueType;
                        p.Value = filter.Values[v].Value.ToString();
                        var parammodel = new ParameterModel(p) { IgnoreTimeComponent = filter.IgnoreTimeComponent };
                        parameters.Add(parammodel);
                    }
                }
            }
        }
    }
}
